/*
 * Lets the user tick which segmented objects take part in one mask, chosen by the region set type,
 * and writes each tick straight into the shared objects held by SegmentedObjectManager. On
 * construction it builds either the desktop or the touch layout, sets the instruction text from
 * the segment sense, adds one check box per object and snapshots the current mask flags. Each
 * check change updates its object at once and raises SingleSelectionChanged. OK collects the
 * checked objects into SelectedSegmentedObjects, while Cancel writes the snapshot back. Both
 * buttons end by raising SelectionCompleted with the matching DialogResult.
 */
using LorraRex.Segmentation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public class SegmentedObjectSelectionControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private FlowLayoutPanel flowLayoutPanel;
        private Label labelInstruction;

        /// <summary>
        /// Set only by OK, to the checked objects in check box order; it stays empty until then.
        /// </summary>
        public List<SegmentedObject> SelectedSegmentedObjects { get; private set; } = new List<SegmentedObject>();

        public SegmentedObjectSelectionControl(enRegionSetType setType, bool touchUIMode, enRegionSegmentSense sense)
        {
            if (touchUIMode)
                InitializeComponentTouchUI();
            else
                InitializeComponent();
            // Dark sense asks for objects to exclude, and any other sense asks for objects to
            // include.
            if (sense == enRegionSegmentSense.Dark)
                labelInstruction.Text = "Select Objects to Exclude:";
            else
                labelInstruction.Text = "Select Objects to Include:";


            // Must be set before LoadSegmentedObjects, which reads it for every object.
            _setType = setType;

            LoadSegmentedObjects();
        }

        /// <summary>
        /// Raised after each check box change that has an object in its Tag, and once after Cancel
        /// restores the flags.
        /// </summary>
        public event EventHandler SingleSelectionChanged;

        /// <summary>
        /// Desktop layout: the flow panel fills panelContent, which is anchored on all sides so it
        /// grows with the control.
        /// </summary>
        private void InitializeComponent()
        {
            flowLayoutPanel = new FlowLayoutPanel();
            btnOK = new Button();
            btnCancel = new Button();
            labelInstruction = new Label();
            panelContent = new Panel();
            panelContent.SuspendLayout();
            SuspendLayout();

            flowLayoutPanel.AutoScroll = true;
            flowLayoutPanel.Dock = DockStyle.Fill;
            flowLayoutPanel.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            flowLayoutPanel.Name = "flowLayoutPanel";
            flowLayoutPanel.Size = new System.Drawing.Size(280, 170);
            flowLayoutPanel.TabIndex = 0;

            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(126, 214);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 23);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = false;
            btnOK.Click += btnOK_Click;

            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(207, 214);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;

            labelInstruction.AutoSize = true;
            labelInstruction.Location = new System.Drawing.Point(10, 10);
            labelInstruction.Name = "labelInstruction";
            labelInstruction.Size = new System.Drawing.Size(172, 13);
            labelInstruction.TabIndex = 3;
            labelInstruction.Text = "Select Objects to Include/Exclude:";

            panelContent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelContent.Controls.Add(flowLayoutPanel);
            panelContent.Location = new System.Drawing.Point(10, 32);
            panelContent.Name = "panelContent";
            panelContent.Size = new System.Drawing.Size(280, 170);
            panelContent.TabIndex = 4;

            Controls.Add(panelContent);
            Controls.Add(labelInstruction);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Name = "SegmentedObjectSelectionControl";
            Size = new System.Drawing.Size(300, 245);
            Resize += Sosc_Resize;

            panelContent.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Touch layout uses larger fonts and places the flow panel directly on the control;
        /// panelContent is not created here.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            flowLayoutPanel = new FlowLayoutPanel();
            btnOK = new Button();
            btnCancel = new Button();
            labelInstruction = new Label();
            SuspendLayout();

            flowLayoutPanel.AutoScroll = true;
            flowLayoutPanel.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            flowLayoutPanel.Location = new System.Drawing.Point(34, 43);
            flowLayoutPanel.Name = "flowLayoutPanel";
            flowLayoutPanel.Size = new System.Drawing.Size(250, 151);
            flowLayoutPanel.TabIndex = 0;

            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            btnOK.Location = new System.Drawing.Point(104, 203);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(85, 32);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = false;
            btnOK.Click += btnOK_Click;

            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            btnCancel.Location = new System.Drawing.Point(199, 203);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(85, 32);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;

            labelInstruction.AutoSize = true;
            labelInstruction.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelInstruction.Location = new System.Drawing.Point(7, 10);
            labelInstruction.Name = "label1";
            labelInstruction.Size = new System.Drawing.Size(295, 25);
            labelInstruction.TabIndex = 3;
            labelInstruction.Text = "Select Objects to Include/Exclude:";

            Controls.Add(labelInstruction);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(flowLayoutPanel);
            Name = "SegmentedObjectSelectionControl";
            Size = new System.Drawing.Size(300, 240);
            Resize += Sosc_Resize;

            ResumeLayout(false);
            PerformLayout();
        }

        private void LoadSegmentedObjects()
        {
            foreach (var obj in SegmentedObjectManager.Instance.SegmentedObjects)
            {
                bool usedInMask = false;
                {
                    // Amplitude reads UsedInAmpMask, Mapping reads UsedInMapMask, and every other
                    // set type falls through to UsedInMapMaskUncal.
                    if (_setType == enRegionSetType.Amplitude)
                        usedInMask = obj.UsedInAmpMask;
                    else
                    {
                        if (_setType == enRegionSetType.Mapping)
                            usedInMask = obj.UsedInMapMask;
                        else
                            usedInMask = obj.UsedInMapMaskUncal;
                    }
                }

                // Checked is set in the initializer before the handler is attached, so building
                // the list does not write back to the objects or raise SingleSelectionChanged.
                var checkBox = new CheckBox() { Text = obj.Name, Tag = obj, AutoSize = true, Checked = usedInMask };
                checkBox.CheckedChanged += CheckBox_CheckedChanged;
                flowLayoutPanel.Controls.Add(checkBox);
                flowLayoutPanel.Refresh();
            }
            // Snapshot of the flags, indexed like SegmentedObjects. Cancel restores by the same
            // index, so the manager's list must keep its order and count while the control is
            // open. Here only Mapping_Uncal reaches the uncalibrated flag, so any set type other
            // than the three named ones leaves its entries false.
            _objectState = new bool[SegmentedObjectManager.Instance.SegmentedObjects.Count];
            for (int i = 0; i < _objectState.Length; i++)
            {
                var segObj = SegmentedObjectManager.Instance.SegmentedObjects[i];
                if (_setType == enRegionSetType.Amplitude)
                    _objectState[i] = segObj.UsedInAmpMask;
                else
                {
                    if (_setType == enRegionSetType.Mapping)
                        _objectState[i] = segObj.UsedInMapMask;
                    else
                    {
                        if (_setType == enRegionSetType.Mapping_Uncal)
                            _objectState[i] = segObj.UsedInMapMaskUncal;

                    }
                }
            }
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The handler is attached only in LoadSegmentedObjects, so sender is one of those
            // check boxes and its Tag holds its object.
            CheckBox checkBox = (CheckBox)sender;
            SegmentedObject obj = (SegmentedObject)checkBox.Tag;
            if (obj != null)
            {
                // The flag is written to the shared object immediately, so the mask already
                // reflects the tick before OK or Cancel.
                if (_setType == enRegionSetType.Amplitude)
                    obj.UsedInAmpMask = checkBox.Checked;
                else
                {
                    if (_setType == enRegionSetType.Mapping)
                        obj.UsedInMapMask = checkBox.Checked;
                    else
                    {
                        if (_setType == enRegionSetType.Mapping_Uncal)
                            obj.UsedInMapMaskUncal = checkBox.Checked;
                    }
                }
                SingleSelectionChanged?.Invoke(this, e);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The mask flags were already written by CheckBox_CheckedChanged, so OK only gathers
            // the checked objects from the panel.
            SelectedSegmentedObjects = flowLayoutPanel.Controls.OfType<CheckBox>()
                                               .Where(cb => cb.Checked)
                                               .Select(cb => (SegmentedObject)cb.Tag)
                                               .ToList();
            OnSelectionCompleted(DialogResult.OK);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Flags are restored on the objects, not on the check boxes, so no CheckedChanged
            // fires and the boxes keep their current ticks.
            for (int i = 0; i < _objectState.Length; i++)
            {
                var segObj = SegmentedObjectManager.Instance.SegmentedObjects[i];
                if (_setType == enRegionSetType.Amplitude)
                    segObj.UsedInAmpMask = _objectState[i];
                else
                {
                    if (_setType == enRegionSetType.Mapping)
                        segObj.UsedInMapMask = _objectState[i];
                    else
                    {
                        if (_setType == enRegionSetType.Mapping_Uncal)
                            segObj.UsedInMapMaskUncal = _objectState[i];
                    }
                }
            }
            SingleSelectionChanged?.Invoke(this, e);
            OnSelectionCompleted(DialogResult.Cancel);
        }

        public event SelectionCompletedHandler SelectionCompleted;

        /// <summary>
        /// Receives OK or Cancel from the button that ended the selection.
        /// </summary>
        public delegate void SelectionCompletedHandler(DialogResult res);

        protected virtual void OnSelectionCompleted(DialogResult res)
        {
            SelectionCompleted?.Invoke(res);
        }

        private void Sosc_Resize(object sender, EventArgs e)
        {
            // Stretches the flow panel to end at the Cancel button's right edge and 10 pixels
            // above the buttons. With the touch layout at design size, that gives 284 - 34 = 250
            // wide and 203 - 10 - 43 = 150 high.
            flowLayoutPanel.Size = new System.Drawing.Size(btnCancel.Right - flowLayoutPanel.Left, btnOK.Location.Y - 10 - flowLayoutPanel.Top);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Private Data

        /// <summary>
        /// Which mask the check boxes edit: Amplitude, Mapping or Mapping_Uncal.
        /// </summary>
        enRegionSetType _setType;

        private Panel panelContent;
        bool[] _objectState;
        #endregion
    }
}
