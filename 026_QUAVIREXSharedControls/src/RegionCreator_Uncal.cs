/*
 * Runs a tool window for editing one region set held by an AnnotationContainer, while the shapes
 * themselves are drawn on an ImageControl. The constructor builds the standard or touch layout and
 * creates three shape buttons. Load places those buttons, subscribes to change events, loads the
 * set from the database and switches region editing on. Each of the three event handlers ends in
 * UpdateControls, which enables controls from the creation flag, segment presence and the active
 * segment. Closing is refused while a shape is still being drawn; otherwise the set is stored, or
 * reloaded if the user discards changes in a popup, and RegionWasChanged and RegionIsEmpty are
 * recorded for the caller.
 */
using System;
using System.Media;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;

using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace QUAVIREX.Shared.Controls {
   public class RegionCreator_Uncal : System.Windows.Forms.Form {
      /// <summary>
      /// Chooses the larger touch layout in the constructor and is passed on to the close popup so
      /// that it uses the matching layout.
      /// </summary>
      private bool _touchUIMode;

      private ImageProvider _imageProvider = null;
      private ImageControl _imageControl;
      private Button buttonCircle;
      private Button buttonSquare;
      private Button buttonPolygon;

      /// <summary>
      /// Owns the region segments, the default senses and the database load and store; this form
      /// only calls into it and listens to its events.
      /// </summary>
      private AnnotationContainer _annotationContainer = null;
      private Size _imageSize;

      /// <summary>
      /// Fixed at construction and passed to every container call, so one instance edits exactly
      /// one set type.
      /// </summary>
      private enRegionSetType _regSetType;
      /// <summary>
      /// Cached from CreateActiveChanged so that UpdateControls, which also runs on other events,
      /// can disable the editing controls and Finished while a shape is being created.
      /// </summary>
      private bool   _createActive;
      /// <summary>
      /// Both results are assigned only in FormClosing, so they read false until the form has
      /// started to close.
      /// </summary>
      private bool _regionWasChanged;
      private bool _regionIsEmpty;

      public RegionCreator_Uncal( ImageProvider imageProvider, AnnotationContainer aCont, ImageControl imageControl,
                                  enRegionSetType setType, bool touchUIMode = false) {
         _touchUIMode = touchUIMode;
         // Touch mode also switches DevExpress scrolling and touch mode through the static
         // WindowsFormsSettings, which apply to DevExpress editors across the application, not
         // only to this form.
         if (_touchUIMode) {
            InitializeComponentTouchUI();

            WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
            WindowsFormsSettings.TouchUIMode = TouchUIMode.True;
         } else {
            // Required designer support
            InitializeComponent();
         }
         // Removes the title-bar buttons, including close, so the user normally leaves through
         // Finished.
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.ControlBox = false;

         _imageProvider = imageProvider;

         _imageControl = imageControl;
         _annotationContainer = aCont;
         _imageSize = _imageControl.GetRawImageSize();
         _regSetType = setType;

         ImageList imgList = _imageProvider.GetImageList( enButtonSize.Medium, false);
         Size buttonSize = PictureButton.GetImageSize( enButtonSize.Medium, false);
         // Buttons are 8 pixels wider and taller than the medium image so the image sits inside a
         // border; for example, a 32x32 image gives 40x40 buttons.
         Size buttonProperSize = new Size( buttonSize.Width + 8, buttonSize.Height + 8);

         // Setup buttons for region shape creation.
         Image img = imgList.Images[13];
         // The shape buttons are built here rather than in either designer method so both layouts
         // share them; they are positioned and added to Controls only in the Load handler.
         buttonCircle = new Button();
         buttonCircle.Size = buttonProperSize;
         buttonCircle.Image = img;
         buttonCircle.ImageAlign = ContentAlignment.TopLeft;
         buttonCircle.Click += new EventHandler( buttonCircle_Click);

         img = imgList.Images[15];
         buttonSquare = new Button();
         buttonSquare.Size = buttonProperSize;
         buttonSquare.Image = img;
         buttonSquare.ImageAlign = ContentAlignment.TopLeft;
         buttonSquare.Click += new EventHandler( buttonSquare_Click);

         img = imgList.Images[39];
         buttonPolygon = new Button();
         buttonPolygon.Size = buttonProperSize;
         buttonPolygon.Image = img;
         buttonPolygon.ImageAlign = ContentAlignment.TopLeft;
         buttonPolygon.Click += new EventHandler( buttonPolygon_Click);

         // Item order matters: index 0 is the inclusive entry and index 1 the exclusive one, which
         // the SelectedIndex mapping here and in UpdateControls relies on. Any set type other than
         // Amplification gets the mapping texts.
         comboBoxDefaultSense.Items.Clear();
         if (_regSetType == enRegionSetType.Amplification) {
            this.comboBoxDefaultSense.Items.Add(QUAVIREX.Shared.Controls.Properties.Resources.RegionDefault_IncludeAmpl);
            this.comboBoxDefaultSense.Items.Add(QUAVIREX.Shared.Controls.Properties.Resources.RegionDefault_ExcludeAmpl);
         } else {
            this.comboBoxDefaultSense.Items.Add(QUAVIREX.Shared.Controls.Properties.Resources.RegionDefault_IncludeMap);
            this.comboBoxDefaultSense.Items.Add(QUAVIREX.Shared.Controls.Properties.Resources.RegionDefault_ExcludeMap);
         }
         // After Clear the index is -1, so this assignment always changes it and raises
         // comboBoxDefaultSense_SelectedIndexChanged, which writes the same sense back and sets
         // the shape label text.
         comboBoxDefaultSense.SelectedIndex = (_annotationContainer.GetDefaultRegionSense( setType) == enRegionSegmentSense.Inclusive) ? 0 : 1;

         // Overrides the designer title and label; a set type other than these three keeps the
         // designer text.
         if (_regSetType == enRegionSetType.Amplification) {
            this.Text = "Amplification Region Editor";
            this.labelDefaultSense.Text = "Default Amplification Behavior";
         } else if (_regSetType == enRegionSetType.Mapping) {
            this.Text = "Calibrated Motion Map Region Editor";
            this.labelDefaultSense.Text = "Default Mapping Behavior";
         } else if (_regSetType == enRegionSetType.Mapping_Uncal) {
            this.Text = "Motion/Phase Map Region Editor";
            this.labelDefaultSense.Text = "Default Mapping Behavior";
         }
      }

      /// <summary>
      /// Invoked by ImageControl.CreateActiveChanged (subscribed in Load) when shape creation
      /// starts or ends.
      /// </summary>
      private void _imageControl_CreateActiveChanged( object sender, bool createActive) {
         _createActive = createActive;
         UpdateControls();
      }

      /// <summary>
      /// Only Delete Selected depends on the active segment, but the whole control state is
      /// refreshed.
      /// </summary>
      private void _annotationContainer_RegionActiveSegmentChanged( object sender, enRegionSetType rsType, 
                                                                    Annotation rs) {
         UpdateControls();
      }

      private void _annotationContainer_RegionChanged( object sender, enRegionSetType rsType) {
         UpdateControls();
      }

      /// <summary>
      /// The subscriptions are made here and removed in FormClosing, so the two must stay paired.
      /// </summary>
      private void RegionCreator_Load( object sender, System.EventArgs e) {
         _imageControl.CreateActiveChanged += new ImageControl.CreateActiveChangedHandler( _imageControl_CreateActiveChanged);
         _annotationContainer.RegionChanged += new AnnotationContainer.RegionChangedHandler( _annotationContainer_RegionChanged);
         _annotationContainer.RegionActiveSegmentChanged += new AnnotationContainer.RegionActiveSegmentChangedHandler( _annotationContainer_RegionActiveSegmentChanged);

         // Set the location of the buttons we added in constructor.  We put them on the same
         // line as the label that is on this form and positioned after label.
         int verticalButtonPos = (labelShape.Bottom + labelShape.Top)/2 - buttonCircle.Height/2;
         int horSpaceBetween = ClientRectangle.Right - comboBoxDefaultSense.Right;
         int horButtonPos =  labelShape.Right + horSpaceBetween;
         
         // First button.
         int buttonWidth = buttonCircle.Width;
         buttonCircle.Location = new Point (horButtonPos, verticalButtonPos);

         // Second button.
         horButtonPos += (horSpaceBetween + buttonCircle.Width);
         buttonSquare.Location = new Point (horButtonPos, verticalButtonPos);

         // Third button
         horButtonPos += (horSpaceBetween + buttonCircle.Width);
         buttonPolygon.Location = new Point (horButtonPos, verticalButtonPos);

         // Add the buttons to the controls collection.
         this.Controls.Add( buttonCircle);
         this.Controls.Add( buttonSquare);
         this.Controls.Add( buttonPolygon);

         // The set is loaded before the first refresh and before editing is switched on, so both
         // see the stored segments.
         _annotationContainer.LoadRegionSetFromDb( _regSetType);
         UpdateControls();

         // FormClosed switches editing off again with the same set type.
         _annotationContainer.SetRegionEditActive( true, _regSetType, true);
      }

      /// <summary>
      /// Re-reading the default sense keeps the combo box in step with the container; if the index
      /// actually changes, the combo box handler runs again and writes the same sense back.
      /// </summary>
      private void UpdateControls() {
         comboBoxDefaultSense.SelectedIndex = (_annotationContainer.GetDefaultRegionSense( _regSetType) == enRegionSegmentSense.Inclusive) ? 0 : 1;

         bool regionSegmentsPresent = _annotationContainer.RegionSegmentsPresent( _regSetType);
         Annotation activeSeg = _annotationContainer.GetActiveRegionSegment( _regSetType);

         // The default sense can be changed only while the set has no segments, and nothing but
         // the shape label stays usable while a shape is being created, Finished included.
         comboBoxDefaultSense.Enabled = !_createActive && !regionSegmentsPresent;
         labelDefaultSense.Enabled = !_createActive && comboBoxDefaultSense.Enabled;
         buttonCircle.Enabled = !_createActive;
         buttonSquare.Enabled = !_createActive;
         buttonPolygon.Enabled = !_createActive;
         buttonDeleteAll.Enabled = !_createActive && regionSegmentsPresent;
         // Delete Selected needs an active segment.
         buttonDelete.Enabled = !_createActive && (activeSeg != null);
         buttonOK.Enabled = !_createActive;
      }

      private void buttonCircle_Click( object sender, EventArgs e) {
         // Starts an ellipse segment; the drawing itself happens on the image control, not in this
         // form.
         _imageControl.CreateRegionSegment( RegionSegmentCreateType.Ellipse);
      }

      private void buttonSquare_Click( object sender, EventArgs e) {
         _imageControl.CreateRegionSegment( RegionSegmentCreateType.Rectangle);
      }

      /// <summary>
      /// Shows AnnotationInfoDlg before polygon creation unless the shared settings suppress it or
      /// are null. The "don't show" choice is saved only when the user presses OK and the choice
      /// differs from the stored value; polygon creation starts whatever the dialog returns.
      /// </summary>
      private void buttonPolygon_Click( object sender, EventArgs e) {
         if (_imageControl.SharedSettings != null) {
            if (!_imageControl.SharedSettings.DontShowAnnotationInfoDlg) {
               AnnotationInfoDlg dlg = new AnnotationInfoDlg();
               if (dlg.ShowDialog( this)  == DialogResult.OK) {
                  bool dontShow = dlg.GetDontShow();
                  if (dontShow != _imageControl.SharedSettings.DontShowAnnotationInfoDlg)
                     _imageControl.SharedSettings.DontShowAnnotationInfoDlg = dontShow;
               }
            }
         }

         _imageControl.CreateRegionSegment( RegionSegmentCreateType.Polygon);
      }

      /// <summary>
      /// The sense is chosen by comparing the selected text with the two inclusive resource
      /// strings; anything else, including no selection (a null cast), counts as exclusive. The
      /// shape label gets the opposite action: an inclusive default shows the Exclude text, and an
      /// exclusive default shows the Include text.
      /// </summary>
      private void comboBoxDefaultSense_SelectedIndexChanged(object sender, System.EventArgs e) {
         if ((string)comboBoxDefaultSense.SelectedItem == QUAVIREX.Shared.Controls.Properties.Resources.RegionDefault_IncludeAmpl ||
             (string)comboBoxDefaultSense.SelectedItem == QUAVIREX.Shared.Controls.Properties.Resources.RegionDefault_IncludeMap) {
            _annotationContainer.SetDefaultRegionSense(_regSetType, enRegionSegmentSense.Inclusive);
            
            if (_regSetType == enRegionSetType.Amplification) {
               this.labelShape.Text = QUAVIREX.Shared.Controls.Properties.Resources.RegionShape_AmplExclude;
            } else {
               this.labelShape.Text = QUAVIREX.Shared.Controls.Properties.Resources.RegionShape_MapExclude;
            }

            return;
         }

         _annotationContainer.SetDefaultRegionSense( _regSetType, enRegionSegmentSense.Exclusive);

         if (_regSetType == enRegionSetType.Amplification) {
            this.labelShape.Text = QUAVIREX.Shared.Controls.Properties.Resources.RegionShape_AmplInclude;
         } else {
            this.labelShape.Text = QUAVIREX.Shared.Controls.Properties.Resources.RegionShape_MapInclude;
         }
      }

      /// <summary>
      /// Does nothing when no segment is active.
      /// </summary>
      private void buttonDelete_Click(object sender, System.EventArgs e) {
         // Get the shape that is currently selected in active edit region, if any.
         Annotation selShape = _annotationContainer.GetActiveRegionSegment( _regSetType);

         // If there is a shape currently selected, delete the selected shape.
         if (selShape != null)
            _annotationContainer.RemoveRegionSegment( selShape, _regSetType, true);
      }

      /// <summary>
      /// Delete All is enabled only while segments exist and no shape is being created, as set in
      /// UpdateControls.
      /// </summary>
      private void buttonDeleteAll_Click(object sender, System.EventArgs e) {
         _annotationContainer.ClearRegion( _regSetType);
      }

      /// <summary>
      /// The button's DialogResult of OK is given to the form before this handler runs; FormClosing
      /// reads it to tell Finished apart from other ways of closing and so skips the discard popup.
      /// </summary>
      private void buttonOK_Click(object sender, System.EventArgs e) {
         // Close the window.
         this.Close();
      }

      /// <summary>
      /// Runs only once FormClosing has let the close go ahead.
      /// </summary>
      private void RegionCreator_FormClosed(object sender, FormClosedEventArgs e) {
         _annotationContainer.SetRegionEditActive( false, _regSetType, true);
      }

      /// <summary>
      /// Meaningful once the form has closed: true when the set at close differed from the database
      /// copy and the edits were kept, false if the user discarded them.
      /// </summary>
      public bool RegionWasChanged {
         get { return _regionWasChanged; }
      }

      /// <summary>
      /// Measured after any reload from the database, so it describes the set that remains.
      /// </summary>
      public bool RegionIsEmpty {
         get { return _regionIsEmpty; }
      }

      private void RegionCreator_FormClosing( object sender, FormClosingEventArgs e) {
         // Skip all of the close handling below when the application itself is exiting.
         if (e.CloseReason == CloseReason.ApplicationExitCall)
            return;

         // A segment still being drawn blocks closing with a beep; otherwise the active segment is
         // deactivated so that no selection is left behind.
         Annotation activeSeg = _annotationContainer.GetActiveRegionSegment(_regSetType);

         if (activeSeg != null) {
            if (activeSeg.Creating) {
               SystemSounds.Beep.Play();
               e.Cancel = true;
               return;
            }

            // Deactivate the current region segment prior to closing.
            _annotationContainer.ActivateRegionSegment((Annotation)null);
         }

         // Measured before the popup: the set counts as changed whenever it no longer matches the
         // stored copy.
         _regionWasChanged = !_annotationContainer.RegionSetMatchesDb( _regSetType);
         _regionIsEmpty = !_annotationContainer.RegionSegmentsPresent( _regSetType);

         bool restoreFromDb = false;

         // Answering No reloads the stored set and resets both results. Any other answer keeps the
         // edits, which are then stored below.
         if (DialogResult != DialogResult.OK && _regionWasChanged) { // Form was closed other than by the 'Finished' button.
            RegionEditClosePopup regionEditClosePopup = new RegionEditClosePopup( _regSetType, _touchUIMode);
            DialogResult regionEditCloseResult = regionEditClosePopup.ShowDialog( this);
            if (regionEditCloseResult == DialogResult.No) {
               _annotationContainer.LoadRegionSetFromDb( _regSetType);
               restoreFromDb = true;
               _regionWasChanged = false;
               _regionIsEmpty = !_annotationContainer.RegionSegmentsPresent( _regSetType);
            }
         }

         // Store the changes to the database unless the user has chosen to discard them
         // in the popup above.
         if (!restoreFromDb) {
            _annotationContainer.StoreRegionSetToDb( _regSetType);
         }

         // Removing new delegate instances works because delegate removal matches on target and
         // method, not on the instance.
         if (!e.Cancel) {
            _imageControl.CreateActiveChanged -= new ImageControl.CreateActiveChangedHandler( _imageControl_CreateActiveChanged);
            _annotationContainer.RegionChanged -= new AnnotationContainer.RegionChangedHandler( _annotationContainer_RegionChanged);
            _annotationContainer.RegionActiveSegmentChanged -= new AnnotationContainer.RegionActiveSegmentChangedHandler( _annotationContainer_RegionActiveSegmentChanged);
         }

         // Finally - The Update() method has to be used, or the form will artifact until all
         // events are done on surface.
         this.Visible = false;
         this.Update();
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing ) {
         if(disposing && components != null) {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private System.Windows.Forms.Button buttonOK;
      private System.Windows.Forms.Label labelDefaultSense;
      private System.Windows.Forms.ComboBox comboBoxDefaultSense;
      private System.Windows.Forms.Button buttonDelete;
      private System.Windows.Forms.Button buttonDeleteAll;
      private System.Windows.Forms.Label labelShape;
      private System.ComponentModel.IContainer components;

      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegionCreator_Uncal));
         this.buttonOK = new System.Windows.Forms.Button();
         this.labelDefaultSense = new System.Windows.Forms.Label();
         this.comboBoxDefaultSense = new System.Windows.Forms.ComboBox();
         this.buttonDelete = new System.Windows.Forms.Button();
         this.buttonDeleteAll = new System.Windows.Forms.Button();
         this.labelShape = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // buttonOK
         // 
         this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.buttonOK.Location = new System.Drawing.Point(288, 126);
         this.buttonOK.Name = "buttonOK";
         this.buttonOK.Size = new System.Drawing.Size(91, 23);
         this.buttonOK.TabIndex = 0;
         this.buttonOK.Text = "Finished";
         this.buttonOK.UseVisualStyleBackColor = false;
         this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
         // 
         // labelDefaultSense
         // 
         this.labelDefaultSense.AutoSize = true;
         this.labelDefaultSense.Location = new System.Drawing.Point(15, 19);
         this.labelDefaultSense.Name = "labelDefaultSense";
         this.labelDefaultSense.Size = new System.Drawing.Size(151, 13);
         this.labelDefaultSense.TabIndex = 9;
         this.labelDefaultSense.Text = "Default Amplification Behavior:";
         this.labelDefaultSense.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         // 
         // comboBoxDefaultSense
         // 
         this.comboBoxDefaultSense.FormattingEnabled = true;
         this.comboBoxDefaultSense.Location = new System.Drawing.Point(289, 17);
         this.comboBoxDefaultSense.Margin = new System.Windows.Forms.Padding(2);
         this.comboBoxDefaultSense.Name = "comboBoxDefaultSense";
         this.comboBoxDefaultSense.Size = new System.Drawing.Size(92, 21);
         this.comboBoxDefaultSense.TabIndex = 10;
         this.comboBoxDefaultSense.SelectedIndexChanged += new System.EventHandler(this.comboBoxDefaultSense_SelectedIndexChanged);
         // 
         // buttonDelete
         // 
         this.buttonDelete.Location = new System.Drawing.Point(15, 126);
         this.buttonDelete.Name = "buttonDelete";
         this.buttonDelete.Size = new System.Drawing.Size(91, 23);
         this.buttonDelete.TabIndex = 11;
         this.buttonDelete.Text = "Delete Selected";
         this.buttonDelete.UseVisualStyleBackColor = false;
         this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
         // 
         // buttonDeleteAll
         // 
         this.buttonDeleteAll.Location = new System.Drawing.Point(150, 126);
         this.buttonDeleteAll.Name = "buttonDeleteAll";
         this.buttonDeleteAll.Size = new System.Drawing.Size(91, 23);
         this.buttonDeleteAll.TabIndex = 12;
         this.buttonDeleteAll.Text = "Delete All";
         this.buttonDeleteAll.UseVisualStyleBackColor = false;
         this.buttonDeleteAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
         // 
         // labelShape
         // 
         this.labelShape.Location = new System.Drawing.Point(15, 76);
         this.labelShape.Name = "labelShape";
         this.labelShape.Size = new System.Drawing.Size(151, 13);
         this.labelShape.TabIndex = 13;
         this.labelShape.Text = "Select Shape to ??? Amplify:";
         this.labelShape.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
         // 
         // RegionCreator
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.BackColor = System.Drawing.SystemColors.ControlLightLight;
         this.ClientSize = new System.Drawing.Size(393, 162);
         this.Controls.Add(this.labelShape);
         this.Controls.Add(this.buttonDeleteAll);
         this.Controls.Add(this.buttonDelete);
         this.Controls.Add(this.comboBoxDefaultSense);
         this.Controls.Add(this.labelDefaultSense);
         this.Controls.Add(this.buttonOK);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.KeyPreview = true;
         this.Name = "RegionCreator";
         this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
         this.Text = "Amplification Region Editor";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RegionCreator_FormClosing);
         this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RegionCreator_FormClosed);
         this.Load += new System.EventHandler(this.RegionCreator_Load);
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      /// <summary>
      /// Creates the same controls, handlers and form events as InitializeComponent, but with 14.25
      /// pt Segoe UI and larger sizes. The constructor calls exactly one of the two; calling both
      /// would register the Load, FormClosing and FormClosed handlers twice.
      /// </summary>
      private void InitializeComponentTouchUI()
      {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegionCreator_Uncal));
          this.buttonOK = new System.Windows.Forms.Button();
          this.labelDefaultSense = new System.Windows.Forms.Label();
          this.comboBoxDefaultSense = new System.Windows.Forms.ComboBox();
          this.buttonDelete = new System.Windows.Forms.Button();
          this.buttonDeleteAll = new System.Windows.Forms.Button();
          this.labelShape = new System.Windows.Forms.Label();
          this.SuspendLayout();
          // 
          // buttonOK
          // 
          this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
          this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 14.25F);
          this.buttonOK.Location = new System.Drawing.Point(371, 126);
          this.buttonOK.Name = "buttonOK";
          this.buttonOK.Size = new System.Drawing.Size(150, 50);
          this.buttonOK.TabIndex = 0;
          this.buttonOK.Text = "Finished";
          this.buttonOK.UseVisualStyleBackColor = false;
          this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
          // 
          // labelDefaultSense
          // 
          this.labelDefaultSense.AutoSize = true;
          this.labelDefaultSense.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.labelDefaultSense.Location = new System.Drawing.Point(10, 19);
          this.labelDefaultSense.Name = "labelDefaultSense";
          this.labelDefaultSense.Size = new System.Drawing.Size(273, 25);
          this.labelDefaultSense.TabIndex = 9;
          this.labelDefaultSense.Text = "Default Amplification Behavior:";
          this.labelDefaultSense.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
          // 
          // comboBoxDefaultSense
          // 
          this.comboBoxDefaultSense.Font = new System.Drawing.Font("Segoe UI", 14.25F);
          this.comboBoxDefaultSense.FormattingEnabled = true;
          this.comboBoxDefaultSense.Location = new System.Drawing.Point(293, 16);
          this.comboBoxDefaultSense.Margin = new System.Windows.Forms.Padding(2);
          this.comboBoxDefaultSense.Name = "comboBoxDefaultSense";
          this.comboBoxDefaultSense.Size = new System.Drawing.Size(230, 33);
          this.comboBoxDefaultSense.TabIndex = 10;
          this.comboBoxDefaultSense.SelectedIndexChanged += new System.EventHandler(this.comboBoxDefaultSense_SelectedIndexChanged);
          // 
          // buttonDelete
          // 
          this.buttonDelete.Font = new System.Drawing.Font("Segoe UI", 14.25F);
          this.buttonDelete.Location = new System.Drawing.Point(15, 126);
          this.buttonDelete.Name = "buttonDelete";
          this.buttonDelete.Size = new System.Drawing.Size(150, 50);
          this.buttonDelete.TabIndex = 11;
          this.buttonDelete.Text = "Delete Selected";
          this.buttonDelete.UseVisualStyleBackColor = false;
          this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
          // 
          // buttonDeleteAll
          // 
          this.buttonDeleteAll.Font = new System.Drawing.Font("Segoe UI", 14.25F);
          this.buttonDeleteAll.Location = new System.Drawing.Point(193, 126);
          this.buttonDeleteAll.Name = "buttonDeleteAll";
          this.buttonDeleteAll.Size = new System.Drawing.Size(150, 50);
          this.buttonDeleteAll.TabIndex = 12;
          this.buttonDeleteAll.Text = "Delete All";
          this.buttonDeleteAll.UseVisualStyleBackColor = false;
          this.buttonDeleteAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
          // 
          // labelShape
          // 
          this.labelShape.Font = new System.Drawing.Font("Segoe UI", 14.25F);
          this.labelShape.Location = new System.Drawing.Point(12, 76);
          this.labelShape.Name = "labelShape";
          this.labelShape.Size = new System.Drawing.Size(250, 29);
          this.labelShape.TabIndex = 13;
          this.labelShape.Text = "Select Shape to ??? Amplify:";
          this.labelShape.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
          // 
          // RegionCreator
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.BackColor = System.Drawing.SystemColors.ControlLightLight;
          // The larger client area fits the 150x50 buttons; the shape buttons are placed at Load
          // from labelShape and the combo box, so moving either of those moves them too.
          this.ClientSize = new System.Drawing.Size(534, 186);
          this.Controls.Add(this.labelShape);
          this.Controls.Add(this.buttonDeleteAll);
          this.Controls.Add(this.buttonDelete);
          this.Controls.Add(this.comboBoxDefaultSense);
          this.Controls.Add(this.labelDefaultSense);
          this.Controls.Add(this.buttonOK);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
          this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
          this.KeyPreview = true;
          this.Name = "RegionCreator";
          this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
          this.Text = "Amplification Region Editor";
          this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RegionCreator_FormClosing);
          this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RegionCreator_FormClosed);
          this.Load += new System.EventHandler(this.RegionCreator_Load);
          this.ResumeLayout(false);
          this.PerformLayout();

      }
      #endregion
   }
}
