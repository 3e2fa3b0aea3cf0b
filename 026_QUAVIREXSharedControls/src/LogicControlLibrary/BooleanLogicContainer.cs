/*
 * Hosts the rule-tree editor. It loads the button images from an embedded strip, keeps the
 * LogicContainer model, and rebuilds the whole BooleanLogicBlock tree in LoadLogic. The add-rule,
 * add-group and delete delegates point to this class's own handlers. These check limits and
 * sensors, change the LogicContainer, and then call LoadLogic again, whereas the sensor and data
 * delegates go straight to the host. OnAddRule reads _listSensors without a null check, so
 * SetSensors has to run before a rule is added.
 */
namespace LogicControlLibrary
{
    using Hierarchy;
    using QUAVIREX.Shared.Controls;
    using QUAVIREX.Shared.Controls.Logic_Control;
    using QUAVIREX.Shared.Controls.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    public class BooleanLogicContainer : UserControl
    {

        #region Constructors

        /// <summary>
        /// maxDepth caps how many rules, and separately how many nested groups, a single block may
        /// hold.
        /// </summary>
        public BooleanLogicContainer(
            AcquireDataDelegate acquireDataDelegate,
            AddSensorDelegate addSensorDelegate,
            RemoveSensorDelegate removeSensorDelegate,
            DeleteElementDelegate hostControlDeleteElementDelegate,
            int maxDepth = 3)
        {
            this.InitializeComponent();

            // AddStrip cuts the bitmap into 80 × 25 images. The blocks use indexes 0 to 2 as the
            // Add Rule, Add Group and Delete button backgrounds.
            this._logicImages = new ImageList
                                    {
                                        ColorDepth = ColorDepth.Depth24Bit,
                                        ImageSize = new Size(80, 25)
                                    };

            var bitmap = new Bitmap(
                this.GetType()
                    .Assembly.GetManifestResourceStream(
                        "QUAVIREX.Shared.Controls.Images.logicImages.png"));

            this._logicImages.Images.AddStrip(bitmap);

            // These point to this container's own methods, so every add or delete in the tree
            // updates the model here and reloads.
            this._ard = this.OnAddRule;
            this._agd = this.OnAddGroup;
            this._ded = this.OnDeleteElement;

            this._hostControlAcquireDataDelegate = acquireDataDelegate;
            this._hostControlAddSensorDelegate = addSensorDelegate;
            this._hostControlRemoveSensorDelegate = removeSensorDelegate;
            this._hostControlDeleteElementDelegate = hostControlDeleteElementDelegate;

            this._maxDepth = maxDepth;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Sets WS_EX_COMPOSITED, the same double-buffering flag used by BooleanLogicBlock.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parms = base.CreateParams;
                parms.ExStyle |= 0x02000000;
                return parms;
            }
        }
        #endregion

        #region Methods - LogicContainer API

        /// <summary>
        /// Only the reference is stored. Blocks pick up this list the next time LoadLogic builds
        /// the tree.
        /// </summary>
        public void SetSensors(List<SensorBase> listSensors)
        {
            this._listSensors = listSensors;
        }

        /// <summary>
        /// Throws the old tree away and builds a new top-level block, passing a null backColor so
        /// that it becomes the outer block. The handlers call this without isEnabled, so the tree
        /// is always enabled after an add or delete.
        /// </summary>
        public void LoadLogic(LogicContainer lc, enLogicContainerType containterType, bool isEnabled = true)
        {
            try
            {
                // Hide the control to prevent intermediate draws	
                Visible = false;

                this._lc = lc;
                this._containterType = containterType;

                SuspendLayout();
                Controls.Clear();
                // Clear only detaches the old block, so it is disposed explicitly, which also
                // disposes the nested controls it contains.
                this._blb?.Dispose();

                this._blb = new BooleanLogicBlock(
                    this._lc.ContainerLogicBlock,
                    null,
                    this._logicImages,
                    this._listSensors,
                    this._ard,
                    this._agd,
                    this._hostControlAddSensorDelegate,
                    this._hostControlRemoveSensorDelegate,
                    this._ded,
                    this._hostControlAcquireDataDelegate,
                    isEnabled,
                    containterType);
                Controls.Add(this._blb);
                this._blb.Dock = DockStyle.Fill;
                this._blb.AutoScroll = true;
            }
            finally
            {
                // Runs even if building the tree throws, so the control never stays hidden or with
                // layout suspended.
                ResumeLayout(false);
                PerformLayout();
                Visible = true;
            }
        }
        /// <summary>
        /// Returns false before the first LoadLogic, when there is no tree yet.
        /// </summary>
        public bool IsVerticalScrollVisible()
        {
            return this._blb != null && this._blb.VerticalScroll.Visible;
        }

