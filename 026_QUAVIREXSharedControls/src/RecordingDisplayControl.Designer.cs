namespace QUAVIREX.Shared.Controls
{
    partial class RecordingDisplayControl
    {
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

        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraSpellChecker.OptionsSpelling optionsSpelling1 = new DevExpress.XtraSpellChecker.OptionsSpelling();
            this.labelRecordingName = new System.Windows.Forms.Label();
            this.pictureBoxRecording = new System.Windows.Forms.PictureBox();
            this.labelLoc = new System.Windows.Forms.Label();
            this.labelLocTitle = new System.Windows.Forms.Label();
            this.labelColDate = new System.Windows.Forms.Label();
            this.labelColDateTitle = new System.Windows.Forms.Label();
            this.labelNumImages = new System.Windows.Forms.Label();
            this.labelNumImagesTitle = new System.Windows.Forms.Label();
            this.labelFocalLengthTitle = new System.Windows.Forms.Label();
            this.labelDistanceTitle = new System.Windows.Forms.Label();
            this.labelImageSizeTitle = new System.Windows.Forms.Label();
            this.labelFramerateTitle = new System.Windows.Forms.Label();
            this.labelGainTitle = new System.Windows.Forms.Label();
            this.labelBrightnessTitle = new System.Windows.Forms.Label();
            this.labelCameraModelTitle = new System.Windows.Forms.Label();
            this.labelSerialNumTitle = new System.Windows.Forms.Label();
            this.labelStabilizedTitle = new System.Windows.Forms.Label();
            this.labelAppliedFiltersTitle = new System.Windows.Forms.Label();
            this.labelNotesTitle = new System.Windows.Forms.Label();
            this.listViewFilters = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.textDesc = new System.Windows.Forms.TextBox();
            this.labelImageSize = new System.Windows.Forms.Label();
            this.labelFramerate = new System.Windows.Forms.Label();
            this.labelGain = new System.Windows.Forms.Label();
            this.labelBrightness = new System.Windows.Forms.Label();
            this.labelCameraModel = new System.Windows.Forms.Label();
            this.labelSerialNumber = new System.Windows.Forms.Label();
            this.labelStabilized = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.labelBinning = new System.Windows.Forms.Label();
            this.labelDynRange = new System.Windows.Forms.Label();
            this.labelBinningTitle = new System.Windows.Forms.Label();
            this.labelDynRangeTitle = new System.Windows.Forms.Label();
            this.labelSpeedTitle = new System.Windows.Forms.Label();
            this.labelAmplified = new System.Windows.Forms.Label();
            this.labelAmplifiedTitle = new System.Windows.Forms.Label();
            this.spellChecker = new DevExpress.XtraSpellChecker.SpellChecker(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecording)).BeginInit();
            this.SuspendLayout();
            // 
            // labelRecordingName
            // 
            this.labelRecordingName.AutoSize = true;
            this.labelRecordingName.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.labelRecordingName.Location = new System.Drawing.Point(15, 15);
            this.labelRecordingName.Name = "labelRecordingName";
            this.labelRecordingName.Size = new System.Drawing.Size(137, 21);
            this.labelRecordingName.TabIndex = 0;
            this.labelRecordingName.Text = "[Recording Name]";
            // 
            // pictureBoxRecording
            // 
            this.pictureBoxRecording.Location = new System.Drawing.Point(18, 51);
            this.pictureBoxRecording.Name = "pictureBoxRecording";
            this.pictureBoxRecording.Size = new System.Drawing.Size(256, 256);
            this.pictureBoxRecording.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxRecording.TabIndex = 14;
            this.pictureBoxRecording.TabStop = false;
            // 
            // labelLoc
            // 
            this.labelLoc.AutoSize = true;
            this.labelLoc.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelLoc.Location = new System.Drawing.Point(176, 321);
            this.labelLoc.Name = "labelLoc";
            this.labelLoc.Size = new System.Drawing.Size(14, 17);
            this.labelLoc.TabIndex = 20;
            this.labelLoc.Text = "?";
            // 
            // labelLocTitle
            // 
            this.labelLocTitle.AutoSize = true;
            this.labelLocTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelLocTitle.Location = new System.Drawing.Point(15, 321);
            this.labelLocTitle.Name = "labelLocTitle";
            this.labelLocTitle.Size = new System.Drawing.Size(64, 17);
            this.labelLocTitle.TabIndex = 18;
            this.labelLocTitle.Text = "Location: ";
            // 
            // labelColDate
            // 
            this.labelColDate.AutoSize = true;
            this.labelColDate.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelColDate.Location = new System.Drawing.Point(176, 346);
            this.labelColDate.Name = "labelColDate";
            this.labelColDate.Size = new System.Drawing.Size(14, 17);
            this.labelColDate.TabIndex = 23;
            this.labelColDate.Text = "?";
            // 
            // labelColDateTitle
            // 
            this.labelColDateTitle.AutoSize = true;
            this.labelColDateTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelColDateTitle.Location = new System.Drawing.Point(15, 346);
            this.labelColDateTitle.Name = "labelColDateTitle";
            this.labelColDateTitle.Size = new System.Drawing.Size(96, 17);
            this.labelColDateTitle.TabIndex = 22;
            this.labelColDateTitle.Text = "Date Collected:";
            // 
            // labelNumImages
            // 
            this.labelNumImages.AutoSize = true;
            this.labelNumImages.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelNumImages.Location = new System.Drawing.Point(176, 371);
            this.labelNumImages.Name = "labelNumImages";
            this.labelNumImages.Size = new System.Drawing.Size(14, 17);
            this.labelNumImages.TabIndex = 25;
            this.labelNumImages.Text = "?";
            // 
            // labelNumImagesTitle
            // 
            this.labelNumImagesTitle.AutoSize = true;
            this.labelNumImagesTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelNumImagesTitle.Location = new System.Drawing.Point(15, 371);
            this.labelNumImagesTitle.Name = "labelNumImagesTitle";
            this.labelNumImagesTitle.Size = new System.Drawing.Size(121, 17);
            this.labelNumImagesTitle.TabIndex = 24;
            this.labelNumImagesTitle.Text = "Number of Images:";
            // 
            // labelFocalLengthTitle
            // 
            this.labelFocalLengthTitle.AutoSize = true;
            this.labelFocalLengthTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelFocalLengthTitle.Location = new System.Drawing.Point(15, 396);
            this.labelFocalLengthTitle.Name = "labelFocalLengthTitle";
            this.labelFocalLengthTitle.Size = new System.Drawing.Size(84, 17);
            this.labelFocalLengthTitle.TabIndex = 26;
            this.labelFocalLengthTitle.Text = "Focal Length:";
            // 
            // labelDistanceTitle
            // 
            this.labelDistanceTitle.AutoSize = true;
            this.labelDistanceTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelDistanceTitle.Location = new System.Drawing.Point(15, 421);
            this.labelDistanceTitle.Name = "labelDistanceTitle";
            this.labelDistanceTitle.Size = new System.Drawing.Size(60, 17);
            this.labelDistanceTitle.TabIndex = 28;
            this.labelDistanceTitle.Text = "Distance:";
            // 
            // labelImageSizeTitle
            // 
            this.labelImageSizeTitle.AutoSize = true;
            this.labelImageSizeTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelImageSizeTitle.Location = new System.Drawing.Point(15, 471);
            this.labelImageSizeTitle.Name = "labelImageSizeTitle";
            this.labelImageSizeTitle.Size = new System.Drawing.Size(74, 17);
            this.labelImageSizeTitle.TabIndex = 31;
            this.labelImageSizeTitle.Text = "Image Size:";
            // 
            // labelFramerateTitle
            // 
            this.labelFramerateTitle.AutoSize = true;
            this.labelFramerateTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelFramerateTitle.Location = new System.Drawing.Point(15, 496);
            this.labelFramerateTitle.Name = "labelFramerateTitle";
            this.labelFramerateTitle.Size = new System.Drawing.Size(100, 17);
            this.labelFramerateTitle.TabIndex = 32;
            this.labelFramerateTitle.Text = "Framerate (fps):";
            // 
            // labelGainTitle
            // 
            this.labelGainTitle.AutoSize = true;
            this.labelGainTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelGainTitle.Location = new System.Drawing.Point(15, 521);
            this.labelGainTitle.Name = "labelGainTitle";
            this.labelGainTitle.Size = new System.Drawing.Size(64, 17);
            this.labelGainTitle.TabIndex = 33;
            this.labelGainTitle.Text = "Gain (dB):";
            // 
            // labelBrightnessTitle
            // 
            this.labelBrightnessTitle.AutoSize = true;
            this.labelBrightnessTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelBrightnessTitle.Location = new System.Drawing.Point(15, 546);
            this.labelBrightnessTitle.Name = "labelBrightnessTitle";
            this.labelBrightnessTitle.Size = new System.Drawing.Size(94, 17);
            this.labelBrightnessTitle.TabIndex = 34;
            this.labelBrightnessTitle.Text = "Brightness (%):";
            // 
            // labelCameraModelTitle
            // 
            this.labelCameraModelTitle.AutoSize = true;
            this.labelCameraModelTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelCameraModelTitle.Location = new System.Drawing.Point(15, 621);
            this.labelCameraModelTitle.Name = "labelCameraModelTitle";
            this.labelCameraModelTitle.Size = new System.Drawing.Size(98, 17);
            this.labelCameraModelTitle.TabIndex = 35;
            this.labelCameraModelTitle.Text = "Camera Model:";
            // 
            // labelSerialNumTitle
            // 
            this.labelSerialNumTitle.AutoSize = true;
            this.labelSerialNumTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelSerialNumTitle.Location = new System.Drawing.Point(15, 646);
            this.labelSerialNumTitle.Name = "labelSerialNumTitle";
            this.labelSerialNumTitle.Size = new System.Drawing.Size(95, 17);
            this.labelSerialNumTitle.TabIndex = 36;
            this.labelSerialNumTitle.Text = "Serial Number:";
            // 
            // labelStabilizedTitle
            // 
            this.labelStabilizedTitle.AutoSize = true;
            this.labelStabilizedTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelStabilizedTitle.Location = new System.Drawing.Point(15, 696);
            this.labelStabilizedTitle.Name = "labelStabilizedTitle";
            this.labelStabilizedTitle.Size = new System.Drawing.Size(67, 17);
            this.labelStabilizedTitle.TabIndex = 37;
            this.labelStabilizedTitle.Text = "Stabilized:";
            // 
            // labelAppliedFiltersTitle
            // 
            this.labelAppliedFiltersTitle.AutoSize = true;
            this.labelAppliedFiltersTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelAppliedFiltersTitle.Location = new System.Drawing.Point(15, 721);
            this.labelAppliedFiltersTitle.Name = "labelAppliedFiltersTitle";
            this.labelAppliedFiltersTitle.Size = new System.Drawing.Size(94, 17);
            this.labelAppliedFiltersTitle.TabIndex = 38;
            this.labelAppliedFiltersTitle.Text = "Applied Filters:";
            // 
            // labelNotesTitle
            // 
            this.labelNotesTitle.AutoSize = true;
            this.labelNotesTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelNotesTitle.Location = new System.Drawing.Point(15, 819);
            this.labelNotesTitle.Name = "labelNotesTitle";
            this.labelNotesTitle.Size = new System.Drawing.Size(46, 17);
            this.labelNotesTitle.TabIndex = 39;
            this.labelNotesTitle.Text = "Notes:";
            // 
            // listViewFilters
            // 
            this.listViewFilters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listViewFilters.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewFilters.HideSelection = false;
            this.listViewFilters.Location = new System.Drawing.Point(176, 721);
            this.listViewFilters.MultiSelect = false;
            this.listViewFilters.Name = "listViewFilters";
            this.listViewFilters.Size = new System.Drawing.Size(231, 90);
            this.listViewFilters.TabIndex = 40;
            this.listViewFilters.UseCompatibleStateImageBehavior = false;
            this.listViewFilters.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Type";
            this.columnHeader1.Width = 70;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Low Cutoff";
            this.columnHeader2.Width = 75;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "High Cutoff";
            this.columnHeader3.Width = 82;
            // 
            // textDesc
            // 
            this.textDesc.Location = new System.Drawing.Point(176, 819);
            this.textDesc.Multiline = true;
            this.textDesc.Name = "textDesc";
            this.textDesc.Size = new System.Drawing.Size(231, 75);
            this.textDesc.TabIndex = 41;
            this.textDesc.Enter += new System.EventHandler(this.TextBox_Enter);
            // 
            // labelImageSize
            // 
            this.labelImageSize.AutoSize = true;
            this.labelImageSize.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelImageSize.Location = new System.Drawing.Point(176, 471);
            this.labelImageSize.Name = "labelImageSize";
            this.labelImageSize.Size = new System.Drawing.Size(14, 17);
            this.labelImageSize.TabIndex = 44;
            this.labelImageSize.Text = "?";
            // 
            // labelFramerate
            // 
            this.labelFramerate.AutoSize = true;
            this.labelFramerate.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelFramerate.Location = new System.Drawing.Point(176, 496);
            this.labelFramerate.Name = "labelFramerate";
            this.labelFramerate.Size = new System.Drawing.Size(14, 17);
            this.labelFramerate.TabIndex = 45;
            this.labelFramerate.Text = "?";
            // 
            // labelGain
            // 
            this.labelGain.AutoSize = true;
            this.labelGain.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelGain.Location = new System.Drawing.Point(176, 521);
            this.labelGain.Name = "labelGain";
            this.labelGain.Size = new System.Drawing.Size(14, 17);
            this.labelGain.TabIndex = 46;
            this.labelGain.Text = "?";
            // 
            // labelBrightness
            // 
            this.labelBrightness.AutoSize = true;
            this.labelBrightness.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelBrightness.Location = new System.Drawing.Point(176, 546);
            this.labelBrightness.Name = "labelBrightness";
            this.labelBrightness.Size = new System.Drawing.Size(14, 17);
            this.labelBrightness.TabIndex = 47;
            this.labelBrightness.Text = "?";
            // 
            // labelCameraModel
            // 
            this.labelCameraModel.AutoSize = true;
            this.labelCameraModel.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelCameraModel.Location = new System.Drawing.Point(176, 621);
            this.labelCameraModel.Name = "labelCameraModel";
            this.labelCameraModel.Size = new System.Drawing.Size(14, 17);
            this.labelCameraModel.TabIndex = 48;
            this.labelCameraModel.Text = "?";
            // 
            // labelSerialNumber
            // 
            this.labelSerialNumber.AutoSize = true;
            this.labelSerialNumber.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelSerialNumber.Location = new System.Drawing.Point(176, 646);
            this.labelSerialNumber.Name = "labelSerialNumber";
            this.labelSerialNumber.Size = new System.Drawing.Size(14, 17);
            this.labelSerialNumber.TabIndex = 49;
            this.labelSerialNumber.Text = "?";
            // 
            // labelStabilized
            // 
            this.labelStabilized.AutoSize = true;
            this.labelStabilized.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelStabilized.Location = new System.Drawing.Point(176, 696);
            this.labelStabilized.Name = "labelStabilized";
            this.labelStabilized.Size = new System.Drawing.Size(14, 17);
            this.labelStabilized.TabIndex = 50;
            this.labelStabilized.Text = "?";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(84, 900);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(62, 23);
            this.buttonCancel.TabIndex = 51;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(15, 900);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(62, 23);
            this.buttonSave.TabIndex = 52;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = false;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // labelBinning
            // 
            this.labelBinning.AutoSize = true;
            this.labelBinning.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelBinning.Location = new System.Drawing.Point(177, 596);
            this.labelBinning.Name = "labelBinning";
            this.labelBinning.Size = new System.Drawing.Size(14, 17);
            this.labelBinning.TabIndex = 56;
            this.labelBinning.Text = "?";
            // 
            // labelDynRange
            // 
            this.labelDynRange.AutoSize = true;
            this.labelDynRange.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelDynRange.Location = new System.Drawing.Point(177, 571);
            this.labelDynRange.Name = "labelDynRange";
            this.labelDynRange.Size = new System.Drawing.Size(14, 17);
            this.labelDynRange.TabIndex = 55;
            this.labelDynRange.Text = "?";
            // 
            // labelBinningTitle
            // 
            this.labelBinningTitle.AutoSize = true;
            this.labelBinningTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelBinningTitle.Location = new System.Drawing.Point(15, 596);
            this.labelBinningTitle.Name = "labelBinningTitle";
            this.labelBinningTitle.Size = new System.Drawing.Size(53, 17);
            this.labelBinningTitle.TabIndex = 54;
            this.labelBinningTitle.Text = "Binning:";
            // 
            // labelDynRangeTitle
            // 
            this.labelDynRangeTitle.AutoSize = true;
            this.labelDynRangeTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelDynRangeTitle.Location = new System.Drawing.Point(15, 571);
            this.labelDynRangeTitle.Name = "labelDynRangeTitle";
            this.labelDynRangeTitle.Size = new System.Drawing.Size(101, 17);
            this.labelDynRangeTitle.TabIndex = 53;
            this.labelDynRangeTitle.Text = "Dynamic Range:";
            // 
            // labelSpeedTitle
            // 
            this.labelSpeedTitle.AutoSize = true;
            this.labelSpeedTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelSpeedTitle.Location = new System.Drawing.Point(15, 446);
            this.labelSpeedTitle.Name = "labelSpeedTitle";
            this.labelSpeedTitle.Size = new System.Drawing.Size(122, 17);
            this.labelSpeedTitle.TabIndex = 57;
            this.labelSpeedTitle.Text = "Asset Speed (RPM):";
            // 
            // labelAmplified
            // 
            this.labelAmplified.AutoSize = true;
            this.labelAmplified.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelAmplified.Location = new System.Drawing.Point(177, 671);
            this.labelAmplified.Name = "labelAmplified";
            this.labelAmplified.Size = new System.Drawing.Size(14, 17);
            this.labelAmplified.TabIndex = 59;
            this.labelAmplified.Text = "?";
            // 
            // labelAmplifiedTitle
            // 
            this.labelAmplifiedTitle.AutoSize = true;
            this.labelAmplifiedTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.labelAmplifiedTitle.Location = new System.Drawing.Point(16, 671);
            this.labelAmplifiedTitle.Name = "labelAmplifiedTitle";
            this.labelAmplifiedTitle.Size = new System.Drawing.Size(66, 17);
            this.labelAmplifiedTitle.TabIndex = 58;
            this.labelAmplifiedTitle.Text = "Amplified:";
            // 
            // spellChecker
            // 
            this.spellChecker.CheckAsYouTypeOptions.CheckControlsInParentContainer = true;
            this.spellChecker.Culture = new System.Globalization.CultureInfo("en-US");
            this.spellChecker.ParentContainer = this;
            this.spellChecker.SpellCheckMode = DevExpress.XtraSpellChecker.SpellCheckMode.AsYouType;
            this.spellChecker.SpellingFormType = DevExpress.XtraSpellChecker.SpellingFormType.Word;
            // 
            // RecordingDisplayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMargin = new System.Drawing.Size(10, 10);
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.labelAmplified);
            this.Controls.Add(this.labelAmplifiedTitle);
            this.Controls.Add(this.labelSpeedTitle);
            this.Controls.Add(this.labelBinning);
            this.Controls.Add(this.labelDynRange);
            this.Controls.Add(this.labelBinningTitle);
            this.Controls.Add(this.labelDynRangeTitle);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelStabilized);
            this.Controls.Add(this.labelSerialNumber);
            this.Controls.Add(this.labelCameraModel);
            this.Controls.Add(this.labelBrightness);
            this.Controls.Add(this.labelGain);
            this.Controls.Add(this.labelFramerate);
            this.Controls.Add(this.labelImageSize);
            this.Controls.Add(this.textDesc);
            this.Controls.Add(this.listViewFilters);
            this.Controls.Add(this.labelNotesTitle);
            this.Controls.Add(this.labelAppliedFiltersTitle);
            this.Controls.Add(this.labelStabilizedTitle);
            this.Controls.Add(this.labelSerialNumTitle);
            this.Controls.Add(this.labelCameraModelTitle);
            this.Controls.Add(this.labelBrightnessTitle);
            this.Controls.Add(this.labelGainTitle);
            this.Controls.Add(this.labelFramerateTitle);
            this.Controls.Add(this.labelImageSizeTitle);
            this.Controls.Add(this.labelDistanceTitle);
            this.Controls.Add(this.labelFocalLengthTitle);
            this.Controls.Add(this.labelNumImages);
            this.Controls.Add(this.labelNumImagesTitle);
            this.Controls.Add(this.labelColDate);
            this.Controls.Add(this.labelColDateTitle);
            this.Controls.Add(this.labelLoc);
            this.Controls.Add(this.labelLocTitle);
            this.Controls.Add(this.pictureBoxRecording);
            this.Controls.Add(this.labelRecordingName);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.MinimumSize = new System.Drawing.Size(250, 300);
            this.Name = "RecordingDisplayControl";
            this.Size = new System.Drawing.Size(457, 1008);
            this.Resize += new System.EventHandler(this.ContentPane_Recording_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecording)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label labelRecordingName;
        private System.Windows.Forms.PictureBox pictureBoxRecording;
        private System.Windows.Forms.Label labelLoc;
        private System.Windows.Forms.Label labelLocTitle;
        private System.Windows.Forms.Label labelColDate;
        private System.Windows.Forms.Label labelColDateTitle;
        private System.Windows.Forms.Label labelNumImages;
        private System.Windows.Forms.Label labelNumImagesTitle;
        private System.Windows.Forms.Label labelFocalLengthTitle;
        private System.Windows.Forms.Label labelDistanceTitle;
        private System.Windows.Forms.Label labelImageSizeTitle;
        private System.Windows.Forms.Label labelFramerateTitle;
        private System.Windows.Forms.Label labelGainTitle;
        private System.Windows.Forms.Label labelBrightnessTitle;
        private System.Windows.Forms.Label labelCameraModelTitle;
        private System.Windows.Forms.Label labelSerialNumTitle;
        private System.Windows.Forms.Label labelStabilizedTitle;
        private System.Windows.Forms.Label labelAppliedFiltersTitle;
        private System.Windows.Forms.Label labelNotesTitle;
        private System.Windows.Forms.ListView listViewFilters;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.TextBox textDesc;
        private System.Windows.Forms.Label labelImageSize;
        private System.Windows.Forms.Label labelFramerate;
        private System.Windows.Forms.Label labelGain;
        private System.Windows.Forms.Label labelBrightness;
        private System.Windows.Forms.Label labelCameraModel;
        private System.Windows.Forms.Label labelSerialNumber;
        private System.Windows.Forms.Label labelStabilized;

        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Label labelBinning;
        private System.Windows.Forms.Label labelDynRange;
        private System.Windows.Forms.Label labelBinningTitle;
        private System.Windows.Forms.Label labelDynRangeTitle;
        private System.Windows.Forms.Label labelSpeedTitle;
        private System.Windows.Forms.Label labelAmplified;
        private System.Windows.Forms.Label labelAmplifiedTitle;
        private DevExpress.XtraSpellChecker.SpellChecker spellChecker;
    }
}
