using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Mail;
using System.Windows.Forms;

using LorraRex;

namespace RecordingViewer
{
    /// <summary>
    /// Sends a mail with the frame on show attached as a PNG, through the mail server of the
    /// settings.
    /// </summary>
    public class SendEmailDlg : Form
    {
        private readonly QUAVIREX_log _logger;
        private Bitmap _bitmap;

        public SendEmailDlg(QUAVIREX_log logger)
        {
            InitializeComponent();
            _logger = logger;
        }

        /// <summary>
        /// The frame to attach; null sends the mail without an attachment.
        /// </summary>
        public void SetContext(Bitmap bitmap)
        {
            _bitmap = bitmap;
            labelAttachment.Text = (bitmap == null) ? "No image" : $"Image {bitmap.Width} x {bitmap.Height} attached";
        }

        private void buttonSend_Click(object sender, EventArgs e)
        {
            var settings = Properties.Settings.Default;
            try
            {
                using (MailMessage message = new MailMessage(settings.MailFrom, textBoxTo.Text, textBoxSubject.Text, textBoxBody.Text))
                using (SmtpClient client = new SmtpClient(settings.MailServer, settings.MailPort))
                {
                    if (_bitmap != null)
                    {
                        MemoryStream png = new MemoryStream();
                        _bitmap.Save(png, ImageFormat.Png);
                        png.Position = 0;
                        message.Attachments.Add(new Attachment(png, "frame.png", "image/png"));
                    }
                    client.Send(message);
                }
                _logger?.LogToDesktop_ForPrototypingOnly($"Email sent to [{textBoxTo.Text}]");
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                _logger?.LogToDesktop_ForPrototypingOnly($"Email failed: [{ex.Message}]");
                MessageBox.Show(this, ex.Message, "Send Email", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            textBoxTo = new System.Windows.Forms.TextBox();
            textBoxSubject = new System.Windows.Forms.TextBox();
            textBoxBody = new System.Windows.Forms.TextBox();
            labelAttachment = new System.Windows.Forms.Label();
            buttonSend = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(23, 13);
            label1.TabIndex = 0;
            label1.Text = "To:";
            // 
            // textBoxTo
            // 
            textBoxTo.Location = new System.Drawing.Point(70, 12);
            textBoxTo.Name = "textBoxTo";
            textBoxTo.Size = new System.Drawing.Size(300, 20);
            textBoxTo.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 41);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(46, 13);
            label2.TabIndex = 2;
            label2.Text = "Subject:";
            // 
            // textBoxSubject
            // 
            textBoxSubject.Location = new System.Drawing.Point(70, 38);
            textBoxSubject.Name = "textBoxSubject";
            textBoxSubject.Size = new System.Drawing.Size(300, 20);
            textBoxSubject.TabIndex = 3;
            textBoxSubject.Text = "QUAVIREX Viewer";
            // 
            // textBoxBody
            // 
            textBoxBody.Location = new System.Drawing.Point(12, 64);
            textBoxBody.Multiline = true;
            textBoxBody.Name = "textBoxBody";
            textBoxBody.Size = new System.Drawing.Size(358, 120);
            textBoxBody.TabIndex = 4;
            // 
            // labelAttachment
            // 
            labelAttachment.AutoSize = true;
            labelAttachment.Location = new System.Drawing.Point(12, 195);
            labelAttachment.Name = "labelAttachment";
            labelAttachment.Size = new System.Drawing.Size(56, 13);
            labelAttachment.TabIndex = 5;
            labelAttachment.Text = "No image";
            // 
            // buttonSend
            // 
            buttonSend.Location = new System.Drawing.Point(214, 190);
            buttonSend.Name = "buttonSend";
            buttonSend.Size = new System.Drawing.Size(75, 23);
            buttonSend.TabIndex = 6;
            buttonSend.Text = "Send";
            buttonSend.UseVisualStyleBackColor = true;
            buttonSend.Click += buttonSend_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(295, 190);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 7;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // SendEmailDlg
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(382, 225);
            Controls.Add(buttonCancel);
            Controls.Add(buttonSend);
            Controls.Add(labelAttachment);
            Controls.Add(textBoxBody);
            Controls.Add(textBoxSubject);
            Controls.Add(label2);
            Controls.Add(textBoxTo);
            Controls.Add(label1);
            Name = "SendEmailDlg";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Send Email";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxTo;
        private System.Windows.Forms.TextBox textBoxSubject;
        private System.Windows.Forms.TextBox textBoxBody;
        private System.Windows.Forms.Label labelAttachment;
        private System.Windows.Forms.Button buttonSend;
        private System.Windows.Forms.Button buttonCancel;
    }
}