        #endregion

        #region Non-Serialized Private Methods


        /// <summary>
        /// The limit counts only direct LogicElement children. With maxDepth 3, a block holding 3
        /// rules may still take a 4th, and the limit applies once it holds 4.
        /// </summary>
        private void OnAddRule(LogicBlock lb)
        {
            if (lb.GetListEntities().Count(x => x is LogicElement) > this._maxDepth)
            {
                var title = Resources.ID_Warning;
                MessageBox.Show(
                    this,
                    @"Add rule limit reached! Cannot add another rule in current group.",
                    title,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return;
            }

            // Picks the first sensor that has any trigger measurement. The new rule compares that
            // sensor's first measurement with GT 10.
            SensorBase sensor = null;
            foreach (var s in this._listSensors)
            {
                if (s.TriggerMeasurements.Count != 0)
                {
                    sensor = s;
                    break;
                }
            }

            if (sensor == null)
            {
                var title = Resources.ID_Warning;
                MessageBox.Show(
                    this,
                    "There are no available sensors.\nEnsure sensors are connected and measurements are available for trigger configuration.",
                    title,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return;
            }
			
            LogicMeasurement lm = new LogicMeasurement(sensor, sensor.TriggerMeasurements[0]);

            this._lc.AddToExistingBlock(
                lb, lm, QUAVIREX.Common.ComplexTriggers.enSimpleTriggerMathOperator.GT, 10);

            this.LoadLogic(this._lc, this._containterType);
        }

        /// <summary>
        /// Counts only direct nested LogicBlocks, against the same maxDepth limit used for rules.
        /// </summary>
        private void OnAddGroup(LogicBlock lb)
        {
            if (lb.GetListEntities().Count(x => x is LogicBlock) > this._maxDepth)
            {
                var title = Resources.ID_Warning;
                MessageBox.Show(
                    this,
                    @"Add group limit reached! Cannot add another group in current group.",
                    title,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return;
            }

            // Find returns null when the first sensor has no LatestTemperature measurement, and
            // then no group is added, as with no sensors.
            var measurement = (this._listSensors == null || this._listSensors.Count == 0) ? null
                : this._listSensors[0].TriggerMeasurements.Find(
                    (x) =>
                    x.MeasurementType == QUAVIREX.Common.enCalculationType.LatestTemperature);
            if (measurement == null)
            {
                var title = Resources.ID_Warning;
                MessageBox.Show(
                    this,
                    "There are no available sensors.\nEnsure sensors are connected and measurements are available for trigger configuration.",
                    title,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return;
            }
			
            var lm = new LogicMeasurement(
                this._listSensors[0],
                measurement);

            // The new group is seeded with a first-sensor LatestTemperature GT 10 condition, then
            // the tree is rebuilt.
            this._lc.AddGroup(lb, lm, QUAVIREX.Common.ComplexTriggers.enSimpleTriggerMathOperator.GT, 10);

            this.LoadLogic(this._lc, this._containterType);
        }

        /// <summary>
        /// Any entity that is not a LogicElement is treated as a LogicBlock. The finally block
        /// notifies the host even if the removal or the reload throws.
        /// </summary>
        private void OnDeleteElement(ILogicEntity le, enLogicContainerType containerType)
        {
            try
            {
                if (le is LogicElement)
                {
                    this._lc.RemoveLogicElement(le as LogicElement);
                }
                else
                {
                    this._lc.RemoveLogicBlock(le as LogicBlock);
                }

                this.LoadLogic(this._lc, containerType);

            }
            finally
            {
                this._hostControlDeleteElementDelegate?.Invoke(le, containerType);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BooleanLogicContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.Name = "BooleanLogicContainer";
            this.ResumeLayout(false);

        }

        #endregion

        #region Non-Serialized Private Fields

        private BooleanLogicBlock _blb;
        private LogicContainer _lc;
        private ImageList _logicImages;
        private List<SensorBase> _listSensors;
        private enLogicContainerType _containterType;

        private AddRuleDelegate _ard;
        private AddGroupDelegate _agd;
        private DeleteElementDelegate _ded;
        private AcquireDataDelegate _hostControlAcquireDataDelegate;
        private AddSensorDelegate _hostControlAddSensorDelegate;
        private RemoveSensorDelegate _hostControlRemoveSensorDelegate;
        private DeleteElementDelegate _hostControlDeleteElementDelegate;
        private IContainer components;

        /// <summary>
        /// Only a default, because the constructor always overwrites it.
        /// </summary>
        private int _maxDepth = 3;
        #endregion
    }
}
