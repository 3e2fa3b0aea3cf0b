/*
 * Dialog that lets the user view and edit the stability-calculation settings of a modal project in
 * spin boxes. Populate must be called first: it stores the project, loads its StabilityProperties
 * into the controls and caps the maximum frequency at the project's ActualFmax, which Reset and
 * the OK checks also rely on. Tolerances are kept as fractions in the project but edited as
 * percentages, so values are multiplied by 100 on load and divided by 100 on save. OK validates
 * every field, writes the values back and fires the change callback only when something differed.
 * Cancel reloads the stored values, and Reset loads defaults into the controls without saving
 * them.
 */
using System;
using System.Windows.Forms;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
    /// <summary>
    /// Form for displaying and setting stability calculation options.
    /// </summary>
    public class StabilityOptionsDisplay : Form
    {
        private System.ComponentModel.IContainer components;
        private NumericUpDown numericMinFreq;
        private NumericUpDown numericMaxFreq;
        private Label labelMinFreq;
        private Label labelMaxFreq;
        private NumericUpDown numericMinOrder;
        private Label labelMinOrder;
        private NumericUpDown numericMaxOrder;
        private Label labelMaxOrder;
        private NumericUpDown numericPoleTolerance;
        private Label labelPoleTolerance;
        private NumericUpDown numericRepPoles;
        private Label labelRepPoles;
        private Button buttonOK;
        private Button buttonCancel;
        /// <summary>
        /// The project whose StabilityProperties are read and written. It must be set by Populate
        /// before Reset or any button handler runs, since they read ActualFmax or
        /// StabilityProperties from it.
        /// </summary>
        private QUAVIREX.Modal.Structs.ModalProjectStruct _project;
        private Label labelFrequencyTolerance;
        private NumericUpDown numericFrequencyTolerance;
        private NumericUpDown numericDampingTolerance;
        private Label labelDampingTolerance;
        private Button buttonReset;
        /// <summary>
        /// Callback passed to the constructor and invoked with no arguments from buttonOK_Click,
        /// only when at least one setting actually changed.
        /// </summary>
        private StabilityOptionsChangedDelegate _spocd;

        /// <summary>
        /// Class-style bit that CreateParams ORs into the window parameters to disable the window's
        /// close box.
        /// </summary>
        const int CP_NOCLOSE_BUTTON = 0x200;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="spocd">Stability Options Changed Delegate</param>
        public StabilityOptionsDisplay(StabilityOptionsChangedDelegate spocd)
        {
            // Must come first: it creates the controls, and the limits below would otherwise touch
            // null fields. The limits set here also replace the designer's Maximum of 1000 on
            // several spinners.
            InitializeComponent();
            _spocd = spocd;

            //	Set limits on numerics.
            this.numericMinFreq.Minimum = 1m;
            // These bounds match the range checks in buttonOK_Click, so the spinners normally
            // cannot leave the accepted range. Raising a Minimum above the current Value makes
            // NumericUpDown pull the Value up to it.
            this.numericMinOrder.Minimum = 2m;
            this.numericMaxOrder.Maximum = 50m;
            this.numericPoleTolerance.Minimum = .1m;
            this.numericPoleTolerance.Maximum = 2m;
            this.numericRepPoles.Minimum = 2m;
            this.numericRepPoles.Maximum = 10m;
            this.numericFrequencyTolerance.Minimum = 1m;
            this.numericFrequencyTolerance.Maximum = 99m;
            this.numericDampingTolerance.Minimum = 1m;
            this.numericDampingTolerance.Maximum = 99m;
        }

        /// <summary>
        /// Populate the display fields
        /// </summary>
        /// <param name="project">The modal project</param>
        public void Populate(ModalProjectStruct project)
        {
            // Kept for later use by Reset and the button handlers. Each Value assignment below
            // throws ArgumentOutOfRangeException if the stored number lies outside that control's
            // Minimum..Maximum, so stored settings must fit the constructor's limits.
            _project = project;

            this.numericMinFreq.Value = (decimal)_project.StabilityProperties.MinFrequency;
            // Maximum must be raised to ActualFmax before MaxFrequency is assigned. Otherwise a
            // MaxFrequency above the designer's cap of 1000 would be rejected by the Value setter.
            this.numericMaxFreq.Maximum = (decimal)(_project.ActualFmax);
            this.numericMaxFreq.Value = (decimal)_project.StabilityProperties.MaxFrequency;
            this.numericMinOrder.Value = (decimal)_project.StabilityProperties.MinOrder;
            this.numericMaxOrder.Value = (decimal)_project.StabilityProperties.MaxOrder;
            // Fractions become percentages for display: a PoleTolerance of 0.005 shows as 0.5, and
            // a FrequencyTolerance of 0.01 below shows as 1.
            this.numericPoleTolerance.Value = (decimal)(_project.StabilityProperties.PoleTolerance * 100);
            this.numericRepPoles.Value = (decimal)_project.StabilityProperties.RepeatedPoles;
            this.numericMaxFreq.Maximum = (decimal)(_project.ActualFmax);
            this.numericFrequencyTolerance.Value = (decimal)(_project.StabilityProperties.FrequencyTolerance * 100);
            this.numericDampingTolerance.Value = (decimal)(_project.StabilityProperties.DampingTolerance * 100);
        }

        /// <summary>
        /// Reset the controls to the default settings.
        /// </summary>
        public void Reset(StabilityProperties stabProps)
        {
            // Loads the given settings into the controls only; nothing reaches the project until
            // OK is pressed. Uses _project.ActualFmax, so Populate must have run first.
            this.numericMinFreq.Value = (decimal)stabProps.MinFrequency;
            this.numericMaxFreq.Maximum = (decimal)(_project.ActualFmax);
            this.numericMaxFreq.Value = (decimal)stabProps.MaxFrequency;
            this.numericMinOrder.Value = (decimal)stabProps.MinOrder;
            this.numericMaxOrder.Value = (decimal)stabProps.MaxOrder;
            this.numericPoleTolerance.Value = (decimal)(stabProps.PoleTolerance * 100);
            this.numericRepPoles.Value = (decimal)stabProps.RepeatedPoles;
            this.numericMaxFreq.Maximum = (decimal)(_project.ActualFmax);
            this.numericFrequencyTolerance.Value = (decimal)(stabProps.FrequencyTolerance * 100);
            this.numericDampingTolerance.Value = (decimal)(stabProps.DampingTolerance * 100);
        }

        /// <summary>
        /// buttonOK carries DialogResult.OK, so the modal form closes after this handler unless a
        /// check sets DialogResult to None, which keeps the dialog open for correction. Checks run
        /// in order, and only the first failure is reported.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (this.numericMinFreq.Value < 1)
            {
                string message = "Minimum Frequency cannot be less than 1.0 Hz";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            // ActualFmax comes from the project, so this upper frequency bound varies per project,
            // unlike the fixed limits that follow.
            if (this.numericMaxFreq.Value > (decimal)_project.ActualFmax)
            {
                string message = String.Format("Maximum Frequency cannot be greater than Fmax ({0} Hz)", _project.ActualFmax);
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            // Equal values are rejected too: 5 Hz to 5 Hz would leave an empty band.
            if (this.numericMinFreq.Value >= this.numericMaxFreq.Value)
            {
                string message = "Minimum Frequency must be less than Maximum Frequency";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericMinOrder.Value < 2)
            {
                string message = "Minimum Order cannot be less than 2";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericMaxOrder.Value > 50)
            {
                string message = "Maximum Order cannot be greater than 50";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericMinOrder.Value >= this.numericMaxOrder.Value)
            {
                string message = "Minumum Order must be less than Maximum Order";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            // Pole tolerance is compared in percent, as displayed; 0.1 to 2 here means fractions
            // 0.001 to 0.02 once stored.
            if (this.numericPoleTolerance.Value < 0.1m)
            {
                string message = "Pole Tolerance cannot be less than 0.1%";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericPoleTolerance.Value > 2m)
            {
                string message = "Pole Tolerance cannot be greater than 2%";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericRepPoles.Value < 2)
            {
                string message = "Repeated Poles cannot be less than 2";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericRepPoles.Value > 10)
            {
                string message = "Repeated Poles cannot be greater than 10";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericFrequencyTolerance.Value < 1)
            {
                string message = "Frequency Tolerance cannot be less than 1%";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericFrequencyTolerance.Value > 99)
            {
                string message = "Frequency Tolerance cannot be greater than 99%";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericDampingTolerance.Value < 1)
            {
                string message = "Damping Tolerance cannot be less than 1%";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (this.numericDampingTolerance.Value > 99)
            {
                string message = "Damping Tolerance cannot be greater than 99%";
                MessageBox.Show(message, "Stability Options Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            // Each field is compared with the stored value before it is overwritten, and changed
            // accumulates with ||. The comparison must come before the assignment, or it would
            // always match. Example: entering 1.5 for pole tolerance stores 0.015 and flags a
            // change if the old value was 0.01.
            bool changed = false;
            changed = _project.StabilityProperties.MinFrequency != (double)this.numericMinFreq.Value;
            _project.StabilityProperties.MinFrequency = (double)this.numericMinFreq.Value;
            changed = changed || _project.StabilityProperties.MaxFrequency != (double)this.numericMaxFreq.Value;
            _project.StabilityProperties.MaxFrequency = (double)this.numericMaxFreq.Value;
            changed = changed || _project.StabilityProperties.MinOrder != (int)this.numericMinOrder.Value;
            _project.StabilityProperties.MinOrder = (int)this.numericMinOrder.Value;
            changed = changed || _project.StabilityProperties.MaxOrder != (int)this.numericMaxOrder.Value;
            _project.StabilityProperties.MaxOrder = (int)this.numericMaxOrder.Value;
            changed = changed || _project.StabilityProperties.PoleTolerance != (double)(this.numericPoleTolerance.Value / 100);
            _project.StabilityProperties.PoleTolerance = (double)(this.numericPoleTolerance.Value / 100);
            changed = changed || _project.StabilityProperties.RepeatedPoles != (int)this.numericRepPoles.Value;
            _project.StabilityProperties.RepeatedPoles = (int)this.numericRepPoles.Value;
            changed = changed || _project.StabilityProperties.FrequencyTolerance != (double)(this.numericFrequencyTolerance.Value / 100);
            _project.StabilityProperties.FrequencyTolerance = (double)(this.numericFrequencyTolerance.Value / 100);
            changed = changed || _project.StabilityProperties.DampingTolerance != (double)(this.numericDampingTolerance.Value / 100);
            _project.StabilityProperties.DampingTolerance = (double)(this.numericDampingTolerance.Value / 100);
            // The callback fires at most once per OK, and not at all when every value equals what
            // was stored.
            if (changed)
                _spocd();
        }

        /// <summary>
        /// Cancel closes the dialog through its DialogResult. Reloading the stored settings here
        /// discards edits, so the next showing starts from the last accepted values. The frequency
        /// Maximum is left as Populate set it.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.numericMinFreq.Value = (decimal)_project.StabilityProperties.MinFrequency;
            this.numericMaxFreq.Value = (decimal)_project.StabilityProperties.MaxFrequency;
            this.numericMinOrder.Value = (decimal)_project.StabilityProperties.MinOrder;
            this.numericMaxOrder.Value = (decimal)_project.StabilityProperties.MaxOrder;
            this.numericPoleTolerance.Value = (decimal)(_project.StabilityProperties.PoleTolerance * 100);
            this.numericRepPoles.Value = (decimal)_project.StabilityProperties.RepeatedPoles;
            this.numericFrequencyTolerance.Value = (decimal)(_project.StabilityProperties.FrequencyTolerance * 100);
            this.numericDampingTolerance.Value = (decimal)(_project.StabilityProperties.DampingTolerance * 100);
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            string message = "Are you sure you want to restore stability options to default values?";
            // Only a Yes answer replaces the control values.
            if (MessageBox.Show(message, "Stability Options Reset", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Defaults depend on the project's ActualFramerate and are computed by
                // SetDefaults. They are shown via Reset and saved only if OK is then pressed.
                StabilityProperties defaultProps = new StabilityProperties();
                defaultProps.SetDefaults(_project.ActualFramerate);
                this.Reset(defaultProps);
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // Adds the close-box bit to the base window parameters each time the handle is
                // created. The title-bar close control is therefore disabled, while OK, Cancel and
                // Reset remain.
                CreateParams cp = base.CreateParams;
                cp.ClassStyle = cp.ClassStyle | CP_NOCLOSE_BUTTON;
                return cp;
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not from a finalizer.
            // base.Dispose always runs to release the form's handle and child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates, positions and labels the controls and wires the three Click
        /// handlers. BeginInit/EndInit defer the NumericUpDown range checks until all properties
        /// are set. The constructor's limits later override several Maximum values set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.numericMinFreq = new System.Windows.Forms.NumericUpDown();
            this.numericMaxFreq = new System.Windows.Forms.NumericUpDown();
            this.labelMinFreq = new System.Windows.Forms.Label();
            this.labelMaxFreq = new System.Windows.Forms.Label();
            this.numericMinOrder = new System.Windows.Forms.NumericUpDown();
            this.labelMinOrder = new System.Windows.Forms.Label();
            this.numericMaxOrder = new System.Windows.Forms.NumericUpDown();
            this.labelMaxOrder = new System.Windows.Forms.Label();
            this.numericPoleTolerance = new System.Windows.Forms.NumericUpDown();
            this.labelPoleTolerance = new System.Windows.Forms.Label();
            this.numericRepPoles = new System.Windows.Forms.NumericUpDown();
            this.labelRepPoles = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelFrequencyTolerance = new System.Windows.Forms.Label();
            this.numericFrequencyTolerance = new System.Windows.Forms.NumericUpDown();
            this.numericDampingTolerance = new System.Windows.Forms.NumericUpDown();
            this.labelDampingTolerance = new System.Windows.Forms.Label();
            this.buttonReset = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericMinFreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMaxFreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMinOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMaxOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPoleTolerance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericRepPoles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericFrequencyTolerance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericDampingTolerance)).BeginInit();
            this.SuspendLayout();
            // 
            // numericMinFreq
            // 
            this.numericMinFreq.DecimalPlaces = 2;
            this.numericMinFreq.Location = new System.Drawing.Point(250, 26);
            this.numericMinFreq.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.numericMinFreq.Name = "numericMinFreq";
            this.numericMinFreq.Size = new System.Drawing.Size(84, 26);
            this.numericMinFreq.TabIndex = 0;
            // 
            // numericMaxFreq
            // 
            this.numericMaxFreq.DecimalPlaces = 2;
            this.numericMaxFreq.Location = new System.Drawing.Point(250, 66);
            this.numericMaxFreq.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.numericMaxFreq.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericMaxFreq.Name = "numericMaxFreq";
            this.numericMaxFreq.Size = new System.Drawing.Size(84, 26);
            this.numericMaxFreq.TabIndex = 1;
            // 
            // labelMinFreq
            // 
            this.labelMinFreq.AutoSize = true;
            this.labelMinFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMinFreq.Location = new System.Drawing.Point(46, 29);
            this.labelMinFreq.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMinFreq.Name = "labelMinFreq";
            this.labelMinFreq.Size = new System.Drawing.Size(165, 20);
            this.labelMinFreq.TabIndex = 2;
            this.labelMinFreq.Text = "Minimum Frequency:";
            // 
            // labelMaxFreq
            // 
            this.labelMaxFreq.AutoSize = true;
            this.labelMaxFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMaxFreq.Location = new System.Drawing.Point(42, 69);
            this.labelMaxFreq.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMaxFreq.Name = "labelMaxFreq";
            this.labelMaxFreq.Size = new System.Drawing.Size(169, 20);
            this.labelMaxFreq.TabIndex = 3;
            this.labelMaxFreq.Text = "Maximum Frequency:";
            // 
            // numericMinOrder
            // 
            this.numericMinOrder.Location = new System.Drawing.Point(250, 106);
            this.numericMinOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.numericMinOrder.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericMinOrder.Name = "numericMinOrder";
            this.numericMinOrder.Size = new System.Drawing.Size(84, 26);
            this.numericMinOrder.TabIndex = 4;
            // 
            // labelMinOrder
            // 
            this.labelMinOrder.AutoSize = true;
            this.labelMinOrder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMinOrder.Location = new System.Drawing.Point(82, 109);
            this.labelMinOrder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMinOrder.Name = "labelMinOrder";
            this.labelMinOrder.Size = new System.Drawing.Size(130, 20);
            this.labelMinOrder.TabIndex = 5;
            this.labelMinOrder.Text = "Minimum Order:";
            // 
            // numericMaxOrder
            // 
            this.numericMaxOrder.Location = new System.Drawing.Point(250, 146);
            this.numericMaxOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.numericMaxOrder.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericMaxOrder.Name = "numericMaxOrder";
            this.numericMaxOrder.Size = new System.Drawing.Size(84, 26);
            this.numericMaxOrder.TabIndex = 6;
            // 
            // labelMaxOrder
            // 
            this.labelMaxOrder.AutoSize = true;
            this.labelMaxOrder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMaxOrder.Location = new System.Drawing.Point(78, 149);
            this.labelMaxOrder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMaxOrder.Name = "labelMaxOrder";
            this.labelMaxOrder.Size = new System.Drawing.Size(134, 20);
            this.labelMaxOrder.TabIndex = 7;
            this.labelMaxOrder.Text = "Maximum Order:";
            // 
            // numericPoleTolerance
            // 
            this.numericPoleTolerance.DecimalPlaces = 1;
            this.numericPoleTolerance.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericPoleTolerance.Location = new System.Drawing.Point(250, 186);
            this.numericPoleTolerance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.numericPoleTolerance.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericPoleTolerance.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericPoleTolerance.Name = "numericPoleTolerance";
            this.numericPoleTolerance.Size = new System.Drawing.Size(84, 26);
            this.numericPoleTolerance.TabIndex = 8;
            this.numericPoleTolerance.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            // 
            // labelPoleTolerance
            // 
            this.labelPoleTolerance.AutoSize = true;
            this.labelPoleTolerance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPoleTolerance.Location = new System.Drawing.Point(54, 189);
            this.labelPoleTolerance.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPoleTolerance.Name = "labelPoleTolerance";
            this.labelPoleTolerance.Size = new System.Drawing.Size(158, 20);
            this.labelPoleTolerance.TabIndex = 9;
            this.labelPoleTolerance.Text = "Pole Tolerance (%):";
            // 
            // numericRepPoles
            // 
            this.numericRepPoles.Location = new System.Drawing.Point(250, 226);
            this.numericRepPoles.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.numericRepPoles.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericRepPoles.Name = "numericRepPoles";
            this.numericRepPoles.Size = new System.Drawing.Size(84, 26);
            this.numericRepPoles.TabIndex = 12;
            // 
            // labelRepPoles
            // 
            this.labelRepPoles.AutoSize = true;
            this.labelRepPoles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRepPoles.Location = new System.Drawing.Point(74, 229);
            this.labelRepPoles.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRepPoles.Name = "labelRepPoles";
            this.labelRepPoles.Size = new System.Drawing.Size(132, 20);
            this.labelRepPoles.TabIndex = 13;
            this.labelRepPoles.Text = "Repeated Poles:";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F);
            this.buttonOK.Location = new System.Drawing.Point(127, 378);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(102, 46);
            this.buttonOK.TabIndex = 14;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F);
            this.buttonCancel.Location = new System.Drawing.Point(237, 378);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(102, 46);
            this.buttonCancel.TabIndex = 15;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelFrequencyTolerance
            // 
            this.labelFrequencyTolerance.AutoSize = true;
            this.labelFrequencyTolerance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFrequencyTolerance.Location = new System.Drawing.Point(10, 269);
            this.labelFrequencyTolerance.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFrequencyTolerance.Name = "labelFrequencyTolerance";
            this.labelFrequencyTolerance.Size = new System.Drawing.Size(203, 20);
            this.labelFrequencyTolerance.TabIndex = 16;
            this.labelFrequencyTolerance.Text = "Frequency Tolerance (%):";
            // 
            // numericFrequencyTolerance
            // 
            this.numericFrequencyTolerance.Location = new System.Drawing.Point(250, 266);
            this.numericFrequencyTolerance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.numericFrequencyTolerance.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericFrequencyTolerance.Name = "numericFrequencyTolerance";
            this.numericFrequencyTolerance.Size = new System.Drawing.Size(84, 26);
            this.numericFrequencyTolerance.TabIndex = 17;
            // 
            // numericDampingTolerance
            // 
            this.numericDampingTolerance.Location = new System.Drawing.Point(250, 306);
            this.numericDampingTolerance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.numericDampingTolerance.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericDampingTolerance.Name = "numericDampingTolerance";
            this.numericDampingTolerance.Size = new System.Drawing.Size(84, 26);
            this.numericDampingTolerance.TabIndex = 18;
            // 
            // labelDampingTolerance
            // 
            this.labelDampingTolerance.AutoSize = true;
            this.labelDampingTolerance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDampingTolerance.Location = new System.Drawing.Point(22, 309);
            this.labelDampingTolerance.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDampingTolerance.Name = "labelDampingTolerance";
            this.labelDampingTolerance.Size = new System.Drawing.Size(192, 20);
            this.labelDampingTolerance.TabIndex = 19;
            this.labelDampingTolerance.Text = "Damping Tolerance (%):";
            // 
            // buttonReset
            // 
            this.buttonReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonReset.Location = new System.Drawing.Point(8, 378);
            this.buttonReset.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(111, 46);
            this.buttonReset.TabIndex = 20;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // StabilityOptionsDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(352, 448);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.labelDampingTolerance);
            this.Controls.Add(this.numericDampingTolerance);
            this.Controls.Add(this.numericFrequencyTolerance);
            this.Controls.Add(this.labelFrequencyTolerance);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelRepPoles);
            this.Controls.Add(this.numericRepPoles);
            this.Controls.Add(this.labelPoleTolerance);
            this.Controls.Add(this.numericPoleTolerance);
            this.Controls.Add(this.labelMaxOrder);
            this.Controls.Add(this.numericMaxOrder);
            this.Controls.Add(this.labelMinOrder);
            this.Controls.Add(this.numericMinOrder);
            this.Controls.Add(this.labelMaxFreq);
            this.Controls.Add(this.labelMinFreq);
            this.Controls.Add(this.numericMaxFreq);
            this.Controls.Add(this.numericMinFreq);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StabilityOptionsDisplay";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Stability Options";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.numericMinFreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMaxFreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMinOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMaxOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPoleTolerance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericRepPoles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericFrequencyTolerance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericDampingTolerance)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
