namespace RecordingViewer
{
    partial class RecordingViewer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.textFilename = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.labelNumImages = new System.Windows.Forms.Label();
            this.pictureBoxImage = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labelTime = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.labelMicroseconds = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxImageToRead = new System.Windows.Forms.TextBox();
            this.buttonRead = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonPrev = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.labelUserDesc = new System.Windows.Forms.Label();
            this.labelFocalLength = new System.Windows.Forms.Label();
            this.labelDistance = new System.Windows.Forms.Label();
            this.labelDate = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.buttonPlay = new System.Windows.Forms.Button();
            this.buttonStop = new System.Windows.Forms.Button();
            this.buttonExportFrames = new System.Windows.Forms.Button();
            this.buttonExportTimes = new System.Windows.Forms.Button();
            this.buttonStabilize = new System.Windows.Forms.Button();
            this.buttonDisplacement = new System.Windows.Forms.Button();
            this.buttonFilter = new System.Windows.Forms.Button();
            this.buttonMotionMap = new System.Windows.Forms.Button();
            this.buttonConvert = new System.Windows.Forms.Button();
            this.buttonStitch = new System.Windows.Forms.Button();
            this.buttonFlicker = new System.Windows.Forms.Button();
            this.buttonLiveMA = new System.Windows.Forms.Button();
            this.buttonLightChange = new System.Windows.Forms.Button();
            this.buttonShaftCalcs = new System.Windows.Forms.Button();
            this.buttonAverageMA = new System.Windows.Forms.Button();
            this.buttonScanTimes = new System.Windows.Forms.Button();
            this.buttonTransientROI = new System.Windows.Forms.Button();
            this.buttonTopFreqs = new System.Windows.Forms.Button();
            this.buttonDisplayPixel = new System.Windows.Forms.Button();
            this.buttonFabricate = new System.Windows.Forms.Button();
            this.buttonPhaseMap = new System.Windows.Forms.Button();
            this.buttonStereo = new System.Windows.Forms.Button();
            this.buttonModal = new System.Windows.Forms.Button();
            this.buttonExportVideo = new System.Windows.Forms.Button();
            this.buttonExportFolder = new System.Windows.Forms.Button();
            this.buttonSpeedFind = new System.Windows.Forms.Button();
            this.buttonTestVideo = new System.Windows.Forms.Button();
            this.buttonDownload = new System.Windows.Forms.Button();
            this.buttonDynamicMotion = new System.Windows.Forms.Button();
            this.buttonTestIrisHS = new System.Windows.Forms.Button();
            this.checkDoPreload = new System.Windows.Forms.CheckBox();
            this.checkDoLocalCopy = new System.Windows.Forms.CheckBox();
            this.buttonAutoAlarms = new System.Windows.Forms.Button();
            this.buttonEmail = new System.Windows.Forms.Button();
            this.buttonAutoSpeed = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).BeginInit();
            this.SuspendLayout();
            // 
            // textFilename
            // 
            this.textFilename.Location = new System.Drawing.Point(95, 21);
            this.textFilename.Name = "textFilename";
            this.textFilename.Size = new System.Drawing.Size(118, 23);
            this.textFilename.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(45, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(28, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "File:";
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(219, 20);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Browse";
            this.buttonBrowse.UseVisualStyleBackColor = false;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(40, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(109, 15);
            this.label2.TabIndex = 4;
            this.label2.Text = "Number of Images:";
            // 
            // labelNumImages
            // 
            this.labelNumImages.AutoSize = true;
            this.labelNumImages.Location = new System.Drawing.Point(142, 72);
            this.labelNumImages.Name = "labelNumImages";
            this.labelNumImages.Size = new System.Drawing.Size(12, 15);
            this.labelNumImages.TabIndex = 5;
            this.labelNumImages.Text = "?";
            // 
            // pictureBoxImage
            // 
            this.pictureBoxImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxImage.Location = new System.Drawing.Point(45, 189);
            this.pictureBoxImage.Name = "pictureBoxImage";
            this.pictureBoxImage.Size = new System.Drawing.Size(1012, 400);
            this.pictureBoxImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxImage.TabIndex = 6;
            this.pictureBoxImage.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(374, 122);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(36, 15);
            this.label3.TabIndex = 7;
            this.label3.Text = "Time:";
            // 
            // labelTime
            // 
            this.labelTime.AutoSize = true;
            this.labelTime.Location = new System.Drawing.Point(475, 122);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(12, 15);
            this.labelTime.TabIndex = 8;
            this.labelTime.Text = "?";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(374, 145);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(84, 15);
            this.label5.TabIndex = 9;
            this.label5.Text = "Microseconds:";
            // 
            // labelMicroseconds
            // 
            this.labelMicroseconds.AutoSize = true;
            this.labelMicroseconds.Location = new System.Drawing.Point(475, 145);
            this.labelMicroseconds.Name = "labelMicroseconds";
            this.labelMicroseconds.Size = new System.Drawing.Size(12, 15);
            this.labelMicroseconds.TabIndex = 10;
            this.labelMicroseconds.Text = "?";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(374, 73);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(86, 15);
            this.label7.TabIndex = 11;
            this.label7.Text = "Image to Read:";
            // 
            // textBoxImageToRead
            // 
            this.textBoxImageToRead.Location = new System.Drawing.Point(474, 70);
            this.textBoxImageToRead.Name = "textBoxImageToRead";
            this.textBoxImageToRead.Size = new System.Drawing.Size(68, 23);
            this.textBoxImageToRead.TabIndex = 12;
            this.textBoxImageToRead.Text = "1";
            // 
            // buttonRead
            // 
            this.buttonRead.Location = new System.Drawing.Point(563, 68);
            this.buttonRead.Name = "buttonRead";
            this.buttonRead.Size = new System.Drawing.Size(95, 23);
            this.buttonRead.TabIndex = 13;
            this.buttonRead.Text = "Read Image";
            this.buttonRead.UseVisualStyleBackColor = false;
            this.buttonRead.Click += new System.EventHandler(this.buttonRead_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(1069, 368);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(25, 25);
            this.buttonNext.TabIndex = 14;
            this.buttonNext.Text = ">";
            this.buttonNext.UseVisualStyleBackColor = false;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPrev
            // 
            this.buttonPrev.Location = new System.Drawing.Point(9, 368);
            this.buttonPrev.Name = "buttonPrev";
            this.buttonPrev.Size = new System.Drawing.Size(25, 25);
            this.buttonPrev.TabIndex = 15;
            this.buttonPrev.Text = "<";
            this.buttonPrev.UseVisualStyleBackColor = false;
            this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(40, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(96, 15);
            this.label4.TabIndex = 16;
            this.label4.Text = "User Description:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(40, 120);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(78, 15);
            this.label6.TabIndex = 17;
            this.label6.Text = "Focal Length:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(40, 144);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(55, 15);
            this.label8.TabIndex = 18;
            this.label8.Text = "Distance:";
            // 
            // labelUserDesc
            // 
            this.labelUserDesc.AutoSize = true;
            this.labelUserDesc.Location = new System.Drawing.Point(142, 96);
            this.labelUserDesc.Name = "labelUserDesc";
            this.labelUserDesc.Size = new System.Drawing.Size(12, 15);
            this.labelUserDesc.TabIndex = 19;
            this.labelUserDesc.Text = "?";
            // 
            // labelFocalLength
            // 
            this.labelFocalLength.AutoSize = true;
            this.labelFocalLength.Location = new System.Drawing.Point(142, 120);
            this.labelFocalLength.Name = "labelFocalLength";
            this.labelFocalLength.Size = new System.Drawing.Size(12, 15);
            this.labelFocalLength.TabIndex = 20;
            this.labelFocalLength.Text = "?";
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Location = new System.Drawing.Point(142, 144);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(12, 15);
            this.labelDistance.TabIndex = 21;
            this.labelDistance.Text = "?";
            // 
            // labelDate
            // 
            this.labelDate.AutoSize = true;
            this.labelDate.Location = new System.Drawing.Point(475, 99);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(12, 15);
            this.labelDate.TabIndex = 23;
            this.labelDate.Text = "?";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(374, 99);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(34, 15);
            this.label10.TabIndex = 22;
            this.label10.Text = "Date:";
            // 
            // buttonPlay
            // 
            this.buttonPlay.Location = new System.Drawing.Point(563, 99);
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Size = new System.Drawing.Size(81, 23);
            this.buttonPlay.TabIndex = 24;
            this.buttonPlay.Text = "Play";
            this.buttonPlay.UseVisualStyleBackColor = false;
            this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.Location = new System.Drawing.Point(650, 99);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(81, 23);
            this.buttonStop.TabIndex = 25;
            this.buttonStop.Text = "Stop";
            this.buttonStop.UseVisualStyleBackColor = false;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // buttonExportFrames
            // 
            this.buttonExportFrames.Location = new System.Drawing.Point(817, 599);
            this.buttonExportFrames.Name = "buttonExportFrames";
            this.buttonExportFrames.Size = new System.Drawing.Size(87, 23);
            this.buttonExportFrames.TabIndex = 26;
            this.buttonExportFrames.Text = "Export Frames";
            this.buttonExportFrames.UseVisualStyleBackColor = false;
            this.buttonExportFrames.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonExportTimes
            // 
            this.buttonExportTimes.Location = new System.Drawing.Point(817, 629);
            this.buttonExportTimes.Name = "buttonExportTimes";
            this.buttonExportTimes.Size = new System.Drawing.Size(87, 23);
            this.buttonExportTimes.TabIndex = 27;
            this.buttonExportTimes.Text = "Export Times";
            this.buttonExportTimes.UseVisualStyleBackColor = false;
            this.buttonExportTimes.Click += new System.EventHandler(this.buttonExportTimes_Click);
            // 
            // buttonStabilize
            // 
            this.buttonStabilize.Location = new System.Drawing.Point(911, 599);
            this.buttonStabilize.Name = "buttonStabilize";
            this.buttonStabilize.Size = new System.Drawing.Size(87, 23);
            this.buttonStabilize.TabIndex = 28;
            this.buttonStabilize.Text = "Stabilize";
            this.buttonStabilize.UseVisualStyleBackColor = false;
            this.buttonStabilize.Click += new System.EventHandler(this.buttonStabilize_Click);
            // 
            // buttonDisplacement
            // 
            this.buttonDisplacement.Location = new System.Drawing.Point(911, 629);
            this.buttonDisplacement.Name = "buttonDisplacement";
            this.buttonDisplacement.Size = new System.Drawing.Size(87, 23);
            this.buttonDisplacement.TabIndex = 29;
            this.buttonDisplacement.Text = "Displacement";
            this.buttonDisplacement.UseVisualStyleBackColor = false;
            this.buttonDisplacement.Click += new System.EventHandler(this.buttonDisplacement_Click);
            // 
            // buttonFilter
            // 
            this.buttonFilter.Location = new System.Drawing.Point(1004, 599);
            this.buttonFilter.Name = "buttonFilter";
            this.buttonFilter.Size = new System.Drawing.Size(87, 23);
            this.buttonFilter.TabIndex = 31;
            this.buttonFilter.Text = "Filter";
            this.buttonFilter.UseVisualStyleBackColor = false;
            this.buttonFilter.Click += new System.EventHandler(this.buttonFilter_Click);
            // 
            // buttonMotionMap
            // 
            this.buttonMotionMap.Location = new System.Drawing.Point(1004, 629);
            this.buttonMotionMap.Name = "buttonMotionMap";
            this.buttonMotionMap.Size = new System.Drawing.Size(87, 23);
            this.buttonMotionMap.TabIndex = 32;
            this.buttonMotionMap.Text = "Motion Map";
            this.buttonMotionMap.UseVisualStyleBackColor = false;
            this.buttonMotionMap.Click += new System.EventHandler(this.buttonMotionMap_Click);
            // 
            // buttonConvert
            // 
            this.buttonConvert.Location = new System.Drawing.Point(725, 629);
            this.buttonConvert.Name = "buttonConvert";
            this.buttonConvert.Size = new System.Drawing.Size(87, 23);
            this.buttonConvert.TabIndex = 33;
            this.buttonConvert.Text = "Convert";
            this.buttonConvert.UseVisualStyleBackColor = false;
            this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
            // 
            // buttonStitch
            // 
            this.buttonStitch.Location = new System.Drawing.Point(725, 599);
            this.buttonStitch.Name = "buttonStitch";
            this.buttonStitch.Size = new System.Drawing.Size(87, 23);
            this.buttonStitch.TabIndex = 34;
            this.buttonStitch.Text = "Stitch";
            this.buttonStitch.UseVisualStyleBackColor = false;
            this.buttonStitch.Click += new System.EventHandler(this.buttonStitch_Click);
            // 
            // buttonFlicker
            // 
            this.buttonFlicker.Location = new System.Drawing.Point(634, 629);
            this.buttonFlicker.Name = "buttonFlicker";
            this.buttonFlicker.Size = new System.Drawing.Size(87, 23);
            this.buttonFlicker.TabIndex = 35;
            this.buttonFlicker.Text = "Flicker";
            this.buttonFlicker.UseVisualStyleBackColor = false;
            this.buttonFlicker.Click += new System.EventHandler(this.buttonFlicker_Click);
            // 
            // buttonLiveMA
            // 
            this.buttonLiveMA.Location = new System.Drawing.Point(634, 599);
            this.buttonLiveMA.Name = "buttonLiveMA";
            this.buttonLiveMA.Size = new System.Drawing.Size(87, 23);
            this.buttonLiveMA.TabIndex = 36;
            this.buttonLiveMA.Text = "Live MA";
            this.buttonLiveMA.UseVisualStyleBackColor = false;
            this.buttonLiveMA.Click += new System.EventHandler(this.buttonLiveMA_Click);
            // 
            // buttonLightChange
            // 
            this.buttonLightChange.Location = new System.Drawing.Point(542, 629);
            this.buttonLightChange.Name = "buttonLightChange";
            this.buttonLightChange.Size = new System.Drawing.Size(87, 23);
            this.buttonLightChange.TabIndex = 37;
            this.buttonLightChange.Text = "Light Change";
            this.buttonLightChange.UseVisualStyleBackColor = false;
            this.buttonLightChange.Click += new System.EventHandler(this.buttonLightChange_Click);
            // 
            // buttonShaftCalcs
            // 
            this.buttonShaftCalcs.Location = new System.Drawing.Point(542, 599);
            this.buttonShaftCalcs.Name = "buttonShaftCalcs";
            this.buttonShaftCalcs.Size = new System.Drawing.Size(87, 23);
            this.buttonShaftCalcs.TabIndex = 38;
            this.buttonShaftCalcs.Text = "Shaft Calcs";
            this.buttonShaftCalcs.UseVisualStyleBackColor = false;
            this.buttonShaftCalcs.Click += new System.EventHandler(this.buttonShaftCalcs_Click);
            // 
            // buttonAverageMA
            // 
            this.buttonAverageMA.Location = new System.Drawing.Point(911, 659);
            this.buttonAverageMA.Name = "buttonAverageMA";
            this.buttonAverageMA.Size = new System.Drawing.Size(87, 23);
            this.buttonAverageMA.TabIndex = 39;
            this.buttonAverageMA.Text = "Average MA";
            this.buttonAverageMA.UseVisualStyleBackColor = false;
            this.buttonAverageMA.Click += new System.EventHandler(this.buttonAverageMA_Click);
            // 
            // buttonScanTimes
            // 
            this.buttonScanTimes.Location = new System.Drawing.Point(634, 659);
            this.buttonScanTimes.Name = "buttonScanTimes";
            this.buttonScanTimes.Size = new System.Drawing.Size(87, 23);
            this.buttonScanTimes.TabIndex = 40;
            this.buttonScanTimes.Text = "Scan Times";
            this.buttonScanTimes.UseVisualStyleBackColor = false;
            this.buttonScanTimes.Click += new System.EventHandler(this.buttonScanTimes_Click);
            // 
            // buttonTransientROI
            // 
            this.buttonTransientROI.Location = new System.Drawing.Point(818, 659);
            this.buttonTransientROI.Name = "buttonTransientROI";
            this.buttonTransientROI.Size = new System.Drawing.Size(87, 23);
            this.buttonTransientROI.TabIndex = 41;
            this.buttonTransientROI.Text = "TransientROI";
            this.buttonTransientROI.UseVisualStyleBackColor = false;
            this.buttonTransientROI.Click += new System.EventHandler(this.buttonTransientROI_Click);
            // 
            // buttonTopFreqs
            // 
            this.buttonTopFreqs.Location = new System.Drawing.Point(542, 659);
            this.buttonTopFreqs.Name = "buttonTopFreqs";
            this.buttonTopFreqs.Size = new System.Drawing.Size(87, 23);
            this.buttonTopFreqs.TabIndex = 42;
            this.buttonTopFreqs.Text = "Top Freqs";
            this.buttonTopFreqs.UseVisualStyleBackColor = false;
            this.buttonTopFreqs.Click += new System.EventHandler(this.buttonTopFreqs_Click);
            // 
            // buttonDisplayPixel
            // 
            this.buttonDisplayPixel.Location = new System.Drawing.Point(725, 659);
            this.buttonDisplayPixel.Name = "buttonDisplayPixel";
            this.buttonDisplayPixel.Size = new System.Drawing.Size(87, 23);
            this.buttonDisplayPixel.TabIndex = 43;
            this.buttonDisplayPixel.Text = "Display Pixel";
            this.buttonDisplayPixel.UseVisualStyleBackColor = false;
            this.buttonDisplayPixel.Click += new System.EventHandler(this.buttonDisplayPixel_Click);
            // 
            // buttonFabricate
            // 
            this.buttonFabricate.Location = new System.Drawing.Point(1004, 659);
            this.buttonFabricate.Name = "buttonFabricate";
            this.buttonFabricate.Size = new System.Drawing.Size(87, 23);
            this.buttonFabricate.TabIndex = 44;
            this.buttonFabricate.Text = "HDR";
            this.buttonFabricate.UseVisualStyleBackColor = false;
            this.buttonFabricate.Click += new System.EventHandler(this.buttonFabricate_Click);
            // 
            // buttonPhaseMap
            // 
            this.buttonPhaseMap.Location = new System.Drawing.Point(450, 659);
            this.buttonPhaseMap.Name = "buttonPhaseMap";
            this.buttonPhaseMap.Size = new System.Drawing.Size(87, 23);
            this.buttonPhaseMap.TabIndex = 45;
            this.buttonPhaseMap.Text = "Phase Map";
            this.buttonPhaseMap.UseVisualStyleBackColor = false;
            this.buttonPhaseMap.Click += new System.EventHandler(this.buttonPhaseMap_Click);
            // 
            // buttonStereo
            // 
            this.buttonStereo.Location = new System.Drawing.Point(450, 629);
            this.buttonStereo.Name = "buttonStereo";
            this.buttonStereo.Size = new System.Drawing.Size(87, 23);
            this.buttonStereo.TabIndex = 46;
            this.buttonStereo.Text = "Stereo";
            this.buttonStereo.UseVisualStyleBackColor = false;
            this.buttonStereo.Click += new System.EventHandler(this.buttonStereo_Click);
            // 
            // buttonModal
            // 
            this.buttonModal.Location = new System.Drawing.Point(450, 599);
            this.buttonModal.Name = "buttonModal";
            this.buttonModal.Size = new System.Drawing.Size(87, 23);
            this.buttonModal.TabIndex = 47;
            this.buttonModal.Text = "Modal";
            this.buttonModal.UseVisualStyleBackColor = false;
            this.buttonModal.Click += new System.EventHandler(this.buttonModal_Click);
            // 
            // buttonExportVideo
            // 
            this.buttonExportVideo.Location = new System.Drawing.Point(358, 599);
            this.buttonExportVideo.Name = "buttonExportVideo";
            this.buttonExportVideo.Size = new System.Drawing.Size(87, 23);
            this.buttonExportVideo.TabIndex = 48;
            this.buttonExportVideo.Text = "Export Video";
            this.buttonExportVideo.UseVisualStyleBackColor = false;
            this.buttonExportVideo.Click += new System.EventHandler(this.buttonExportVid_Click);
            // 
            // buttonExportFolder
            // 
            this.buttonExportFolder.Location = new System.Drawing.Point(358, 629);
            this.buttonExportFolder.Name = "buttonExportFolder";
            this.buttonExportFolder.Size = new System.Drawing.Size(87, 23);
            this.buttonExportFolder.TabIndex = 49;
            this.buttonExportFolder.Text = "Export Folder";
            this.buttonExportFolder.UseVisualStyleBackColor = false;
            this.buttonExportFolder.Click += new System.EventHandler(this.buttonExportFolder_Click);
            // 
            // buttonSpeedFind
            // 
            this.buttonSpeedFind.Location = new System.Drawing.Point(267, 659);
            this.buttonSpeedFind.Name = "buttonSpeedFind";
            this.buttonSpeedFind.Size = new System.Drawing.Size(87, 23);
            this.buttonSpeedFind.TabIndex = 50;
            this.buttonSpeedFind.Text = "Speed Find";
            this.buttonSpeedFind.UseVisualStyleBackColor = false;
            this.buttonSpeedFind.Click += new System.EventHandler(this.buttonSpeedFind_Click);
            // 
            // buttonTestVideo
            // 
            this.buttonTestVideo.Location = new System.Drawing.Point(358, 659);
            this.buttonTestVideo.Name = "buttonTestVideo";
            this.buttonTestVideo.Size = new System.Drawing.Size(87, 23);
            this.buttonTestVideo.TabIndex = 50;
            this.buttonTestVideo.Text = "Test Video";
            this.buttonTestVideo.UseVisualStyleBackColor = false;
            this.buttonTestVideo.Click += new System.EventHandler(this.buttonTestVideo_Click);
            // 
            // buttonDownload
            // 
            this.buttonDownload.Location = new System.Drawing.Point(267, 629);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(87, 23);
            this.buttonDownload.TabIndex = 51;
            this.buttonDownload.Text = "Download";
            this.buttonDownload.UseVisualStyleBackColor = false;
            this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
            // 
            // buttonDynamicMotion
            // 
            this.buttonDynamicMotion.Location = new System.Drawing.Point(267, 599);
            this.buttonDynamicMotion.Name = "buttonDynamicMotion";
            this.buttonDynamicMotion.Size = new System.Drawing.Size(87, 23);
            this.buttonDynamicMotion.TabIndex = 50;
            this.buttonDynamicMotion.Text = "Target Finder";
            this.buttonDynamicMotion.UseVisualStyleBackColor = false;
            this.buttonDynamicMotion.Click += new System.EventHandler(this.buttonTargetFinder_Click);
            // 
            // buttonTestIrisHS
            // 
            this.buttonTestIrisHS.Location = new System.Drawing.Point(176, 599);
            this.buttonTestIrisHS.Name = "buttonTestIrisHS";
            this.buttonTestIrisHS.Size = new System.Drawing.Size(87, 23);
            this.buttonTestIrisHS.TabIndex = 50;
            this.buttonTestIrisHS.Text = "IrisHS";
            this.buttonTestIrisHS.UseVisualStyleBackColor = false;
            this.buttonTestIrisHS.Click += new System.EventHandler(this.buttonTestIrisHS_Click);
            // 
            // checkDoPreload
            // 
            this.checkDoPreload.AutoSize = true;
            this.checkDoPreload.Location = new System.Drawing.Point(319, 25);
            this.checkDoPreload.Name = "checkDoPreload";
            this.checkDoPreload.Size = new System.Drawing.Size(122, 19);
            this.checkDoPreload.TabIndex = 3;
            this.checkDoPreload.Text = "Do File Preloading";
            this.checkDoPreload.UseVisualStyleBackColor = false;
            // 
            // checkDoLocalCopy
            // 
            this.checkDoLocalCopy.AutoSize = true;
            this.checkDoLocalCopy.Location = new System.Drawing.Point(469, 25);
            this.checkDoLocalCopy.Name = "checkDoLocalCopy";
            this.checkDoLocalCopy.Size = new System.Drawing.Size(124, 19);
            this.checkDoLocalCopy.TabIndex = 4;
            this.checkDoLocalCopy.Text = "Do Local File Copy";
            this.checkDoLocalCopy.UseVisualStyleBackColor = false;
            // 
            // buttonAutoAlarms
            // 
            this.buttonAutoAlarms.Location = new System.Drawing.Point(176, 629);
            this.buttonAutoAlarms.Name = "buttonAutoAlarms";
            this.buttonAutoAlarms.Size = new System.Drawing.Size(87, 23);
            this.buttonAutoAlarms.TabIndex = 52;
            this.buttonAutoAlarms.Text = "Auto Alarms";
            this.buttonAutoAlarms.UseVisualStyleBackColor = false;
            this.buttonAutoAlarms.Click += new System.EventHandler(this.buttonAutoAlarms_Click);
            // 
            // buttonEmail
            // 
            this.buttonEmail.Location = new System.Drawing.Point(1069, 12);
            this.buttonEmail.Name = "buttonEmail";
            this.buttonEmail.Size = new System.Drawing.Size(27, 23);
            this.buttonEmail.TabIndex = 53;
            this.buttonEmail.Text = "?";
            this.buttonEmail.UseVisualStyleBackColor = false;
            this.buttonEmail.Click += new System.EventHandler(this.buttonEmail_Click);
            // 
            // buttonAutoSpeed
            // 
            this.buttonAutoSpeed.Location = new System.Drawing.Point(176, 659);
            this.buttonAutoSpeed.Name = "buttonAutoSpeed";
            this.buttonAutoSpeed.Size = new System.Drawing.Size(87, 23);
            this.buttonAutoSpeed.TabIndex = 54;
            this.buttonAutoSpeed.Text = "Auto Speed";
            this.buttonAutoSpeed.UseVisualStyleBackColor = false;
            this.buttonAutoSpeed.Click += new System.EventHandler(this.buttonAutoSpeed_Click);
            // 
            // RecordingViewer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(1108, 696);
            this.Controls.Add(this.buttonAutoSpeed);
            this.Controls.Add(this.buttonEmail);
            this.Controls.Add(this.buttonAutoAlarms);
            this.Controls.Add(this.buttonDownload);
            this.Controls.Add(this.buttonSpeedFind);
            this.Controls.Add(this.buttonTestVideo);
            this.Controls.Add(this.buttonDynamicMotion);
            this.Controls.Add(this.buttonTestIrisHS);
            this.Controls.Add(this.buttonExportFolder);
            this.Controls.Add(this.buttonExportVideo);
            this.Controls.Add(this.buttonModal);
            this.Controls.Add(this.buttonStereo);
            this.Controls.Add(this.buttonPhaseMap);
            this.Controls.Add(this.buttonFabricate);
            this.Controls.Add(this.buttonDisplayPixel);
            this.Controls.Add(this.buttonTopFreqs);
            this.Controls.Add(this.buttonTransientROI);
            this.Controls.Add(this.buttonScanTimes);
            this.Controls.Add(this.buttonAverageMA);
            this.Controls.Add(this.buttonShaftCalcs);
            this.Controls.Add(this.buttonLightChange);
            this.Controls.Add(this.buttonLiveMA);
            this.Controls.Add(this.buttonFlicker);
            this.Controls.Add(this.buttonStitch);
            this.Controls.Add(this.buttonConvert);
            this.Controls.Add(this.buttonMotionMap);
            this.Controls.Add(this.buttonFilter);
            this.Controls.Add(this.buttonDisplacement);
            this.Controls.Add(this.buttonStabilize);
            this.Controls.Add(this.buttonExportTimes);
            this.Controls.Add(this.buttonExportFrames);
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.buttonPlay);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.labelDistance);
            this.Controls.Add(this.labelFocalLength);
            this.Controls.Add(this.labelUserDesc);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.buttonPrev);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonRead);
            this.Controls.Add(this.textBoxImageToRead);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.labelMicroseconds);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pictureBoxImage);
            this.Controls.Add(this.labelNumImages);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textFilename);
            this.Controls.Add(this.checkDoPreload);
            this.Controls.Add(this.checkDoLocalCopy);
            this.MinimumSize = new System.Drawing.Size(1000, 600);
            this.Name = "RecordingViewer";
            this.Text = "QUAVIREX Viewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Resize += new System.EventHandler(this.RecordingViewer_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox textFilename;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelNumImages;
        private System.Windows.Forms.PictureBox pictureBoxImage;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelTime;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label labelMicroseconds;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxImageToRead;
        private System.Windows.Forms.Button buttonRead;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonPrev;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label labelUserDesc;
        private System.Windows.Forms.Label labelFocalLength;
        private System.Windows.Forms.Label labelDistance;
        private System.Windows.Forms.Label labelDate;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button buttonPlay;
        private System.Windows.Forms.Button buttonStop;
        private System.Windows.Forms.Button buttonExportFrames;
        private System.Windows.Forms.Button buttonExportTimes;
        private System.Windows.Forms.Button buttonStabilize;
        private System.Windows.Forms.Button buttonDisplacement;
        private System.Windows.Forms.Button buttonFilter;
        private System.Windows.Forms.Button buttonMotionMap;
        private System.Windows.Forms.Button buttonConvert;
        private System.Windows.Forms.Button buttonStitch;
        private System.Windows.Forms.Button buttonFlicker;
        private System.Windows.Forms.Button buttonLiveMA;
        private System.Windows.Forms.Button buttonLightChange;
        private System.Windows.Forms.Button buttonShaftCalcs;
        private System.Windows.Forms.Button buttonAverageMA;
        private System.Windows.Forms.Button buttonScanTimes;
        private System.Windows.Forms.Button buttonTransientROI;
        private System.Windows.Forms.Button buttonTopFreqs;
        private System.Windows.Forms.Button buttonDisplayPixel;
        private System.Windows.Forms.Button buttonFabricate;
        private System.Windows.Forms.Button buttonPhaseMap;
        private System.Windows.Forms.Button buttonStereo;
        private System.Windows.Forms.Button buttonModal;
        private System.Windows.Forms.Button buttonExportVideo;
        private System.Windows.Forms.Button buttonExportFolder;
        private System.Windows.Forms.Button buttonSpeedFind;
        private System.Windows.Forms.Button buttonDownload;
        private System.Windows.Forms.Button buttonTestIrisHS;
        private System.Windows.Forms.Button buttonDynamicMotion;
        private System.Windows.Forms.Button buttonTestVideo;
        private System.Windows.Forms.CheckBox checkDoPreload;
        private System.Windows.Forms.CheckBox checkDoLocalCopy;
        private System.Windows.Forms.Button buttonAutoAlarms;
        private System.Windows.Forms.Button buttonEmail;
        private System.Windows.Forms.Button buttonAutoSpeed;
    }
}
