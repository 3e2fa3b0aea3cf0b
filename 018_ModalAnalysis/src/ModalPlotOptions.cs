/*
 * Lets the user toggle which plot data are shown and pick one sample number, passing each change
 * out through events rather than acting on it. The constructor records pixel offsets from the
 * designer layout. Initialize then stores the options, sets the check boxes and calls
 * UpdateControls. UpdateControls shows or hides the raw and sync boxes, rebuilds one radio button
 * per sample, and resizes the group box and the form from those offsets. SelectSample checks a
 * button from code, while clicks and check box changes raise SampleSelected or the matching
 * ShowChanged event.
 */
using QUAVIREX.Modal.Calculations;
using QUAVIREX.Modal.Structs;
using LorraRex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ModalAnalysis
{
	public class ModalPlotOptions : Form
	{
		public delegate void SampleSelectedHandler(object sender, int sample);


        private bool _displayRawSyncOptions;
		private int _samples = 1;
		private bool _displaySamples = true;

		private int _topSlot;
		private int _deltaLblSamp;
		/// <summary>
		/// Vertical gap between the sync box and the group box in the designer layout (75 - 49 = 26
		/// px), reused to place the group box under whichever box is last visible.
		/// </summary>
		private int _deltaGbxSamples;
		/// <summary>
		/// Space left below the group box inside the client area, kept when the form grows to fit
		/// more sample buttons.
		/// </summary>
		private int _bottomSep;
		/// <summary>
		/// Border and title bar height (outer height minus client height), added back when a client
		/// height is turned into Height.
		/// </summary>
		private int _deltaHeight;
		/// <summary>
		/// Outer distance from the group box bottom to the form's bottom edge, used to size the
		/// form when the group box is hidden.
		/// </summary>
		private int _bottomSlot;

		private IContainer components;
		private RadioButton rb1;
		private GroupBox gBxSamples;
		private CheckBox chkShowSync;
		private CheckBox chkShowRawDaq;
		private CheckBox chkShowAligned;

		public delegate void ShowChangedHandler(object sender, bool isChecked);
		public event ShowChangedHandler ShowAlignedChanged;
		public event ShowChangedHandler ShowRawDaqChanged;
		public event ShowChangedHandler ShowSyncChanged;
		public event SampleSelectedHandler SampleSelected;

		public ModalPlotOptions()
		{
			InitializeComponent();

			_topSlot = chkShowRawDaq.Top;
			_deltaGbxSamples = gBxSamples.Top - chkShowSync.Top;

			_bottomSep = this.ClientRectangle.Bottom - gBxSamples.Bottom;
			_deltaHeight = this.Height - this.ClientRectangle.Height;
			_bottomSlot = this.Height - gBxSamples.Bottom;
		}

		public void Initialize(bool dispRawSync, int samples, bool setAligned, bool setRawDaq, bool setSync)
        {
            _samples = samples;
            // A sample count of zero or less hides the sample group entirely.
            _displaySamples = (samples > 0);
            _displayRawSyncOptions = dispRawSync;
		
            // Setting Checked raises the CheckedChanged handlers when the value changes, so
            // subscribers to the Show events are notified during Initialize too.
            chkShowAligned.Checked = setAligned;
            chkShowRawDaq.Checked = setRawDaq;
            chkShowSync.Checked = setSync;

            UpdateControls();

			chkShowRawDaq.Enabled = !chkShowAligned.Checked;
			chkShowSync.Enabled = chkShowRawDaq.Checked;
		}

		/// <summary>
		/// Each call first removes every radio button but rb1, so it can run again after the sample
		/// count changes without duplicating buttons; rb1 stays as the template for position and
		/// size.
		/// </summary>
		private void UpdateControls()
        {
			//remove old radio buttons
			foreach (var ctrl in gBxSamples.Controls.Cast<Control>().ToList())
			{
				RadioButton rb = ctrl as RadioButton;
				//remove all buttons except the first one as we will use that for the clone
				if (rb != null && rb.Name != rb1.Name)
				{
					gBxSamples.Controls.Remove(rb);
				}
			}

			chkShowAligned.Visible = true;
			chkShowRawDaq.Visible = _displayRawSyncOptions;
			chkShowSync.Visible = _displayRawSyncOptions;

			// Raw DAQ can be toggled only while aligned data is off, and sync only while raw DAQ
			// is on.
			chkShowRawDaq.Enabled = !chkShowAligned.Checked;
			chkShowSync.Enabled = chkShowRawDaq.Checked;

			gBxSamples.Visible = _displaySamples;

			// The group box sits 26 px under the last visible check box: under sync when the raw
			// and sync boxes show, otherwise under the aligned box.
			if (_displayRawSyncOptions)
				gBxSamples.Location = new Point(gBxSamples.Location.X, chkShowSync.Top + _deltaGbxSamples);
			else
				gBxSamples.Location = new Point(gBxSamples.Location.X, chkShowAligned.Top + _deltaGbxSamples);

            if(_displaySamples)
            {
				//build the radio buttons based on samples
				int xBuf = 5;
				int nextTop = rb1.Bottom + xBuf;
				// Buttons 2 through _samples are stacked 5 px apart under rb1. With rb1 at 19 and
				// 17 px high, nextTop starts at 41; three samples put rb2 at 41 and rb3 at 63 and
				// end with nextTop 85, which becomes the group box height.
				for (int i = 2; i <= _samples; ++i)
				{
					RadioButton rb = new RadioButton();
					rb.Text = string.Format("{0}", i);
					rb.Name = string.Format("rb{0}", i);
					rb.Location = new Point(rb1.Location.X, nextTop);
					rb.Size = rb1.Size;
					rb.Click += rb_Click;
					gBxSamples.Controls.Add(rb);

					nextTop += rb1.Height + xBuf;
				}

				//now update the height of the groupbox
				gBxSamples.Size = new Size(gBxSamples.Width, nextTop);

				//now set form height based on new groupbox height
				int nextHeight = gBxSamples.Bottom + _bottomSep;
				// Form height follows the group box: its bottom, plus the saved client margin,
				// plus the frame height.
				this.Height = nextHeight + _deltaHeight;
			}
			else
			{
				gBxSamples.Visible = false;

                if (_displayRawSyncOptions)
					this.Height = chkShowSync.Bottom + _bottomSlot;
				else
					this.Height = chkShowAligned.Bottom + _bottomSlot;
			}
		}

		/// <summary>
		/// Values outside 1.._samples, including 0 on initial load, are ignored. Setting Checked
		/// from code does not raise Click, so SampleSelected is raised here instead, and only when
		/// the button was not already checked.
		/// </summary>
		public void SelectSample(int sample)
		{
			//no sample selected on initial load
			if (sample > 0 && sample <= _samples)
			{
				string targetContent = string.Format("rb{0}", sample);
				foreach (var ctrl in gBxSamples.Controls)
				{
					RadioButton rb = ctrl as RadioButton;
					if (rb != null && rb.Name == targetContent)
					{
						if (!rb.Checked)
						{
							rb.Checked = true;
                            SampleSelected?.Invoke(rb, sample);
						}
						break;
					}
				}
			}
		}

		private void rb_Click(object sender, EventArgs e)
		{
			RadioButton rb = sender as RadioButton;
			if (rb != null)
			{
				// Text holds the sample number, set in the designer for rb1 and by UpdateControls
				// for the rest. Unlike SelectSample, this raises the event even when the button
				// was already checked.
				int value = int.Parse(rb.Text);
				SampleSelected?.Invoke(rb, value);
			}
		}

		private void chkShowAligned_CheckedChanged(object sender, EventArgs e)
		{
			ShowAlignedChanged?.Invoke(this, chkShowAligned.Checked);

			chkShowRawDaq.Enabled = !chkShowAligned.Checked;
		}

		private void chkShowRawDaqData_CheckedChanged(object sender, EventArgs e)
		{
			ShowRawDaqChanged?.Invoke(this, chkShowRawDaq.Checked);

			chkShowSync.Enabled = chkShowRawDaq.Checked;
		}

		private void chkShowSync_CheckedChanged(object sender, EventArgs e)
		{
			ShowSyncChanged?.Invoke(this, chkShowSync.Checked);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.rb1 = new System.Windows.Forms.RadioButton();
			this.gBxSamples = new System.Windows.Forms.GroupBox();
			this.chkShowSync = new System.Windows.Forms.CheckBox();
			this.chkShowRawDaq = new System.Windows.Forms.CheckBox();
			this.chkShowAligned = new System.Windows.Forms.CheckBox();
			this.gBxSamples.SuspendLayout();
			this.SuspendLayout();
			// 
			// rb1
			// 
			this.rb1.AutoSize = true;
			this.rb1.Location = new System.Drawing.Point(37, 19);
			this.rb1.Margin = new System.Windows.Forms.Padding(2);
			this.rb1.Name = "rb1";
			this.rb1.Size = new System.Drawing.Size(31, 17);
			this.rb1.TabIndex = 0;
			this.rb1.TabStop = true;
			this.rb1.Text = "1";
			this.rb1.UseVisualStyleBackColor = true;
			this.rb1.Click += new System.EventHandler(this.rb_Click);
			// 
			// gBxSamples
			// 
			this.gBxSamples.Controls.Add(this.rb1);
			this.gBxSamples.Location = new System.Drawing.Point(22, 75);
			this.gBxSamples.Name = "gBxSamples";
			this.gBxSamples.Size = new System.Drawing.Size(105, 45);
			this.gBxSamples.TabIndex = 2;
			this.gBxSamples.TabStop = false;
			this.gBxSamples.Text = "Display Sample";
			// 
			// chkShowSync
			// 
			this.chkShowSync.AutoSize = true;
			this.chkShowSync.Location = new System.Drawing.Point(8, 49);
			this.chkShowSync.Name = "chkShowSync";
			this.chkShowSync.Size = new System.Drawing.Size(132, 17);
			this.chkShowSync.TabIndex = 3;
			this.chkShowSync.Text = "Show Sync Waveform";
			this.chkShowSync.UseVisualStyleBackColor = true;
			this.chkShowSync.CheckedChanged += new System.EventHandler(this.chkShowSync_CheckedChanged);
			// 
			// chkShowRawDaq
			// 
			this.chkShowRawDaq.AutoSize = true;
			this.chkShowRawDaq.Location = new System.Drawing.Point(8, 28);
			this.chkShowRawDaq.Name = "chkShowRawDaq";
			this.chkShowRawDaq.Size = new System.Drawing.Size(130, 17);
			this.chkShowRawDaq.TabIndex = 5;
			this.chkShowRawDaq.Text = "Show Raw DAQ Data";
			this.chkShowRawDaq.UseVisualStyleBackColor = true;
			this.chkShowRawDaq.CheckedChanged += new System.EventHandler(this.chkShowRawDaqData_CheckedChanged);
			// 
			// chkShowAligned
			// 
			this.chkShowAligned.AutoSize = true;
			this.chkShowAligned.Location = new System.Drawing.Point(8, 7);
			this.chkShowAligned.Name = "chkShowAligned";
			this.chkShowAligned.Size = new System.Drawing.Size(117, 17);
			this.chkShowAligned.TabIndex = 6;
			this.chkShowAligned.Text = "Show Aligned Data";
			this.chkShowAligned.UseVisualStyleBackColor = true;
			this.chkShowAligned.CheckedChanged += new System.EventHandler(this.chkShowAligned_CheckedChanged);
			// 
			// ModalPlotOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(148, 131);
			this.Controls.Add(this.chkShowAligned);
			this.Controls.Add(this.chkShowRawDaq);
			this.Controls.Add(this.chkShowSync);
			this.Controls.Add(this.gBxSamples);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "ModalPlotOptions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Plot Options (DEBUG)";
			this.gBxSamples.ResumeLayout(false);
			this.gBxSamples.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
