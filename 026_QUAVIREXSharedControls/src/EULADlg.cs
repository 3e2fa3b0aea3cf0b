/*
 * Shows a license agreement PDF in a DevExpress viewer and records whether the user selected
 * acceptance. The constructor builds either a standard layout or a larger touch layout. When the
 * viewer loads, the PDF for the given application is written from embedded bytes to the temp
 * folder and opened from there. Radio buttons enable OK only while accept is selected, and
 * pressing OK with Ctrl+Shift held also sets a flag. After the dialog closes, the caller reads
 * both values through GetEulaAccepted.
 */
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class EULADlg : Form
    {
        /// <summary>
        /// Name of the file written to the temp folder for every application other than
        /// CableTension; the cable agreement uses the next name.
        /// </summary>
        private const string EULA_FILE = "QUAVIREX_EULA.pdf";
        private const string EULA_FILE_CABLE = "QUAVIREX_Cable_EULA.pdf";
        private DevExpress.XtraPdfViewer.PdfViewer pdfViewer;
        private System.ComponentModel.IContainer components;
        private Button buttonCancel;
        private Button buttonOK;
        private RadioButton rbAccept;
        private RadioButton rbDoNotAccept;
        private Label label1;
        /// <summary>
        /// Set by the constructor and read by the viewer's Load handler to choose between the two
        /// PDFs.
        /// </summary>
        private enApplication _application;
        /// <summary>
        /// Set when OK is clicked with Ctrl+Shift held, and never cleared for this dialog instance.
        /// </summary>
        private bool _dontSave;

        /// <summary>
        /// Chooses the layout and turns off EULADlg_Resize, which only positions controls in the
        /// standard layout.
        /// </summary>
        private bool _touchUIMode;

        public EULADlg(enApplication application, bool touchUIMode = false)
        {
            _touchUIMode = touchUIMode;

            if (_touchUIMode)
            {
                InitializeComponentTouchUI();
            }
            else
            {
                InitializeComponent();
                // Mono scales the controls inside InitializeComponent after the resize handler has
                // placed them at the scaled size: place them again at the final size.
                EULADlg_Resize(this, System.EventArgs.Empty);
            }

            _application = application;
        }

        /// <summary>
        /// Always returns false, whatever the user chose.
        /// </summary>
        public bool GetDontShow()
        {
            return false;
        }

        /// <summary>
        /// Writes a fresh copy of the PDF from embedded bytes to the temp folder, then opens it
        /// from that path.
        /// </summary>
        private void pdfViewer_Load(object sender, System.EventArgs e)
        {
            // Set automatic zooming mode to fit the entire page size.
            pdfViewer.ZoomMode = DevExpress.XtraPdfViewer.PdfZoomMode.FitToVisible;

            try
            {
                string testFilePath;

                // Only CableTension gets the cable agreement; every other enApplication value gets
                // the standard one.
                if (_application != enApplication.CableTension)
                {
                    testFilePath = Path.Combine(Path.GetTempPath(), EULA_FILE);
                }
                else
                {
                    testFilePath = Path.Combine(Path.GetTempPath(), EULA_FILE_CABLE);
                }

                // Deleting first makes the written copy match the embedded bytes. If the delete
                // fails, for example while another process holds the file, the error is ignored
                // and the old file is kept and loaded.
                if (File.Exists(testFilePath))
                {
                    try
                    {
                        File.Delete(testFilePath);
                    }
                    catch (System.Exception)
                    {
                        ;
                    }
                }

                // True after a successful delete or when no copy existed; false only when the
                // delete above failed.
                if (!File.Exists(testFilePath))
                {
                    byte[] fileResource;

                    if (_application != enApplication.CableTension)
                    {
                        fileResource = Properties.Resources.QUAVIREX_EULA;
                    }
                    else
                    {
                        fileResource = Properties.Resources.QUAVIREX_Cable_EULA;
                    }

                    File.WriteAllBytes(testFilePath, fileResource);
                }

                pdfViewer.LoadDocument(testFilePath);
            }
            catch (System.Exception ex)
            {
                // The exception text is built and discarded, so nothing is shown or logged and the
                // viewer stays without a document.
                ex.ToString();
            }
        }

        /// <summary>
        /// Lays out the standard layout from the client size. At the designed 567x475, the viewer
        /// becomes 543x335 and the accept button sits at y = 37 + 335 + 10 = 382. The second radio
        /// button goes below it by its height plus 7, and OK and Cancel go to (397, 440) and (479,
        /// 440). The touch layout relies on anchors instead.
        /// </summary>
        private void EULADlg_Resize(object sender, System.EventArgs e)
        {
            if (!_touchUIMode)
            {
                pdfViewer.Size = new System.Drawing.Size(ClientSize.Width - 24, ClientSize.Height - 140);
                rbAccept.Location = new System.Drawing.Point(rbAccept.Location.X, pdfViewer.Location.Y + pdfViewer.Height + 10);
                rbDoNotAccept.Location = new System.Drawing.Point(rbAccept.Location.X, rbAccept.Location.Y + rbAccept.Height + 7);
                buttonOK.Location = new System.Drawing.Point(ClientSize.Width - 170, ClientSize.Height - 35);
                buttonCancel.Location = new System.Drawing.Point(ClientSize.Width - 88, ClientSize.Height - 35);
            }
        }

        /// <summary>
        /// The OK button's DialogResult closes the dialog; this handler only adds the flag when
        /// Control and Shift, and no other modifier, are held.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if (ModifierKeys == (Keys.Control | Keys.Shift))
            {
                _dontSave = true;
            }
        }

        /// <summary>
        /// Reads the controls directly, so call it after ShowDialog returns. accepted reflects only
        /// the radio buttons: selecting accept and then pressing Cancel still yields true, so the
        /// caller must also check the DialogResult.
        /// </summary>
        public void GetEulaAccepted(out bool accepted, out bool dontSave)
        {
            accepted = rbAccept.Checked;
            dontSave = _dontSave;
        }

        /// <summary>
        /// Both radio buttons share this handler. OK starts disabled with "do not accept" checked,
        /// and is enabled only while accept is checked.
        /// </summary>
        private void rb_CheckedChanged(object sender, System.EventArgs e)
        {
            buttonOK.Enabled = rbAccept.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // components is only created by the touch layout, which adds nothing to it; the
            // standard layout leaves it null.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Standard layout with default fonts; EULADlg_Resize recomputes its designed positions
        /// once from the constructor and again on every resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.rbAccept = new System.Windows.Forms.RadioButton();
            this.rbDoNotAccept = new System.Windows.Forms.RadioButton();
            this.pdfViewer = new DevExpress.XtraPdfViewer.PdfViewer();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(480, 440);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(399, 440);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // rbAccept
            // 
            this.rbAccept.AutoSize = true;
            this.rbAccept.Location = new System.Drawing.Point(21, 382);
            this.rbAccept.Name = "rbAccept";
            this.rbAccept.Size = new System.Drawing.Size(228, 17);
            this.rbAccept.TabIndex = 4;
            this.rbAccept.Text = "I accept the terms in the license agreement";
            this.rbAccept.UseVisualStyleBackColor = true;
            this.rbAccept.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // rbDoNotAccept
            // 
            this.rbDoNotAccept.AutoSize = true;
            this.rbDoNotAccept.Checked = true;
            this.rbDoNotAccept.Location = new System.Drawing.Point(21, 407);
            this.rbDoNotAccept.Name = "rbDoNotAccept";
            this.rbDoNotAccept.Size = new System.Drawing.Size(261, 17);
            this.rbDoNotAccept.TabIndex = 5;
            this.rbDoNotAccept.TabStop = true;
            this.rbDoNotAccept.Text = "I do not accept the terms in the license agreement";
            this.rbDoNotAccept.UseVisualStyleBackColor = true;
            this.rbDoNotAccept.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // pdfViewer
            // 
            this.pdfViewer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pdfViewer.Location = new System.Drawing.Point(12, 37);
            this.pdfViewer.Name = "pdfViewer";
            this.pdfViewer.NavigationPanePageVisibility = DevExpress.XtraPdfViewer.PdfNavigationPanePageVisibility.None;
            this.pdfViewer.ReadOnly = true;
            this.pdfViewer.Size = new System.Drawing.Size(543, 334);
            this.pdfViewer.TabIndex = 6;
            this.pdfViewer.ZoomFactor = 50f;
            this.pdfViewer.ZoomMode = DevExpress.XtraPdfViewer.PdfZoomMode.Custom;
            this.pdfViewer.Load += new System.EventHandler(this.pdfViewer_Load);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(272, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Please review the following license agreement carefully: ";
            // 
            // EULADlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(567, 475);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pdfViewer);
            this.Controls.Add(this.rbDoNotAccept);
            this.Controls.Add(this.rbAccept);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(300, 400);
            this.Name = "EULADlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "License Agreement";
            this.Resize += new System.EventHandler(this.EULADlg_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Touch layout at 934x561 with 14.25-point Segoe UI and larger buttons. OK and Cancel are
        /// anchored to the bottom-right corner so they follow resizing, while the viewer and radio
        /// buttons keep their designed positions.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.rbAccept = new System.Windows.Forms.RadioButton();
            this.rbDoNotAccept = new System.Windows.Forms.RadioButton();
            this.pdfViewer = new DevExpress.XtraPdfViewer.PdfViewer();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            // Clicking Cancel closes a modal dialog with DialogResult.Cancel without running any
            // handler here.
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.buttonCancel.Location = new System.Drawing.Point(773, 499);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(149, 50);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.buttonOK.Location = new System.Drawing.Point(618, 499);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(149, 50);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // rbAccept
            // 
            this.rbAccept.AutoSize = true;
            this.rbAccept.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.rbAccept.Location = new System.Drawing.Point(12, 427);
            this.rbAccept.Name = "rbAccept";
            this.rbAccept.Size = new System.Drawing.Size(391, 29);
            this.rbAccept.TabIndex = 4;
            this.rbAccept.Text = "I accept the terms in the license agreement";
            this.rbAccept.UseVisualStyleBackColor = true;
            this.rbAccept.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // rbDoNotAccept
            // 
            this.rbDoNotAccept.AutoSize = true;
            this.rbDoNotAccept.Checked = true;
            this.rbDoNotAccept.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.rbDoNotAccept.Location = new System.Drawing.Point(12, 462);
            this.rbDoNotAccept.Name = "rbDoNotAccept";
            this.rbDoNotAccept.Size = new System.Drawing.Size(451, 29);
            this.rbDoNotAccept.TabIndex = 5;
            this.rbDoNotAccept.TabStop = true;
            this.rbDoNotAccept.Text = "I do not accept the terms in the license agreement";
            this.rbDoNotAccept.UseVisualStyleBackColor = true;
            this.rbDoNotAccept.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // pdfViewer
            // 
            this.pdfViewer.Appearance.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.pdfViewer.Appearance.Options.UseFont = true;
            this.pdfViewer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pdfViewer.Location = new System.Drawing.Point(12, 37);
            this.pdfViewer.Name = "pdfViewer";
            this.pdfViewer.NavigationPanePageVisibility = DevExpress.XtraPdfViewer.PdfNavigationPanePageVisibility.None;
            this.pdfViewer.ReadOnly = true;
            this.pdfViewer.Size = new System.Drawing.Size(910, 384);
            this.pdfViewer.TabIndex = 6;
            // The custom 50 percent zoom lasts only until the viewer's Load handler switches to
            // fit-to-visible.
            this.pdfViewer.ZoomFactor = 50f;
            this.pdfViewer.ZoomMode = DevExpress.XtraPdfViewer.PdfZoomMode.Custom;
            this.pdfViewer.Load += new System.EventHandler(this.pdfViewer_Load);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(487, 25);
            this.label1.TabIndex = 7;
            this.label1.Text = "Please review the following license agreement carefully: ";
            // 
            // EULADlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(934, 561);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pdfViewer);
            this.Controls.Add(this.rbDoNotAccept);
            this.Controls.Add(this.rbAccept);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(300, 400);
            this.Name = "EULADlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "License Agreement";
            // The handler is hooked here as well, but it does nothing in touch mode.
            this.Resize += new System.EventHandler(this.EULADlg_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
