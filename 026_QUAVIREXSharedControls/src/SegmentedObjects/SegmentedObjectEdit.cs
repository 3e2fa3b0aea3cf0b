/*
 * A small WinForms panel that chooses how clicks on a segmented object count, positive or
 * negative, and offers a clear action. It forwards each button press to a shared
 * SegmentedObjectCreator. The constructor builds one of two layouts, standard or touch, then puts
 * image buttons from the ImageProvider into that layout's placeholder panels. The creator's
 * PositiveActive flag holds the mode, and UpdateButtonStates reads it after each change to swap
 * the button images. SetContext and a reset both return to positive mode.
 */
namespace QUAVIREX.Shared.Controls.SegmentedObjects
{
    using DevExpress.XtraEditors;
    using QUAVIREX.Shared.Controls.Properties;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    public class SegmentedObjectEdit : UserControl
    {
        #region Private Members

        /// <summary>
        /// The shared creator holds the click mode and does the clearing and bounding-box work; the
        /// buttons only change its state.
        /// </summary>
        private SegmentedObjectCreator _soc;
        /// <summary>
        /// Selects touch-sized buttons from the ImageProvider; it stays false in the standard
        /// layout.
        /// </summary>
        private bool _touchUIMode;

        private EnableDisableButton buttonPositive;
        private EnableDisableButton buttonNegative;

        private PictureButton buttonReset;

        private const int PAD = 10;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Empty placeholder panels created by the layout methods. The constructor puts one image
        /// button into each, so the panels must exist before the buttons are added.
        /// </summary>
        private System.Windows.Forms.Panel panelPositive;
        private System.Windows.Forms.Panel panelNegative;

        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Hidden by the constructor but still wired, so setting Checked in code still reaches the
        /// creator's bounding-box handler.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxShowBounds;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelClear;
        private System.Windows.Forms.ToolTip toolTip;
        #endregion Private Members

        #region Constructor

        public SegmentedObjectEdit(SegmentedObjectCreator soc, ImageProvider imageProvider, bool touchUIMode)
        {
            // The layout method must run first, because it creates toolTip and the placeholder
            // panels that the rest of the constructor uses.
            if (touchUIMode)
            {
                _touchUIMode = true;
                this.InitializeComponentTouchUI();
                // These DevExpress settings are static and apply across the application, not just
                // to this control.
                DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
                DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
            }
            else
            {
                this.InitializeComponent();
            }
            this._soc = soc;

            // The numeric arguments go to the ImageProvider unchanged, and the touch flag selects
            // the touch size.
            buttonPositive = imageProvider.BuildEnableDisableButton(359, 360,
                360, 361,
                enButtonSize.Small, _touchUIMode);
            buttonPositive.Click += new EventHandler(buttonPositive_Click);
            // Both buttons start with the Enable image until SetContext or a click calls
            // UpdateButtonStates.
            buttonPositive.SetImage(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonPositive, Resources.ID_PositivePoint);
            panelPositive.Controls.Add(buttonPositive);

            buttonNegative = imageProvider.BuildEnableDisableButton(362, 363,
                363, 364,
                enButtonSize.Small, _touchUIMode);
            buttonNegative.Click += new EventHandler(buttonNegative_Click);
            buttonNegative.SetImage(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonNegative, Resources.ID_NegativePoint);
            panelNegative.Controls.Add(buttonNegative);

            // The reset button is a plain PictureButton, and UpdateButtonStates only changes the
            // positive and negative buttons.
            buttonReset = imageProvider.BuildButton(86, 86,
                87, enButtonSize.Small, _touchUIMode, false);
            buttonReset.Click += new EventHandler(buttonReset_Click);
            toolTip.SetToolTip(buttonReset, Resources.ID_ResetObject);
            panelClear.Controls.Add(buttonReset);

            this.checkBoxShowBounds.Visible = false;
        }
        #endregion Constructor

        #region Event Handlers

        private void buttonPositive_Click(object sender, EventArgs e)
        {
            // Only the shared flag changes here; the images then follow it.
            _soc.PositiveActive = true;
            this.UpdateButtonStates();
        }

        private void buttonNegative_Click(object sender, EventArgs e)
        {
            _soc.PositiveActive = false;
            this.UpdateButtonStates();
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            // Clears through the creator, then returns to positive mode with the images updated.
            _soc.ClearBtn_Click(sender, e);
            buttonPositive_Click(this, null);
        }

        /// <summary>
        /// Reapplies the images on each resize; it changes no state.
        /// </summary>
        public void SegmentedObjectEdit_Resize(object sender, EventArgs e)
        {
            this.UpdateButtonStates();
        }

        #endregion Event Handlers

        #region Public Functions

        /// <summary>
        /// Setting Checked raises CheckedChanged only when the value changes, and that event calls
        /// the creator's bounding-box handler. Whether or not context is null, the control ends in
        /// positive mode.
        /// </summary>
        public void SetContext(SegmentedObject context)
        {
            if (context != null)
            {
                this.checkBoxShowBounds.Checked = context.ShowBoundingBox;
            }
            else
            {
                this.checkBoxShowBounds.Checked = false;
            }

            buttonPositive_Click(this, null);
        }

        #endregion Public Functions

        #region Properties 

        public int GetHeight
        {
            // Control height plus a fixed 20 pixels. Example: the standard layout's designed
            // height of 138 gives 158.
            get { return this.Height + 20; }
        }

        #endregion

        #region Helper Functions

        private void UpdateButtonStates()
        {
            // Returns early when no creator is set, leaving the images as they are.
            if (_soc == null)
            {
                return;
            }

            // The active mode's button shows its Disable image and the other button shows Enable.
            if (_soc.PositiveActive)
            {
                buttonPositive.SetImage(enEnableDisableButtonState.Disable);
                buttonNegative.SetImage(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonPositive.SetImage(enEnableDisableButtonState.Enable);
                buttonNegative.SetImage(enEnableDisableButtonState.Disable);
            }
        }

        #endregion Helper Functions

        private void checkBoxShowBounds_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            // Passes the checkbox as sender to the creator's handler, then refreshes the images.
            _soc.BoundingBtn_Click(sender, e);
            UpdateButtonStates();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the component container that holds the tooltip; the base class disposes the
            // child controls.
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
            this.components = new System.ComponentModel.Container();
            this.panelPositive = new System.Windows.Forms.Panel();
            this.panelNegative = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxShowBounds = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panelClear = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // panelPositive
            // 
            this.panelPositive.Location = new System.Drawing.Point(92, 12);
            this.panelPositive.Name = "panelPositive";
            this.panelPositive.Size = new System.Drawing.Size(26, 26);
            this.panelPositive.TabIndex = 8;
            // 
            // panelNegative
            // 
            this.panelNegative.Location = new System.Drawing.Point(145, 12);
            this.panelNegative.Name = "panelNegative";
            this.panelNegative.Size = new System.Drawing.Size(26, 26);
            this.panelNegative.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Click Type:";
            // 
            // checkBoxShowBounds
            // 
            this.checkBoxShowBounds.AutoSize = true;
            this.checkBoxShowBounds.Location = new System.Drawing.Point(18, 98);
            this.checkBoxShowBounds.Name = "checkBoxShowBounds";
            this.checkBoxShowBounds.Size = new System.Drawing.Size(122, 17);
            this.checkBoxShowBounds.TabIndex = 12;
            this.checkBoxShowBounds.Text = "Show Bounding Box";
            this.checkBoxShowBounds.UseVisualStyleBackColor = true;
            this.checkBoxShowBounds.CheckedChanged += new System.EventHandler(this.checkBoxShowBounds_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 58);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Clear Object Data:";
            // 
            // panelClear
            // 
            this.panelClear.Location = new System.Drawing.Point(145, 51);
            this.panelClear.Name = "panelClear";
            this.panelClear.Size = new System.Drawing.Size(26, 26);
            this.panelClear.TabIndex = 9;
            // 
            // SegmentedObjectEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.panelClear);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkBoxShowBounds);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panelNegative);
            this.Controls.Add(this.panelPositive);
            this.Name = "SegmentedObjectEdit";
            this.Size = new System.Drawing.Size(314, 138);
            this.Resize += new System.EventHandler(this.SegmentedObjectEdit_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Touch variant of InitializeComponent, with the same controls, names, tab order and event
        /// wiring. It uses 48-pixel button panels instead of 26, a 14.25-point font and 6-pixel
        /// margins, and the control grows from 314 by 138 to 576 by 255.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            this.components = new System.ComponentModel.Container();
            this.panelPositive = new System.Windows.Forms.Panel();
            this.panelNegative = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxShowBounds = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panelClear = new System.Windows.Forms.Panel();
            // The tooltip joins components, so Dispose releases it.
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // panelPositive
            // 
            this.panelPositive.Location = new System.Drawing.Point(169, 22);
            this.panelPositive.Margin = new System.Windows.Forms.Padding(6);
            this.panelPositive.Name = "panelPositive";
            this.panelPositive.Size = new System.Drawing.Size(48, 48);
            this.panelPositive.TabIndex = 8;
            // 
            // panelNegative
            // 
            this.panelNegative.Location = new System.Drawing.Point(266, 22);
            this.panelNegative.Margin = new System.Windows.Forms.Padding(6);
            this.panelNegative.Name = "panelNegative";
            this.panelNegative.Size = new System.Drawing.Size(48, 48);
            this.panelNegative.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(28, 33);
            this.label2.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(103, 24);
            this.label2.TabIndex = 11;
            this.label2.Text = "Click Type:";
            // 
            // checkBoxShowBounds
            // 
            this.checkBoxShowBounds.AutoSize = true;
            this.checkBoxShowBounds.Location = new System.Drawing.Point(33, 181);
            this.checkBoxShowBounds.Margin = new System.Windows.Forms.Padding(6);
            this.checkBoxShowBounds.Name = "checkBoxShowBounds";
            this.checkBoxShowBounds.Size = new System.Drawing.Size(202, 28);
            this.checkBoxShowBounds.TabIndex = 12;
            this.checkBoxShowBounds.Text = "Show Bounding Box";
            this.checkBoxShowBounds.UseVisualStyleBackColor = true;
            // Wired here as in the standard layout, so the checkbox reaches the creator in both
            // modes.
            this.checkBoxShowBounds.CheckedChanged += new System.EventHandler(this.checkBoxShowBounds_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(28, 107);
            this.label3.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(161, 24);
            this.label3.TabIndex = 13;
            this.label3.Text = "Clear Object Data:";
            // 
            // panelClear
            // 
            this.panelClear.Location = new System.Drawing.Point(266, 94);
            this.panelClear.Margin = new System.Windows.Forms.Padding(6);
            this.panelClear.Name = "panelClear";
            this.panelClear.Size = new System.Drawing.Size(48, 48);
            this.panelClear.TabIndex = 9;
            // 
            // SegmentedObjectEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            // Font-based autoscaling compares the runtime font with the 11 by 24 design dimensions
            // and scales the layout by the difference.
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.panelClear);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkBoxShowBounds);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panelNegative);
            this.Controls.Add(this.panelPositive);
            // The larger font sets the touch layout's text size and feeds the font-based
            // autoscaling.
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "SegmentedObjectEdit";
            this.Size = new System.Drawing.Size(576, 255);
            // Resize refreshes the button images in both layouts.
            this.Resize += new System.EventHandler(this.SegmentedObjectEdit_Resize);
            // Layout was suspended at the start, so all the positions above are applied together
            // here.
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
