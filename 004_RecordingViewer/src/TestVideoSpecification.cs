/*
 * Small modal options dialog. Its OK and Cancel buttons carry DialogResult values, so clicking
 * either one ends ShowDialog with that result. The two getters then report the states of the frame
 * accuracy and file output check boxes.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace RecordingViewer
{
	/// <summary>
	/// Summary description for TestVideoSpecification.
	/// </summary>
	public class TestVideoSpecification : System.Windows.Forms.Form
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// DialogResult is assigned to each button in InitializeComponent, so no click handlers are
        /// needed to close the form.
        /// </summary>
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private CheckBox checkBoxAccuracyTest;
        private CheckBox checkBoxWriteQUAVIREX;

        public TestVideoSpecification()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
        }

        public bool GetAccuracyTest()
        {
            // True when "Verify Frame Accuracy" is checked. The designer leaves both boxes
            // unchecked at start.
            return checkBoxAccuracyTest.Checked;
        }

        /// <summary>
        /// When checked, the decoded frames are also written to a new .quavirex file.
        /// </summary>
        public bool GetWriteQUAVIREX()
        {
            return checkBoxWriteQUAVIREX.Checked;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkBoxAccuracyTest = new System.Windows.Forms.CheckBox();
            this.checkBoxWriteQUAVIREX = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(51, 63);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(132, 63);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // checkBoxAccuracyTest
            // 
            this.checkBoxAccuracyTest.AutoSize = true;
            this.checkBoxAccuracyTest.Location = new System.Drawing.Point(12, 12);
            this.checkBoxAccuracyTest.Name = "checkBoxAccuracyTest";
            this.checkBoxAccuracyTest.Size = new System.Drawing.Size(132, 17);
            this.checkBoxAccuracyTest.TabIndex = 2;
            this.checkBoxAccuracyTest.Text = "Verify Frame Accuracy";
            this.checkBoxAccuracyTest.UseVisualStyleBackColor = true;
            // 
            // checkBoxWriteQUAVIREX
            // 
            this.checkBoxWriteQUAVIREX.AutoSize = true;
            this.checkBoxWriteQUAVIREX.Location = new System.Drawing.Point(12, 35);
            this.checkBoxWriteQUAVIREX.Name = "checkBoxWriteQUAVIREX";
            this.checkBoxWriteQUAVIREX.Size = new System.Drawing.Size(92, 17);
            this.checkBoxWriteQUAVIREX.TabIndex = 3;
            this.checkBoxWriteQUAVIREX.Text = "Write QUAVIREX File";
            this.checkBoxWriteQUAVIREX.UseVisualStyleBackColor = true;
            // 
            // TestVideoSpecification
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(242, 98);
            this.Controls.Add(this.checkBoxWriteQUAVIREX);
            this.Controls.Add(this.checkBoxAccuracyTest);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Name = "TestVideoSpecification";
            this.Text = "VideoSpecification";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
