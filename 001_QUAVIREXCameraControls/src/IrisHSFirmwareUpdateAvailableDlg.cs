using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.CameraControls;

/// <summary>
/// Tells the user that newer firmware is available for the Iris MA camera. OK starts the update,
/// Cancel keeps the camera's firmware.
/// </summary>
public class IrisHSFirmwareUpdateAvailableDlg : Form
{
    private System.ComponentModel.IContainer components;
    private PictureBox picBoxWarning;
    protected Label labelMessage;
    private Button buttonOK;
    private Button buttonCancel;

    public IrisHSFirmwareUpdateAvailableDlg()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        picBoxWarning = new PictureBox();
        labelMessage = new Label();
        buttonOK = new Button();
        buttonCancel = new Button();
        ((System.ComponentModel.ISupportInitialize)picBoxWarning).BeginInit();
        SuspendLayout();

        picBoxWarning.Image = global::QUAVIREX.CameraControls.Properties.Resources.warning;
        picBoxWarning.Location = new Point(12, 12);
        picBoxWarning.Name = "picBoxWarning";
        picBoxWarning.Size = new Size(40, 40);
        picBoxWarning.SizeMode = PictureBoxSizeMode.CenterImage;
        picBoxWarning.TabStop = false;

        labelMessage.Location = new Point(60, 12);
        labelMessage.Name = "labelMessage";
        labelMessage.Size = new Size(282, 60);
        labelMessage.Text = "A firmware update is available for the camera.\r\n\r\nInstall it now?";

        buttonOK.DialogResult = DialogResult.OK;
        buttonOK.Location = new Point(185, 84);
        buttonOK.Name = "buttonOK";
        buttonOK.Size = new Size(76, 27);
        buttonOK.TabIndex = 0;
        buttonOK.Text = "OK";
        buttonOK.UseVisualStyleBackColor = true;

        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Location = new Point(266, 84);
        buttonCancel.Name = "buttonCancel";
        buttonCancel.Size = new Size(76, 27);
        buttonCancel.TabIndex = 1;
        buttonCancel.Text = "Cancel";
        buttonCancel.UseVisualStyleBackColor = true;

        AcceptButton = buttonOK;
        CancelButton = buttonCancel;
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(354, 123);
        Controls.Add(picBoxWarning);
        Controls.Add(labelMessage);
        Controls.Add(buttonOK);
        Controls.Add(buttonCancel);
        Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "IrisHSFirmwareUpdateAvailableDlg";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Camera Firmware Update Available";
        ((System.ComponentModel.ISupportInitialize)picBoxWarning).EndInit();
        ResumeLayout(false);
    }
}
