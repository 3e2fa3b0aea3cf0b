using System;
using System.Diagnostics;
using System.Windows.Forms;
using FlyCapture2Managed;

namespace GigEConfigurator
{
    /// <summary>
    /// Tests the connection to one GigE camera: connects (when not already connected), streams a
    /// fixed number of images and reports how many arrived and at what rate, then leaves the
    /// camera as it found it.
    /// </summary>
    public class CameraConnectionTestDialog : Form
    {
        #region Variables
        private const int m_testImageCount = 10;
        private TextBox textBoxResult;
        private Button buttonClose;
        private ManagedMELREMEXGuid m_guid;
        private ManagedGigECamera m_camera;
        #endregion

        public CameraConnectionTestDialog()
        {
            InitializeComponent();
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.textBoxResult = new System.Windows.Forms.TextBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxResult
            // 
            this.textBoxResult.Location = new System.Drawing.Point(12, 12);
            this.textBoxResult.Multiline = true;
            this.textBoxResult.Name = "textBoxResult";
            this.textBoxResult.ReadOnly = true;
            this.textBoxResult.Size = new System.Drawing.Size(360, 80);
            this.textBoxResult.Text = "Testing the camera connection...";
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(297, 100);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.Text = "Close";
            // 
            // CameraConnectionTestDialog
            // 
            this.AcceptButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(384, 135);
            this.Controls.Add(this.textBoxResult);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CameraConnectionTestDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Camera Connection Test";
            this.Shown += new System.EventHandler(this.CameraConnectionTestDialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Properties
        public ManagedMELREMEXGuid Guid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        public ManagedGigECamera Camera
        {
            get { return m_camera; }
            set { m_camera = value; }
        }

        public string Result
        {
            get { return textBoxResult.Text; }
        }
        #endregion

        private void CameraConnectionTestDialog_Shown(object sender, EventArgs e)
        {
            Refresh();
            textBoxResult.Text = RunTest();
        }

        private string RunTest()
        {
            bool connectedHere = false;
            try
            {
                if (!m_camera.IsConnected())
                {
                    m_camera.Connect(m_guid);
                    connectedHere = true;
                }

                using (ManagedImage image = new ManagedImage())
                {
                    int received = 0;
                    Stopwatch clock = Stopwatch.StartNew();
                    m_camera.StartCapture();
                    try
                    {
                        for (; received < m_testImageCount; received++)
                        {
                            m_camera.RetrieveBuffer(image);
                        }
                    }
                    finally
                    {
                        m_camera.StopCapture();
                    }
                    return string.Format("Connection test passed." + Environment.NewLine + "Received {0} of {1} images ({2} x {3}) at {4:F1} images/s.",
                                         received, m_testImageCount, image.cols, image.rows, received / clock.Elapsed.TotalSeconds);
                }
            }
            catch (FC2Exception ex)
            {
                return string.Format("Connection test failed. Error: {0}", ex.Message);
            }
            finally
            {
                if (connectedHere && m_camera.IsConnected())
                {
                    m_camera.Disconnect();
                }
            }
        }
    }
}
