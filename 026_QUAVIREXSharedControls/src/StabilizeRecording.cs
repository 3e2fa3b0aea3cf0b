/*
 * Collects the settings for writing a stabilized copy of a recording and hands them back to the
 * caller. The constructor builds either a standard layout or a larger touch layout of the same
 * controls, loads the two camera icons and prefills the name as the original's base name plus
 * "_stabilization". The Load handler then attaches the change handlers and sets the defaults,
 * which runs the track-bar and motion-model handlers once. The OK handler checks the name against
 * the original's folder, can open a StabilizationRegion dialog for part of the frame, builds
 * StabilizerProperties from the controls and closes with DialogResult.OK. GetStabilizedParameters
 * returns what that handler stored, and GetDefaultParameters builds whole-frame defaults without
 * the form ever being shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using QUAVIREX.Calculations;
using LorraRex;

using ImageAccess;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Both layout builders assign the same set of control fields, so every handler below works the
    /// same whichever layout the constructor picked.
    /// </summary>
    public class StabilizeRecording : System.Windows.Forms.Form
    {
        #region Variables

        /// <summary>
        /// Path length limit checked in buttonOK_Click. Because the test is "&gt;=", the longest
        /// derived path accepted is 259 characters.
        /// </summary>
        private const int MAX_PATH = 260;
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Passed on to the StabilizationRegion dialog when the user chooses to stabilize on part
        /// of the frame.
        /// </summary>
        private QUAVIREX_log _logger;

        private System.Windows.Forms.TextBox textNewName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboStabilizationBasis;
        private System.Windows.Forms.CheckBox checkBoxWobbleSuppression;
        /// <summary>
        /// Full path of the source recording, kept from the constructor. It supplies the default
        /// new name, the output folder and the path the new name must differ from.
        /// </summary>
        private string _originalFilename;
        /// <summary>
        /// Full path of the output file. Load clears it to empty, and only a buttonOK_Click that
        /// passes every check sets it.
        /// </summary>
        private string _stabilizedFilename;

        /// <summary>
        /// Frame regions that stabilization is based on: one ROI covering the whole frame, or the
        /// list returned by the StabilizationRegion dialog.
        /// </summary>
        private System.Collections.Generic.List<QUAVIREX.Shared.Controls.Roi> _stabilizeRegion;
        private ImageAccess.ImageFileAccess _imageFileAccess;
        private ImageAccess.RecordingProperties _recProps;

        /// <summary>
        /// Built only at the end of a successful buttonOK_Click, after the filename and region
        /// steps have passed.
        /// </summary>
        QUAVIREX.Calculations.StabilizerProperties _stabProps;
        private ImageProvider _imageProvider;
        private System.Windows.Forms.Panel panelWarning;
        private PictureButton buttonWarning;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboMotionModel;
        private System.Windows.Forms.Label labelStabFrameRadius;
        private System.Windows.Forms.NumericUpDown StabilizationWindowUpDown;
        private System.Windows.Forms.CheckBox checkBoxAutoDirectedMotionEstimation;
        private System.Windows.Forms.NumericUpDown WobbleWindowUpDown;
        private System.Windows.Forms.Label labelWobbleFrameRadius;
        private System.Windows.Forms.CheckBox checkBoxAutoDirectedStabilization;

        /// <summary>
        /// A new region dialog is created on each OK click that asks for part of the frame, so a
        /// region chosen earlier is not shown again.
        /// </summary>
        private StabilizationRegion _sr;
        private System.Windows.Forms.PictureBox pbxCameraSlow;
        private System.Windows.Forms.PictureBox pbxCameraFast;
        private System.Windows.Forms.TrackBar trackBarShakeSpeed;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// Tooltip for the shake-speed track bar. Its text is replaced from cameraSpeedTooltips
        /// each time the bar's value changes.
        /// </summary>
        private ToolTip tt = new ToolTip();

        /// <summary>
        /// Indexed by comboMotionModel.SelectedIndex, so the two entries must stay in the same
        /// order as the combo's two items.
        /// </summary>
        private List<string> stabilizeTooltips = new List<string>() { "Horizontal + Vertical + Rotation (3 DOF)",
                                                                      "Horizontal + Vertical + Rotation + Scaling (4 DOF)" };

        /// <summary>
        /// One entry per track-bar value from 0 to 4 (Maximum is 4 in both layouts). Adding a
        /// track-bar step without adding an entry here would make the ValueChanged handler index
        /// past the end of the list.
        /// </summary>
        private List<string> cameraSpeedTooltips = new List<string>() { "Slowest", "Slower", "Slow", "Default - Optimal for Most Recordings", "Fast" };

        private ToolTip ttCombo = new ToolTip();
        /// <summary>
        /// Shown or hidden by the Advanced/Basic button, which also grows or shrinks the form by a
        /// fixed height.
        /// </summary>
        private Panel panelAdvanced;
        private Panel panelExperimental;
        /// <summary>
        /// Camera Speed fastest->slowest:
        /// 200ms
        /// 400ms
        /// 600ms
        /// 800ms
        /// 1000ms
        /// </summary>
        private List<float> stabilizationTimeRadiusMs = new List<float>()  { 1000,
                                                                            800,
                                                                            600,
                                                                            400,
                                                                            200 };
        /// <summary>
        /// Indicates if when the window is opened the token flow is touch or from another configuration. 
        /// </summary>
        private bool _touchUIMode;
        private Label label6;
        /// <summary>
        /// Its text switches between "Advanced" and "Basic" to show what the next click will do.
        /// </summary>
        private Button buttonAdvanced;

        #endregion Variables

        #region constructors, descructors

        /// <summary>
        /// The picture boxes and controls must exist before the icons and name are set, so a layout
        /// builder runs first. touchUIMode picks the builder and also sets how far button1_Click
        /// resizes the form later.
        /// </summary>
        public StabilizeRecording(QUAVIREX_log logger, string filename, ImageAccess.ImageFileAccess imageFileAccess, ImageAccess.RecordingProperties recProps, ImageProvider imageProvider, bool touchUIMode = false)
        {
            // Stored before either builder runs because button1_Click reads it later to choose the
            // resize step.
            _touchUIMode = touchUIMode;
            if (_touchUIMode)
            {
                // Larger fonts, 149x50 buttons and a 650x214 client area.
                this.InitializeComponentTouchUI();
            }
            else
            {
                // Standard layout with a 464x161 client area.
                this.InitializeComponent();
            }
            // Icons come from fixed positions in the provider's small image list. These lines have
            // to come after the layout builder, because before it runs the picture boxes are still
            // null.
            pbxCameraSlow.Image = imageProvider.GetImageList(enButtonSize.Small, false).Images[215];
            pbxCameraFast.Image = imageProvider.GetImageList(enButtonSize.Small, false).Images[219];

            _logger = logger;
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;

            _imageProvider = imageProvider;

            // Kept unchanged. If the user clears the name field, buttonOK_Click rebuilds the
            // default name from it.
            _originalFilename = filename;

            // For example, a source path ending in "run1.quavirex" gives "run1", so the field
            // starts as "run1_stabilization".
            string originalName = Path.GetFileNameWithoutExtension(filename);
            textNewName.Text = originalName + "_stabilization";

            // The warning button is added inside panelWarning, which stays hidden until one of the
            // costly options is checked (see checkBoxComplexity_CheckedChanged).
            buttonWarning = imageProvider.BuildButton(139, 139, 175, enButtonSize.Small, false, false);
            toolTip.SetToolTip(buttonWarning, "These options can require significantly more time than standard stabilization.");
            // Clicking the icon shows a message about processing time, in addition to its tooltip.
            buttonWarning.Click += new EventHandler(buttonWarning_Click);
            panelWarning.Controls.Add(buttonWarning);


   
        }



        /// <summary>
        /// A left click on the fast-camera icon moves the shake-speed bar up one step. Setting
        /// Value raises ValueChanged, so the tooltip follows.
        /// </summary>
        private void PbxCameraFast_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // TrackBar throws ArgumentOutOfRangeException if Value is set outside
                // Minimum..Maximum, so the step is taken only below the top.
                if (trackBarShakeSpeed.Value < trackBarShakeSpeed.Maximum)
                    trackBarShakeSpeed.Value += 1;
            }
        }

        /// <summary>
        /// A left click on the slow-camera icon moves the bar down one step, stopping at Minimum
        /// (0).
        /// </summary>
        private void PbxCameraSlow_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Keeps Value from going below 0, which would throw and would also index outside
                // both lists.
                if (trackBarShakeSpeed.Value > trackBarShakeSpeed.Minimum)
                    trackBarShakeSpeed.Value -= 1;
            }
        }

        /// <summary>
        /// Runs for drags, icon clicks and the default set in Load. For example, Value 3 shows
        /// "Default - Optimal for Most Recordings".
        /// </summary>
        private void TrackBarShakeSpeed_ValueChanged(object sender, EventArgs e)
        {
            // Lets the tooltip appear even when the form is not the active window.
            tt.ShowAlways = true;
            tt.SetToolTip(trackBarShakeSpeed, cameraSpeedTooltips[trackBarShakeSpeed.Value]);
        }

        

        /// <summary>
        /// The checks run in order, and each failure shows a message and returns while the dialog
        /// stays open, so the result fields keep their earlier values. Only when every check passes
        /// are the region and properties built and the form closed with OK.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            string newName = textNewName.Text;
            // After reporting an empty name, the field is refilled with the default name so the
            // user can simply press OK again.
            if (newName.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("Filename cannot be empty.", "Empty Filename", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                textNewName.Text = System.IO.Path.GetFileNameWithoutExtension(_originalFilename) + "_stabilization";
                return;
            }
            // Any character from Path.GetInvalidFileNameChars rejects the name. For example, "a/b"
            // fails here because a separator would change the folder.
            if(newName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                System.Windows.Forms.MessageBox.Show("Invalid characters in filename.", "Invalid Characters", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // The output is always written beside the original. Only the base name is taken from
            // the user.
            string dir = System.IO.Path.GetDirectoryName(_originalFilename);

            // The new file always goes in the same folder as the original and always gets the
            // ".quavirex" extension. Any extension the user types stays part of the base name.
            _stabilizedFilename = System.IO.Path.Combine(dir, newName) + ".quavirex";
            // CompareTo compares the full paths with a case-sensitive, culture-aware comparison,
            // and 0 means equal. For example, if the original is "…\run1.quavirex" and the user
            // types "run1", the built path is identical and is rejected.
            if (_originalFilename.CompareTo(_stabilizedFilename) == 0)
            {
                System.Windows.Forms.MessageBox.Show("Stabilized filename must be different from the original.  Please specify a different filename.", "Invalid Filename", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            // An existing file is never overwritten. The user must pick another name.
            if (System.IO.File.Exists(_stabilizedFilename) == true)
            {
                System.Windows.Forms.MessageBox.Show("Stabilized filename already exists.  Please specify a different filename.", "Invalid Filename", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            // The check is on the folder path plus the typed name without the ".quavirex"
            // extension, so a folder of that name also blocks the choice.
            if (System.IO.Directory.Exists(System.IO.Path.Combine(dir, newName)) == true)
            {
                System.Windows.Forms.MessageBox.Show("Stabilized file directory already exists.  Please specify a different filename.", "Invalid Filename", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // SetupBaseFilename gives the folder and base recording name for the new file. The
            // length test then builds a sample name with a "_XXXX.div" suffix from them and
            // rejects the name when that sample reaches MAX_PATH.
            string dirNew, recNameNew;
            ImageAccess.ImageFileAccess.SetupBaseFilename(_stabilizedFilename, out dirNew, out recNameNew);
            if (System.IO.Path.Combine(dirNew, recNameNew + "_XXXX.div").Length >= MAX_PATH)
            {
                System.Windows.Forms.MessageBox.Show("Filename is too long.  Please provide shorter filename.", "Filename Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // Index 1 is the second combo item, "Specify Portion of Frame". Any other index,
            // including the default 0, takes the whole-frame branch.
            if (comboStabilizationBasis.SelectedIndex == 1) // Specify portion of Frame
            {
                // The region dialog gets the logger, the file access object and the recording
                // properties that this form received in its constructor.
                _sr = new StabilizationRegion(_logger, _imageFileAccess, _recProps);
                // Cancelling the region dialog returns here with this dialog still open, and
                // _stabilizeRegion is left as it was.
                if (_sr.ShowDialog() != DialogResult.OK) 
                    return;

                // The dialog result is used only after it returned OK.
                _stabilizeRegion = _sr.GetDefinedRegion();
            }
            else
            {
                // Setup for stabilizing using the whole frame.
                List<Roi> roiAll = new List<Roi>();
                // One ROI from the origin to the recording size. For example, a 1920x1080
                // recording gives a ROI at (0,0) with size 1920x1080. The casts truncate any
                // fraction in the recorded width or height.
                Roi roi = new Roi(new System.Drawing.Point(0, 0), new System.Drawing.Size((int)_recProps.Width, (int)_recProps.Height));
                roiAll.Add(roi);

                _stabilizeRegion = roiAll;
            }

            // A new object is made on each successful OK, so nothing is carried over from an
            // earlier click.
            _stabProps = new StabilizerProperties();
            // The first combo item (index 0) gives 3 and the second (index 1) gives 4, matching
            // the 3-DOF and 4-DOF tooltip texts.
            _stabProps.MotionModel = comboMotionModel.SelectedIndex + 3; // add 3 to match the OpenCV Enum StabilizeMotionModel 
            // The track-bar value indexes the list directly: 0 gives 1000 ms, the default 3 gives
            // 400 ms and 4 gives 200 ms. A higher value, reached by the fast-camera icon, means a
            // shorter radius.
            _stabProps.StabilizationTimeRadiusMs = stabilizationTimeRadiusMs[trackBarShakeSpeed.Value];
            // Checked is read as it stands, whether or not the motion-model handler has enabled
            // the check box.
            _stabProps.AutoDirectedStabilization = checkBoxAutoDirectedStabilization.Checked;
            _stabProps.AutoDirectedMotionEst = checkBoxAutoDirectedMotionEstimation.Checked;
            _stabProps.WobbleSuppression = checkBoxWobbleSuppression.Checked;
            // NumericUpDown.Value is a decimal, and the cast to int drops any fraction. The
            // designer default is 30.
            _stabProps.SlidingWobbleWindowSize = (int)WobbleWindowUpDown.Value;

            // Setting DialogResult before Close makes ShowDialog return OK to the caller. The
            // Cancel button closes with Cancel through its own DialogResult property, without a
            // handler.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Returns the three fields as they stand. After Load and before a successful OK, the
        /// filename is empty and the region is null.
        /// </summary>
        public void GetStabilizedParameters(out string stabilizedFilename, out List<Roi> stabilizeRegion, out StabilizerProperties stabProps)
        {
            stabilizedFilename = _stabilizedFilename;
            stabilizeRegion = _stabilizeRegion;
            stabProps = _stabProps;
        }

        /// <summary>
        /// Marking Delete as handled keeps the key from erasing the combo's text.
        /// </summary>
        private void comboStabilizationBasis_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Delete) == true)
                e.Handled = true;
        }

        /// <summary>
        /// Every typed character is marked handled, so keyboard input cannot change the combo's
        /// text. Selection still changes through the drop-down list.
        /// </summary>
        private void comboStabilizationBasis_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;      //these lines to prevent highlighting
        }

        /// <summary>
        /// The handlers are attached before the defaults below are set, so those assignments run
        /// the handlers: setting the bar to 3 updates its tooltip, and selecting motion model 0
        /// sets its tooltip and disables the auto-directed boxes. Setting them in the reverse order
        /// would leave the tooltips and enabled states unset until the user changed something.
        /// </summary>
        private void StabilizeRecording_Load(object sender, EventArgs e)
        {
            // Clears the results so that GetStabilizedParameters reports nothing chosen until OK
            // succeeds.
            _stabilizedFilename = string.Empty;
            _stabilizeRegion = null;

            this.comboMotionModel.SelectedIndexChanged += new System.EventHandler(this.comboMotionModel_SelectedIndexChanged);
            this.checkBoxAutoDirectedMotionEstimation.CheckedChanged += new System.EventHandler(this.checkBoxComplexity_CheckedChanged);
            this.checkBoxAutoDirectedStabilization.CheckedChanged += new System.EventHandler(this.checkBoxComplexity_CheckedChanged);
            this.checkBoxWobbleSuppression.CheckedChanged += new System.EventHandler(this.checkBoxComplexity_CheckedChanged);
            pbxCameraFast.MouseUp += new MouseEventHandler(PbxCameraFast_MouseUp);
            pbxCameraSlow.MouseUp += new MouseEventHandler(PbxCameraSlow_MouseUp);
            trackBarShakeSpeed.ValueChanged += new System.EventHandler(this.TrackBarShakeSpeed_ValueChanged);
            // Both designers leave Value at 0, so assigning 3 here is a real change and raises
            // ValueChanged.
            trackBarShakeSpeed.Value = 3;
            // Whole frame is the default basis. Index 0 also skips the region dialog in
            // buttonOK_Click.
            comboStabilizationBasis.SelectedIndex = 0;
            this.comboMotionModel.SelectedIndex = 0;
            // Both designers already leave the box unchecked, so this assignment raises no
            // CheckedChanged and panelWarning stays hidden.
            this.checkBoxWobbleSuppression.Checked = false;
        }


        private void StabilizeRecording_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        /// <summary>
        /// Runs from the warning icon inside panelWarning.
        /// </summary>
        private void buttonWarning_Click(object sender, EventArgs e)
        {
            MessageBox.Show("This will approximately double processing time.");
        }

        

        /// <summary>
        /// Same Delete suppression as comboStabilizationBasis_KeyDown, applied to the motion-model
        /// combo.
        /// </summary>
        private void comboMotionModel_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Delete) == true)
                e.Handled = true;
        }

        /// <summary>
        /// Same typing suppression as the basis combo, so the motion model can be chosen only from
        /// the list.
        /// </summary>
        private void comboMotionModel_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;      //these lines to prevent highlighting
        }

        /// <summary>
        /// Updates the tooltip and enables the auto-directed options only for the second model,
        /// which maps to 4 in buttonOK_Click.
        /// </summary>
        private void comboMotionModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected. Skipping that case keeps -1 from being
            // used as a list index.
            if (comboMotionModel.SelectedIndex > -1)
            {
                ttCombo.ShowAlways = true;
                ttCombo.SetToolTip(comboMotionModel, stabilizeTooltips[comboMotionModel.SelectedIndex]);

                // Index 1 ("Three-Dimensional") enables both auto-directed boxes, and index 0
                // disables them.
                if (comboMotionModel.SelectedIndex >= 1)
                {
                    this.checkBoxAutoDirectedMotionEstimation.Enabled = true;
                    this.checkBoxAutoDirectedStabilization.Enabled = true;
                }
                else
                {
                    this.checkBoxAutoDirectedMotionEstimation.Enabled = false;
                    this.checkBoxAutoDirectedStabilization.Enabled = false;
                }
            }
        }


        /// <summary>
        /// Shared by all three option check boxes. It recomputes both visibility states from the
        /// current Checked values, so the order in which boxes are toggled does not matter.
        /// </summary>
        private void checkBoxComplexity_CheckedChanged(object sender, EventArgs e)
        {
            // The warning icon shows while any one of the three costly options is checked, and
            // hides only when all three are cleared.
            if (checkBoxAutoDirectedMotionEstimation.Checked == true || checkBoxAutoDirectedStabilization.Checked == true || checkBoxWobbleSuppression.Checked == true)
            {
                this.panelWarning.Visible = true;
            }
            else
            {
                this.panelWarning.Visible = false;
            }
            // The wobble window input and its label are shown only while wobble suppression is
            // checked.
            if (checkBoxWobbleSuppression.Checked == true)
            {
                this.WobbleWindowUpDown.Visible = true;
                this.labelWobbleFrameRadius.Visible = true;
            }
            else
            {
                this.WobbleWindowUpDown.Visible = false;
                this.labelWobbleFrameRadius.Visible = false;
            }
        }

        /// <summary>
        /// Toggles panelAdvanced and resizes by a fixed 60 pixels in either layout, without
        /// changing any button text.
        /// </summary>
        private void pbxAdvancedSettings_Click(object sender, EventArgs e)
        {
            if (this.panelAdvanced.Visible == false)
            {
                this.panelAdvanced.Visible = true;
                Size sz = this.ClientSize;
                // Adding and later subtracting the same 60 pixels brings the height back to where
                // it started.
                this.ClientSize = new System.Drawing.Size(sz.Width, sz.Height + 60);
            }
            else
            {
                this.panelAdvanced.Visible = false;
                Size sz = this.ClientSize;
                this.ClientSize = new System.Drawing.Size(sz.Width, sz.Height - 60);
            }
        }

      

        /// <summary>
        /// Wired to buttonAdvanced in both layouts. Because the OK, Cancel and Advanced buttons are
        /// anchored to the bottom, they move down as the form grows, which makes room for the
        /// panel.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (this.panelAdvanced.Visible == false)
            {
                this.panelAdvanced.Visible = true;
                Size sz = this.ClientSize;
                // The touch layout grows by 110 and the standard layout by 60. For example, 214
                // becomes 324 in touch mode, and 161 becomes 221 in standard mode.
                this.ClientSize = this._touchUIMode
                    ? new System.Drawing.Size(sz.Width, sz.Height + 110)
                    : new System.Drawing.Size(sz.Width, sz.Height + 60);

                // The button now offers to return to the basic view.
                this.buttonAdvanced.Text = "Basic";
            }
            else
            {
                this.panelAdvanced.Visible = false;
                Size sz = this.ClientSize;
                // Subtracts the same amount that was added, so repeated toggling returns to the
                // layout's original height.
                this.ClientSize = this._touchUIMode
                    ? new System.Drawing.Size(sz.Width, sz.Height - 110)
                    : new System.Drawing.Size(sz.Width, sz.Height - 60);
                // Restores the label the designers set.
                this.buttonAdvanced.Text = "Advanced";
            }

        }

        /// <summary>
        /// Needs only the constructor's fields, so a caller can get defaults without showing the
        /// form. The name comes from FileHelpers.BuildIncrementedFilename instead of the text
        /// field, and the properties are a fresh StabilizerProperties, so the control defaults set
        /// in Load do not apply.
        /// </summary>
        public void GetDefaultParameters(out string stabilizedFilename, out List<Roi> stabilizeRegion, out StabilizerProperties stabProps)
        {
            stabilizedFilename = FileHelpers.BuildIncrementedFilename(_originalFilename, "stabilization");

            // Setup for stabilizing using the whole frame.
            List<Roi> roiAll = new List<Roi>();
            // Same whole-frame ROI as the default branch of buttonOK_Click. For example, a 640x480
            // recording gives (0,0) with size 640x480.
            Roi roi = new Roi(new System.Drawing.Point(0, 0), new System.Drawing.Size((int)_recProps.Width, (int)_recProps.Height));
            roiAll.Add(roi);

            stabilizeRegion = roiAll;
            // Returned as constructed, with none of the dialog's settings applied.
            stabProps = new StabilizerProperties();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only on an explicit Dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    // components owns the designer's toolTip, which was created with this
                    // container.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion constructors, descructors

        #region methods

        #region Form design

        /// <summary>
        /// Standard layout: a 464x161 client area with OK, Cancel and Advanced anchored
        /// bottom-right and bottom-left, and panelAdvanced hidden at y 112. The track bar runs from
        /// 0 to 4 with LargeChange 1, the motion-model combo lists "Two-Dimensional (Default)" then
        /// "Three-Dimensional", OK is wired to buttonOK_Click, Cancel has DialogResult.Cancel, and
        /// Load is wired to StabilizeRecording_Load. It must assign every control field that
        /// InitializeComponentTouchUI assigns, because the constructor and handlers use them
        /// whichever builder ran.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textNewName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.comboStabilizationBasis = new System.Windows.Forms.ComboBox();
            this.checkBoxWobbleSuppression = new System.Windows.Forms.CheckBox();
            this.panelWarning = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.pbxCameraSlow = new System.Windows.Forms.PictureBox();
            this.pbxCameraFast = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.trackBarShakeSpeed = new System.Windows.Forms.TrackBar();
            this.comboMotionModel = new System.Windows.Forms.ComboBox();
            this.labelStabFrameRadius = new System.Windows.Forms.Label();
            this.StabilizationWindowUpDown = new System.Windows.Forms.NumericUpDown();
            this.checkBoxAutoDirectedMotionEstimation = new System.Windows.Forms.CheckBox();
            this.WobbleWindowUpDown = new System.Windows.Forms.NumericUpDown();
            this.labelWobbleFrameRadius = new System.Windows.Forms.Label();
            this.checkBoxAutoDirectedStabilization = new System.Windows.Forms.CheckBox();
            this.panelAdvanced = new System.Windows.Forms.Panel();
            this.panelExperimental = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.buttonAdvanced = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbxCameraSlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxCameraFast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShakeSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.StabilizationWindowUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.WobbleWindowUpDown)).BeginInit();
            this.panelAdvanced.SuspendLayout();
            this.panelExperimental.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(285, 128);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(374, 128);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(146, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Name for stabilized recording:";
            // 
            // textNewName
            // 
            this.textNewName.Location = new System.Drawing.Point(179, 52);
            this.textNewName.Name = "textNewName";
            this.textNewName.Size = new System.Drawing.Size(269, 20);
            this.textNewName.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(348, 20);
            this.label2.TabIndex = 8;
            this.label2.Text = "This operation will apply image stabilization to the current recording.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 88);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(109, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Basis for Stabilization:";
            // 
            // comboStabilizationBasis
            // 
            this.comboStabilizationBasis.FormattingEnabled = true;
            this.comboStabilizationBasis.Items.AddRange(new object[] {
            "Use Entire Frame",
            "Specify Portion of Frame"});
            this.comboStabilizationBasis.Location = new System.Drawing.Point(179, 85);
            this.comboStabilizationBasis.Name = "comboStabilizationBasis";
            this.comboStabilizationBasis.Size = new System.Drawing.Size(269, 21);
            this.comboStabilizationBasis.TabIndex = 10;
            this.comboStabilizationBasis.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboStabilizationBasis_KeyDown);
            this.comboStabilizationBasis.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboStabilizationBasis_KeyPress);
            // 
            // checkBoxWobbleSuppression
            // 
            this.checkBoxWobbleSuppression.AutoSize = true;
            this.checkBoxWobbleSuppression.Location = new System.Drawing.Point(5, 49);
            this.checkBoxWobbleSuppression.Name = "checkBoxWobbleSuppression";
            this.checkBoxWobbleSuppression.Size = new System.Drawing.Size(110, 17);
            this.checkBoxWobbleSuppression.TabIndex = 11;
            this.checkBoxWobbleSuppression.Text = "Suppress Wobble";
            this.checkBoxWobbleSuppression.UseVisualStyleBackColor = true;
            // 
            // panelWarning
            // 
            this.panelWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelWarning.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelWarning.Location = new System.Drawing.Point(424, 4);
            this.panelWarning.Name = "panelWarning";
            this.panelWarning.Size = new System.Drawing.Size(26, 26);
            this.panelWarning.TabIndex = 28;
            this.panelWarning.Visible = false;
            // 
            // pbxCameraSlow
            // 
            this.pbxCameraSlow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbxCameraSlow.Location = new System.Drawing.Point(169, 32);
            this.pbxCameraSlow.Name = "pbxCameraSlow";
            this.pbxCameraSlow.Size = new System.Drawing.Size(26, 26);
            this.pbxCameraSlow.TabIndex = 39;
            this.pbxCameraSlow.TabStop = false;
            this.toolTip.SetToolTip(this.pbxCameraSlow, "Sets the speed of the camera motion to elimate shake");
            // 
            // pbxCameraFast
            // 
            this.pbxCameraFast.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbxCameraFast.Location = new System.Drawing.Point(409, 32);
            this.pbxCameraFast.Name = "pbxCameraFast";
            this.pbxCameraFast.Size = new System.Drawing.Size(26, 26);
            this.pbxCameraFast.TabIndex = 40;
            this.pbxCameraFast.TabStop = false;
            this.toolTip.SetToolTip(this.pbxCameraFast, "Sets the speed of the camera motion to elimate shake");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(1, 37);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(114, 13);
            this.label5.TabIndex = 41;
            this.label5.Text = "Camera Shake Speed:";
            this.toolTip.SetToolTip(this.label5, "Sets the speed of the camera motion to elimate shake");
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(2, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(105, 13);
            this.label4.TabIndex = 29;
            this.label4.Text = "Stabilization Method:";
            this.toolTip.SetToolTip(this.label4, "Sets the type of motion to eliminate");
            // 
            // trackBarShakeSpeed
            // 
            this.trackBarShakeSpeed.AutoSize = false;
            this.trackBarShakeSpeed.LargeChange = 1;
            this.trackBarShakeSpeed.Location = new System.Drawing.Point(201, 30);
            this.trackBarShakeSpeed.Maximum = 4;
            this.trackBarShakeSpeed.Name = "trackBarShakeSpeed";
            this.trackBarShakeSpeed.Size = new System.Drawing.Size(202, 30);
            this.trackBarShakeSpeed.TabIndex = 38;
            // 
            // comboMotionModel
            // 
            this.comboMotionModel.FormattingEnabled = true;
            this.comboMotionModel.Items.AddRange(new object[] {
            "Two-Dimensional (Default)",
            "Three-Dimensional"});
            this.comboMotionModel.Location = new System.Drawing.Point(168, 6);
            this.comboMotionModel.Name = "comboMotionModel";
            this.comboMotionModel.Size = new System.Drawing.Size(269, 21);
            this.comboMotionModel.TabIndex = 30;
            this.comboMotionModel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboMotionModel_KeyDown);
            this.comboMotionModel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboMotionModel_KeyPress);
            // 
            // labelStabFrameRadius
            // 
            this.labelStabFrameRadius.AutoSize = true;
            this.labelStabFrameRadius.Location = new System.Drawing.Point(215, 4);
            this.labelStabFrameRadius.Name = "labelStabFrameRadius";
            this.labelStabFrameRadius.Size = new System.Drawing.Size(134, 13);
            this.labelStabFrameRadius.TabIndex = 31;
            this.labelStabFrameRadius.Text = "Stabilization Frame Radius:";
            // 
            // StabilizationWindowUpDown
            // 
            this.StabilizationWindowUpDown.Location = new System.Drawing.Point(363, 2);
            this.StabilizationWindowUpDown.Name = "StabilizationWindowUpDown";
            this.StabilizationWindowUpDown.Size = new System.Drawing.Size(43, 20);
            this.StabilizationWindowUpDown.TabIndex = 32;
            this.StabilizationWindowUpDown.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // checkBoxAutoDirectedMotionEstimation
            // 
            this.checkBoxAutoDirectedMotionEstimation.AutoSize = true;
            this.checkBoxAutoDirectedMotionEstimation.Enabled = false;
            this.checkBoxAutoDirectedMotionEstimation.Location = new System.Drawing.Point(5, 3);
            this.checkBoxAutoDirectedMotionEstimation.Name = "checkBoxAutoDirectedMotionEstimation";
            this.checkBoxAutoDirectedMotionEstimation.Size = new System.Drawing.Size(177, 17);
            this.checkBoxAutoDirectedMotionEstimation.TabIndex = 33;
            this.checkBoxAutoDirectedMotionEstimation.Text = "Auto-Directed Motion Estimation";
            this.checkBoxAutoDirectedMotionEstimation.UseVisualStyleBackColor = true;
            // 
            // WobbleWindowUpDown
            // 
            this.WobbleWindowUpDown.Location = new System.Drawing.Point(363, 25);
            this.WobbleWindowUpDown.Name = "WobbleWindowUpDown";
            this.WobbleWindowUpDown.Size = new System.Drawing.Size(43, 20);
            this.WobbleWindowUpDown.TabIndex = 34;
            this.WobbleWindowUpDown.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // labelWobbleFrameRadius
            // 
            this.labelWobbleFrameRadius.AutoSize = true;
            this.labelWobbleFrameRadius.Location = new System.Drawing.Point(215, 27);
            this.labelWobbleFrameRadius.Name = "labelWobbleFrameRadius";
            this.labelWobbleFrameRadius.Size = new System.Drawing.Size(115, 13);
            this.labelWobbleFrameRadius.TabIndex = 35;
            this.labelWobbleFrameRadius.Text = "Wobble Frame Radius:";
            // 
            // checkBoxAutoDirectedStabilization
            // 
            this.checkBoxAutoDirectedStabilization.AutoSize = true;
            this.checkBoxAutoDirectedStabilization.Enabled = false;
            this.checkBoxAutoDirectedStabilization.Location = new System.Drawing.Point(5, 26);
            this.checkBoxAutoDirectedStabilization.Name = "checkBoxAutoDirectedStabilization";
            this.checkBoxAutoDirectedStabilization.Size = new System.Drawing.Size(150, 17);
            this.checkBoxAutoDirectedStabilization.TabIndex = 36;
            this.checkBoxAutoDirectedStabilization.Text = "Auto-Directed Stabilization";
            this.checkBoxAutoDirectedStabilization.UseVisualStyleBackColor = true;
            // 
            // panelAdvanced
            // 
            this.panelAdvanced.Controls.Add(this.trackBarShakeSpeed);
            this.panelAdvanced.Controls.Add(this.label5);
            this.panelAdvanced.Controls.Add(this.label4);
            this.panelAdvanced.Controls.Add(this.pbxCameraFast);
            this.panelAdvanced.Controls.Add(this.comboMotionModel);
            this.panelAdvanced.Controls.Add(this.pbxCameraSlow);
            this.panelAdvanced.Location = new System.Drawing.Point(11, 112);
            this.panelAdvanced.Name = "panelAdvanced";
            this.panelAdvanced.Size = new System.Drawing.Size(450, 82);
            this.panelAdvanced.TabIndex = 42;
            this.panelAdvanced.Visible = false;
            // 
            // panelExperimental
            // 
            this.panelExperimental.Controls.Add(this.WobbleWindowUpDown);
            this.panelExperimental.Controls.Add(this.labelWobbleFrameRadius);
            this.panelExperimental.Controls.Add(this.StabilizationWindowUpDown);
            this.panelExperimental.Controls.Add(this.checkBoxAutoDirectedStabilization);
            this.panelExperimental.Controls.Add(this.panelWarning);
            this.panelExperimental.Controls.Add(this.checkBoxAutoDirectedMotionEstimation);
            this.panelExperimental.Controls.Add(this.labelStabFrameRadius);
            this.panelExperimental.Controls.Add(this.checkBoxWobbleSuppression);
            this.panelExperimental.Location = new System.Drawing.Point(11, 199);
            this.panelExperimental.Name = "panelExperimental";
            this.panelExperimental.Size = new System.Drawing.Size(450, 92);
            this.panelExperimental.TabIndex = 43;
            this.panelExperimental.Visible = false;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(12, 24);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(358, 20);
            this.label6.TabIndex = 45;
            this.label6.Text = "A new stabilized recording will be created leaving the original unmodified.";
            // 
            // buttonAdvanced
            // 
            this.buttonAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdvanced.Location = new System.Drawing.Point(11, 128);
            this.buttonAdvanced.Name = "buttonAdvanced";
            this.buttonAdvanced.Size = new System.Drawing.Size(75, 23);
            this.buttonAdvanced.TabIndex = 46;
            this.buttonAdvanced.Text = "Advanced";
            this.buttonAdvanced.UseVisualStyleBackColor = false;
            this.buttonAdvanced.Click += new System.EventHandler(this.button1_Click);
            // 
            // StabilizeRecording
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(464, 161);
            this.Controls.Add(this.buttonAdvanced);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.comboStabilizationBasis);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textNewName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panelAdvanced);
            this.Controls.Add(this.panelExperimental);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StabilizeRecording";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Stabilize Recording";
            this.Load += new System.EventHandler(this.StabilizeRecording_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbxCameraSlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxCameraFast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShakeSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.StabilizationWindowUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.WobbleWindowUpDown)).EndInit();
            this.panelAdvanced.ResumeLayout(false);
            this.panelAdvanced.PerformLayout();
            this.panelExperimental.ResumeLayout(false);
            this.panelExperimental.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Touch layout: the same controls, field names, item lists and wiring as
        /// InitializeComponent, with 14.25-point fonts on most text, 149x50 buttons, 52x52
        /// stretched camera icons and a 650x214 client area. The controls inside panelExperimental
        /// keep the small standard sizes and positions.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            // The container is created first because toolTip is constructed with it and is
            // disposed through it in Dispose.
            this.components = new System.ComponentModel.Container();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textNewName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.comboStabilizationBasis = new System.Windows.Forms.ComboBox();
            this.checkBoxWobbleSuppression = new System.Windows.Forms.CheckBox();
            this.panelWarning = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.pbxCameraSlow = new System.Windows.Forms.PictureBox();
            this.pbxCameraFast = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.trackBarShakeSpeed = new System.Windows.Forms.TrackBar();
            this.comboMotionModel = new System.Windows.Forms.ComboBox();
            this.labelStabFrameRadius = new System.Windows.Forms.Label();
            this.StabilizationWindowUpDown = new System.Windows.Forms.NumericUpDown();
            this.checkBoxAutoDirectedMotionEstimation = new System.Windows.Forms.CheckBox();
            this.WobbleWindowUpDown = new System.Windows.Forms.NumericUpDown();
            this.labelWobbleFrameRadius = new System.Windows.Forms.Label();
            this.checkBoxAutoDirectedStabilization = new System.Windows.Forms.CheckBox();
            this.panelAdvanced = new System.Windows.Forms.Panel();
            this.panelExperimental = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.buttonAdvanced = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbxCameraSlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxCameraFast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShakeSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.StabilizationWindowUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.WobbleWindowUpDown)).BeginInit();
            // Layout is suspended while properties are set and resumed at the end of the method,
            // so the controls are laid out once instead of after each change.
            this.panelAdvanced.SuspendLayout();
            this.panelExperimental.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            // The font is set per control, because the form's own font is not changed here.
            this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonOK.Location = new System.Drawing.Point(334, 152);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(149, 50);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // Same OK handler as in the standard layout, so all validation is shared.
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            // Cancel closes the dialog through this property alone, with no Click handler.
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancel.Location = new System.Drawing.Point(489, 152);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(149, 50);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 76);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(267, 25);
            this.label1.TabIndex = 7;
            this.label1.Text = "Name for stabilized recording:";
            // 
            // textNewName
            // 
            this.textNewName.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textNewName.Location = new System.Drawing.Point(277, 73);
            this.textNewName.Name = "textNewName";
            this.textNewName.Size = new System.Drawing.Size(365, 33);
            this.textNewName.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(4, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(593, 25);
            this.label2.TabIndex = 8;
            this.label2.Text = "This operation will apply image stabilization to the current recording.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(4, 115);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(195, 25);
            this.label3.TabIndex = 9;
            this.label3.Text = "Basis for Stabilization:";
            // 
            // comboStabilizationBasis
            // 
            this.comboStabilizationBasis.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboStabilizationBasis.FormattingEnabled = true;
            // The item order sets SelectedIndex, and buttonOK_Click treats index 1 as "Specify
            // Portion of Frame".
            this.comboStabilizationBasis.Items.AddRange(new object[] {
            "Use Entire Frame",
            "Specify Portion of Frame"});
            this.comboStabilizationBasis.Location = new System.Drawing.Point(277, 112);
            this.comboStabilizationBasis.Name = "comboStabilizationBasis";
            this.comboStabilizationBasis.Size = new System.Drawing.Size(365, 33);
            this.comboStabilizationBasis.TabIndex = 10;
            this.comboStabilizationBasis.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboStabilizationBasis_KeyDown);
            // Same key handlers as the standard layout, so the combo cannot be typed into.
            this.comboStabilizationBasis.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboStabilizationBasis_KeyPress);
            // 
            // checkBoxWobbleSuppression
            // 
            this.checkBoxWobbleSuppression.AutoSize = true;
            // No font is set on this check box, so it keeps the form's default font and the
            // standard layout's size.
            this.checkBoxWobbleSuppression.Location = new System.Drawing.Point(5, 49);
            this.checkBoxWobbleSuppression.Name = "checkBoxWobbleSuppression";
            this.checkBoxWobbleSuppression.Size = new System.Drawing.Size(110, 17);
            this.checkBoxWobbleSuppression.TabIndex = 11;
            this.checkBoxWobbleSuppression.Text = "Suppress Wobble";
            this.checkBoxWobbleSuppression.UseVisualStyleBackColor = true;
            // 
            // panelWarning
            // 
            this.panelWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelWarning.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelWarning.Location = new System.Drawing.Point(424, 4);
            this.panelWarning.Name = "panelWarning";
            this.panelWarning.Size = new System.Drawing.Size(26, 26);
            this.panelWarning.TabIndex = 28;
            // Hidden until checkBoxComplexity_CheckedChanged finds a costly option checked.
            this.panelWarning.Visible = false;
            // 
            // pbxCameraSlow
            // 
            this.pbxCameraSlow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbxCameraSlow.Location = new System.Drawing.Point(268, 45);
            this.pbxCameraSlow.Name = "pbxCameraSlow";
            this.pbxCameraSlow.Size = new System.Drawing.Size(52, 52);
            // StretchImage scales the small-list icons set in the constructor up to the 52x52 box.
            this.pbxCameraSlow.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbxCameraSlow.TabIndex = 39;
            this.pbxCameraSlow.TabStop = false;
            this.toolTip.SetToolTip(this.pbxCameraSlow, "Sets the speed of the camera motion to elimate shake");
            // 
            // pbxCameraFast
            // 
            this.pbxCameraFast.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbxCameraFast.Location = new System.Drawing.Point(581, 45);
            this.pbxCameraFast.Name = "pbxCameraFast";
            this.pbxCameraFast.Size = new System.Drawing.Size(52, 52);
            this.pbxCameraFast.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbxCameraFast.TabIndex = 40;
            this.pbxCameraFast.TabStop = false;
            this.toolTip.SetToolTip(this.pbxCameraFast, "Sets the speed of the camera motion to elimate shake");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.label5.Location = new System.Drawing.Point(3, 54);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(193, 25);
            this.label5.TabIndex = 41;
            this.label5.Text = "Camera Shake Speed:";
            this.toolTip.SetToolTip(this.label5, "Sets the speed of the camera motion to elimate shake");
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.label4.Location = new System.Drawing.Point(3, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(190, 25);
            this.label4.TabIndex = 29;
            this.label4.Text = "Stabilization Method:";
            this.toolTip.SetToolTip(this.label4, "Sets the type of motion to eliminate");
            // 
            // trackBarShakeSpeed
            // 
            this.trackBarShakeSpeed.AutoSize = false;
            // LargeChange 1 makes page steps and clicks on the bar move one position, the same as
            // the icon clicks.
            this.trackBarShakeSpeed.LargeChange = 1;
            this.trackBarShakeSpeed.Location = new System.Drawing.Point(326, 54);
            // Maximum 4 matches the five entries in cameraSpeedTooltips and
            // stabilizationTimeRadiusMs.
            this.trackBarShakeSpeed.Maximum = 4;
            this.trackBarShakeSpeed.Name = "trackBarShakeSpeed";
            this.trackBarShakeSpeed.Size = new System.Drawing.Size(249, 34);
            this.trackBarShakeSpeed.TabIndex = 38;
            // 
            // comboMotionModel
            // 
            this.comboMotionModel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.comboMotionModel.FormattingEnabled = true;
            // The order matters: SelectedIndex + 3 in buttonOK_Click and the stabilizeTooltips
            // list both depend on it.
            this.comboMotionModel.Items.AddRange(new object[] {
            "Two-Dimensional (Default)",
            "Three-Dimensional"});
            this.comboMotionModel.Location = new System.Drawing.Point(268, 6);
            this.comboMotionModel.Name = "comboMotionModel";
            this.comboMotionModel.Size = new System.Drawing.Size(365, 33);
            this.comboMotionModel.TabIndex = 30;
            this.comboMotionModel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboMotionModel_KeyDown);
            this.comboMotionModel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboMotionModel_KeyPress);
            // 
            // labelStabFrameRadius
            // 
            this.labelStabFrameRadius.AutoSize = true;
            this.labelStabFrameRadius.Location = new System.Drawing.Point(215, 4);
            this.labelStabFrameRadius.Name = "labelStabFrameRadius";
            this.labelStabFrameRadius.Size = new System.Drawing.Size(134, 13);
            this.labelStabFrameRadius.TabIndex = 31;
            this.labelStabFrameRadius.Text = "Stabilization Frame Radius:";
            // 
            // StabilizationWindowUpDown
            // 
            this.StabilizationWindowUpDown.Location = new System.Drawing.Point(363, 2);
            this.StabilizationWindowUpDown.Name = "StabilizationWindowUpDown";
            this.StabilizationWindowUpDown.Size = new System.Drawing.Size(43, 20);
            this.StabilizationWindowUpDown.TabIndex = 32;
            this.StabilizationWindowUpDown.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // checkBoxAutoDirectedMotionEstimation
            // 
            this.checkBoxAutoDirectedMotionEstimation.AutoSize = true;
            // Starts disabled. Selecting the second motion model enables it.
            this.checkBoxAutoDirectedMotionEstimation.Enabled = false;
            this.checkBoxAutoDirectedMotionEstimation.Location = new System.Drawing.Point(5, 3);
            this.checkBoxAutoDirectedMotionEstimation.Name = "checkBoxAutoDirectedMotionEstimation";
            this.checkBoxAutoDirectedMotionEstimation.Size = new System.Drawing.Size(177, 17);
            this.checkBoxAutoDirectedMotionEstimation.TabIndex = 33;
            this.checkBoxAutoDirectedMotionEstimation.Text = "Auto-Directed Motion Estimation";
            this.checkBoxAutoDirectedMotionEstimation.UseVisualStyleBackColor = true;
            // 
            // WobbleWindowUpDown
            // 
            this.WobbleWindowUpDown.Location = new System.Drawing.Point(363, 25);
            this.WobbleWindowUpDown.Name = "WobbleWindowUpDown";
            this.WobbleWindowUpDown.Size = new System.Drawing.Size(43, 20);
            this.WobbleWindowUpDown.TabIndex = 34;
            // Default wobble window of 30, which buttonOK_Click reads as an int.
            this.WobbleWindowUpDown.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // labelWobbleFrameRadius
            // 
            this.labelWobbleFrameRadius.AutoSize = true;
            this.labelWobbleFrameRadius.Location = new System.Drawing.Point(215, 27);
            this.labelWobbleFrameRadius.Name = "labelWobbleFrameRadius";
            this.labelWobbleFrameRadius.Size = new System.Drawing.Size(115, 13);
            this.labelWobbleFrameRadius.TabIndex = 35;
            this.labelWobbleFrameRadius.Text = "Wobble Frame Radius:";
            // 
            // checkBoxAutoDirectedStabilization
            // 
            this.checkBoxAutoDirectedStabilization.AutoSize = true;
            // Starts disabled, like the motion-estimation box, until the second motion model is
            // selected.
            this.checkBoxAutoDirectedStabilization.Enabled = false;
            this.checkBoxAutoDirectedStabilization.Location = new System.Drawing.Point(5, 26);
            this.checkBoxAutoDirectedStabilization.Name = "checkBoxAutoDirectedStabilization";
            this.checkBoxAutoDirectedStabilization.Size = new System.Drawing.Size(150, 17);
            this.checkBoxAutoDirectedStabilization.TabIndex = 36;
            this.checkBoxAutoDirectedStabilization.Text = "Auto-Directed Stabilization";
            this.checkBoxAutoDirectedStabilization.UseVisualStyleBackColor = true;
            // 
            // panelAdvanced
            // 
            this.panelAdvanced.Controls.Add(this.trackBarShakeSpeed);
            this.panelAdvanced.Controls.Add(this.label5);
            this.panelAdvanced.Controls.Add(this.label4);
            this.panelAdvanced.Controls.Add(this.pbxCameraFast);
            this.panelAdvanced.Controls.Add(this.comboMotionModel);
            this.panelAdvanced.Controls.Add(this.pbxCameraSlow);
            // Sits directly below the basis combo, and is hidden until the Advanced button shows
            // it.
            this.panelAdvanced.Location = new System.Drawing.Point(9, 151);
            this.panelAdvanced.Name = "panelAdvanced";
            // The panel is 102 pixels tall, and button1_Click grows the touch form by 110 to fit
            // it.
            this.panelAdvanced.Size = new System.Drawing.Size(635, 102);
            this.panelAdvanced.TabIndex = 42;
            this.panelAdvanced.Visible = false;
            // 
            // panelExperimental
            // 
            this.panelExperimental.Controls.Add(this.WobbleWindowUpDown);
            this.panelExperimental.Controls.Add(this.labelWobbleFrameRadius);
            this.panelExperimental.Controls.Add(this.StabilizationWindowUpDown);
            this.panelExperimental.Controls.Add(this.checkBoxAutoDirectedStabilization);
            this.panelExperimental.Controls.Add(this.panelWarning);
            this.panelExperimental.Controls.Add(this.checkBoxAutoDirectedMotionEstimation);
            this.panelExperimental.Controls.Add(this.labelStabFrameRadius);
            this.panelExperimental.Controls.Add(this.checkBoxWobbleSuppression);
            this.panelExperimental.Location = new System.Drawing.Point(9, 259);
            this.panelExperimental.Name = "panelExperimental";
            this.panelExperimental.Size = new System.Drawing.Size(635, 92);
            this.panelExperimental.TabIndex = 43;
            this.panelExperimental.Visible = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(4, 34);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(638, 25);
            this.label6.TabIndex = 45;
            this.label6.Text = "A new stabilized recording will be created leaving the original unmodified.";
            // 
            // buttonAdvanced
            // 
            this.buttonAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdvanced.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // On the same row as OK and Cancel, anchored bottom-left, so it moves down with them
            // when the form grows.
            this.buttonAdvanced.Location = new System.Drawing.Point(9, 152);
            this.buttonAdvanced.Name = "buttonAdvanced";
            this.buttonAdvanced.Size = new System.Drawing.Size(149, 50);
            this.buttonAdvanced.TabIndex = 46;
            this.buttonAdvanced.Text = "Advanced";
            this.buttonAdvanced.UseVisualStyleBackColor = false;
            // The handler reads _touchUIMode to grow the touch form by 110 pixels instead of 60.
            this.buttonAdvanced.Click += new System.EventHandler(this.button1_Click);
            // 
            // StabilizeRecording
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            // The starting height that button1_Click adds 110 to and later subtracts it from.
            this.ClientSize = new System.Drawing.Size(650, 214);
            this.Controls.Add(this.buttonAdvanced);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.comboStabilizationBasis);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textNewName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panelAdvanced);
            this.Controls.Add(this.panelExperimental);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            // KeyPreview lets the form receive key events before the focused control does.
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StabilizeRecording";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Stabilize Recording";
            // Load wires the remaining handlers and sets the defaults after construction, in both
            // layouts.
            this.Load += new System.EventHandler(this.StabilizeRecording_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbxCameraSlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxCameraFast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShakeSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.StabilizationWindowUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.WobbleWindowUpDown)).EndInit();
            // Layout resumes inner panels first and then the form, matching the order in which
            // they were suspended.
            this.panelAdvanced.ResumeLayout(false);
            this.panelAdvanced.PerformLayout();
            this.panelExperimental.ResumeLayout(false);
            this.panelExperimental.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Form design

        #endregion methods
    }


}
