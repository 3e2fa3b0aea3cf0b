/*
 * Edits one region set (amplification, calibrated mapping or uncalibrated mapping) either as
 * shapes drawn on an image control or as segmented objects chosen from a list. The constructor
 * picks the standard or touch layout, builds three shape buttons from the image provider's list
 * and fills the default-sense combo for the set type. Load subscribes to the image control and
 * annotation container events, places the shape buttons, loads the region set from the database
 * and snapshots the segmented objects. After that, every event ends in UpdateControls, which
 * derives all enabled states from the container, the object manager and _createActive. FormClosing
 * either keeps the edits or restores that starting state, and records RegionWasChanged and
 * RegionIsEmpty for the caller to read after the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
	public partial class RegionCreator : System.Windows.Forms.Form
	{
		private ImageProvider _imageProvider;
		/// <summary>
		/// The control the shapes are drawn on; its CreateActiveChanged event drives _createActive,
		/// and FormClosed resets its AllowSegmentedObjectRegion.
		/// </summary>
		private ImageControl _imageControl;

		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// The three shape buttons are not made by either layout method; the constructor creates
		/// them and Load positions them and adds them to Controls.
		/// </summary>
		private Button buttonCircle;
		private Button buttonSquare;
		private Button buttonPolygon;

		private AnnotationContainer _annotationContainer;
		private Label labelDefaultSense;
		private Size _imageSize;
		private ComboBox comboBoxDefaultSense;
		private Button buttonDelete;
		private Button buttonDeleteAll;
		/// <summary>
		/// Fixed at construction; selects the combo strings, the window title, which
		/// SegmentedObject flag IsObjectSelected reads and which image control property
		/// UpdateControls sets.
		/// </summary>
		private enRegionSetType _regSetType;
		/// <summary>
		/// True while the image control is creating a segment; it disables the shape, delete and
		/// Finished buttons and the combo.
		/// </summary>
		private bool _createActive;
		private bool _touchUIMode;
        /// <summary>
        /// Copy of radioButtonObjects.Checked from the last UpdateControls; Delete All uses it to
        /// choose which store to clear.
        /// </summary>
        private bool _segObjMode;

        /// <summary>
        /// Both flags are only written in FormClosing, so the public properties below are
        /// meaningful once the form has closed.
        /// </summary>
        private bool _regionWasChanged;
        private bool _regionIsEmpty;
        private RadioButton radioButtonShape;
        private RadioButton radioButtonObjects;
        private bool autoCheck;
        private Button buttonChooseObjects;
        private SegmentedObjectSelectionControl _sosc;
        private List<SegmentedObject> _selectedObjects;

		public RegionCreator(ImageProvider imageProvider, AnnotationContainer aCont, ImageControl imageControl, enRegionSetType setType, bool touchUIMode = false)
		{
			// The touch choice must come before any control exists, because the two layout methods
			// create the same fields with different fonts, sizes and positions.
			_touchUIMode = touchUIMode;
			if (_touchUIMode)
			{
				InitializeComponentTouchUI();
				DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
				DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
			}
			else 
			{
			InitializeComponent();
			}
			
			// Without a control box the title bar has no close button, so the dialog is normally
			// closed with Finished.
			MaximizeBox = false;
			MinimizeBox = false;
			ControlBox = false;

			_imageProvider = imageProvider;
			_imageControl = imageControl;
			_annotationContainer = aCont;
			_imageSize = _imageControl.GetRawImageSize();

			_regSetType = setType;

			//
			// Button image setup.
			//
			ImageList il = _imageProvider.GetImageList(enButtonSize.Medium, false);
			Size imageSize = PictureButton.GetImageSize(enButtonSize.Medium, false);
			// Each button is the image plus a 4-pixel margin on every side, so a 24x24 image gives
			// a 32x32 button.
			Size buttonSize = new Size(imageSize.Width + 8, imageSize.Height + 8);

			Image img = il.Images[13];
			buttonCircle = new Button();
			buttonCircle.Size = buttonSize;
			buttonCircle.Image = img;
			buttonCircle.ImageAlign = ContentAlignment.TopLeft;
			buttonCircle.Click += new EventHandler(buttonCircle_Click);

			img = il.Images[15];
			buttonSquare = new Button();
			buttonSquare.Size = buttonSize;
			buttonSquare.Image = img;
			buttonSquare.ImageAlign = ContentAlignment.TopLeft;
			buttonSquare.Click += new EventHandler(buttonSquare_Click);

			img = il.Images[39];
			buttonPolygon = new Button();
			buttonPolygon.Size = buttonSize;
			buttonPolygon.Image = img;
			buttonPolygon.ImageAlign = ContentAlignment.TopLeft;
			buttonPolygon.Click += new EventHandler(buttonPolygon_Click);

			// Entry order matters: index 0 is the include text and index 1 the exclude text, and
			// both this constructor and UpdateControls map Inclusive to 0 and anything else to 1.
			comboBoxDefaultSense.Items.Clear();
			if (_regSetType == enRegionSetType.Amplification)
			{
				comboBoxDefaultSense.Items.Add(Resources.RegionDefault_IncludeAmpl);
				comboBoxDefaultSense.Items.Add(Resources.RegionDefault_ExcludeAmpl);
			}
			else if (_regSetType == enRegionSetType.Mapping || _regSetType == enRegionSetType.Mapping_Uncal)
			{
				comboBoxDefaultSense.Items.Add(Resources.RegionDefault_IncludeMap);
				comboBoxDefaultSense.Items.Add(Resources.RegionDefault_ExcludeMap);
			}

			// Assigning SelectedIndex raises SelectedIndexChanged, which writes the same sense
			// back and sets the radio button texts from resources.
			comboBoxDefaultSense.SelectedIndex = (_annotationContainer.GetDefaultRegionSense(setType) == enRegionSegmentSense.Inclusive) ? 0 : 1;
			// These titles replace the fixed text set by the layout methods.
			if (_regSetType == enRegionSetType.Amplification)
			{
				this.Text = "Amplification Region Editor";
				labelDefaultSense.Text = "Default Amplification Behavior";
			}
			else if (_regSetType == enRegionSetType.Mapping)
			{
				this.Text = "Calibrated Motion Map Region Editor";
				labelDefaultSense.Text = "Default Mapping Behavior";
			}
			else if (_regSetType == enRegionSetType.Mapping_Uncal)
			{
				this.Text = "Motion Map Region Editor";
				labelDefaultSense.Text = "Default Mapping Behavior";
			}
		}

		private void _imageControl_CreateActiveChanged(object sender, bool createActive)
		{
			_createActive = createActive;
			UpdateControls();
		}

		private void _annotationContainer_RegionActiveSegmentChanged(object sender, enRegionSetType rsType, Annotation rs)
		{
			UpdateControls();
		}

		private void _annotationContainer_RegionChanged(object sender, enRegionSetType rsType)
		{
			UpdateControls();
		}

		private void RegionCreator_Load(object sender, System.EventArgs e)
		{
			// Subscribed on Load and removed in FormClosing unless the close is cancelled, so the
			// form reacts to edits only while it is open.
			_imageControl.CreateActiveChanged += new ImageControl.CreateActiveChangedHandler(_imageControl_CreateActiveChanged);
			_annotationContainer.RegionChanged += new AnnotationContainer.RegionChangedHandler(_annotationContainer_RegionChanged);
			_annotationContainer.RegionActiveSegmentChanged += new AnnotationContainer.RegionActiveSegmentChangedHandler(_annotationContainer_RegionActiveSegmentChanged);

			// Centres the shape buttons on the shape radio row; with Top 93, Bottom 110 and a
			// 32-pixel button, top is 101 - 16 = 85.
			int top = (radioButtonShape.Bottom + radioButtonShape.Top) / 2 - buttonCircle.Height / 2;

			// The gap reuses the combo's right margin; in the standard layout 393 - 382 = 11, so
			// with 32-pixel buttons they sit at x = 202, 245 and 288.
			int spacing = ClientRectangle.Right - comboBoxDefaultSense.Right;
			int width = buttonCircle.Width;
			int left = radioButtonShape.Right + spacing;

			buttonCircle.Location = new Point(left, top);
			left += (spacing + buttonCircle.Width);
			buttonSquare.Location = new Point(left, top);
			left += (spacing + buttonCircle.Width);
			buttonPolygon.Location = new Point(left, top);

			this.Controls.Add(buttonCircle);
			this.Controls.Add(buttonSquare);
			this.Controls.Add(buttonPolygon);

			// The database load and the object snapshot together form the starting state that
			// FormClosing compares against and can restore.
			_annotationContainer.LoadRegionSetFromDb(_regSetType);
			SegmentedObjectManager.Instance.SaveSegmentedObjectSnapshot();
			
			// Opens in object mode when any segmented object is already flagged for this set type,
			// otherwise in shape mode.
			autoCheck = true;
			if (IsObjectSelected)
			{
				radioButtonObjects.Checked = true;
			}
			else
			{
				radioButtonShape.Checked = true;
			}
			autoCheck = false;

			UpdateControls();

			_annotationContainer?.SetRegionEditActive(true, _regSetType, radioButtonShape.Checked);
		}

		/// <summary>
		/// Recomputes every control state from current data. Object mode is only offered when no
		/// shape segments exist and at least one segmented object exists, and shape mode is locked
		/// once any object is flagged, so only one kind of content holds at a time. The default
		/// sense is locked while creating or when either kind of content exists.
		/// </summary>
		private void UpdateControls()
		{
			// Re-syncs the combo; the assignment raises SelectedIndexChanged only if the index
			// actually differs.
			comboBoxDefaultSense.SelectedIndex = (_annotationContainer.GetDefaultRegionSense(_regSetType) == enRegionSegmentSense.Inclusive) ? 0 : 1;

            bool isObjSelected = IsObjectSelected;
			bool rsActive = _annotationContainer.RegionSegmentsPresent(_regSetType);
			Annotation ti = _annotationContainer.GetActiveRegionSegment(_regSetType);
			List<SegmentedObject> segObjects = SegmentedObjectManager.Instance.SegmentedObjects;

			radioButtonObjects.Enabled = !rsActive && (segObjects.Count > 0);
			radioButtonShape.Enabled = !isObjSelected;

			comboBoxDefaultSense.Enabled = !_createActive && !rsActive && !isObjSelected;
			labelDefaultSense.Enabled = !_createActive && comboBoxDefaultSense.Enabled;
			buttonCircle.Enabled = !_createActive && radioButtonShape.Checked;
			buttonSquare.Enabled = !_createActive && radioButtonShape.Checked;
			buttonPolygon.Enabled = !_createActive && radioButtonShape.Checked;

            _segObjMode = radioButtonObjects.Checked;
            if (_imageControl != null)
            {
                // Only the objects radio button lets the image control treat segmented objects as
                // the region.
                _imageControl.AllowSegmentedObjectRegion = radioButtonObjects.Checked;
                if (_regSetType == enRegionSetType.Amplification)
                {
                    _imageControl.UseSegmnetedObjectsAsAmpRegion = isObjSelected && radioButtonObjects.Checked;
                }
                else if (_regSetType == enRegionSetType.Mapping)
                {
                    _imageControl.UseSegmnetedObjectsAsMapRegion = isObjSelected && radioButtonObjects.Checked;
                }
                else
                {
                    _imageControl.UseSegmnetedObjectsAsMapRegionUncal = isObjSelected && radioButtonObjects.Checked;
                }
            }

            buttonChooseObjects.Enabled = radioButtonObjects.Checked;
            
            // In object mode single deletion is hidden and Delete All is relabelled Clear All,
            // acting on the object flags.
            buttonDelete.Visible = radioButtonShape.Checked;
			buttonDelete.Enabled =  !_createActive && ti != null;
			buttonDeleteAll.Text = radioButtonShape.Checked ? "Delete All" : "Clear All";
			buttonDeleteAll.Enabled =  !_createActive && (rsActive || isObjSelected);

			buttonOK.Enabled = !_createActive;
 		}
        
        /// <summary>
        /// Scans the manager's objects and returns true at the first one flagged for the current
        /// set type; an empty list gives false.
        /// </summary>
        private bool IsObjectSelected
        {
            get
            {
                int count = SegmentedObjectManager.Instance.SegmentedObjects.Count;
                for (int i = 0; i < count; i++)
                {
                    SegmentedObject so = SegmentedObjectManager.Instance.SegmentedObjects[i];
                    if (_regSetType == enRegionSetType.Amplification)
                    {
                        if (so.UsedInAmpMask)
                            return true;
                    }
                    else if (_regSetType == enRegionSetType.Mapping)
                    {
                        if (so.UsedInMapMask)
                            return true;
                    }
                    else if (_regSetType == enRegionSetType.Mapping_Uncal)
                    {
                        if (so.UsedInMapMaskUncal)
                            return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// Each shape button starts interactive creation on the image control, which then raises
        /// CreateActiveChanged and so disables the editing controls.
        /// </summary>
        private void buttonCircle_Click(object sender, EventArgs e)
		{
			_imageControl.CreateRegionSegment(RegionSegmentCreateType.Ellipse);
		}

		private void buttonSquare_Click(object sender, EventArgs e)
		{
			_imageControl.CreateRegionSegment(RegionSegmentCreateType.Rectangle);
		}

		private void buttonPolygon_Click(object sender, EventArgs e)
		{
			// The info dialog is skipped when the shared settings are null or suppress it; only an
			// OK answer stores the "don't show" choice, and the polygon is created whatever the
			// answer.
			if (_imageControl.SharedSettings != null && !_imageControl.SharedSettings.DontShowAnnotationInfoDlg)
			{
				AnnotationInfoDlg dlg = new AnnotationInfoDlg();
				DialogResult res = dlg.ShowDialog(this);
				if (res == DialogResult.OK)
				{
					bool newDontShow = dlg.GetDontShow();
					if (newDontShow != _imageControl.SharedSettings.DontShowAnnotationInfoDlg)
					{
						_imageControl.SharedSettings.DontShowAnnotationInfoDlg = newDontShow;
					}
				}
			}

			_imageControl.CreateRegionSegment(RegionSegmentCreateType.Polygon);
		}

		/// <summary>
		/// An inclusive default labels the radio buttons with the exclude texts and an exclusive
		/// default with the include texts; the object text is the shape text with "Shape" replaced
		/// by "Object". Any other item, including null, takes the exclusive branch, and both
		/// mapping types use the map texts.
		/// </summary>
		private void comboBoxDefaultSense_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ((string)comboBoxDefaultSense.SelectedItem == Resources.RegionDefault_IncludeAmpl || (string)comboBoxDefaultSense.SelectedItem == Resources.RegionDefault_IncludeMap)
			{
				_annotationContainer.SetDefaultRegionSense(_regSetType, enRegionSegmentSense.Inclusive);

				if (_regSetType == enRegionSetType.Amplification)
				{
					radioButtonShape.Text = Resources.RegionShape_AmplExclude;
					radioButtonObjects.Text = Resources.RegionShape_AmplExclude.Replace("Shape", "Object");
                }
                else
				{
					radioButtonShape.Text = Resources.RegionShape_MapExclude;
					radioButtonObjects.Text = Resources.RegionShape_MapExclude.Replace("Shape", "Object");
				}
			}
			else
			{
				_annotationContainer.SetDefaultRegionSense(_regSetType, enRegionSegmentSense.Exclusive);

				if (_regSetType == enRegionSetType.Amplification)
				{
					radioButtonShape.Text = Resources.RegionShape_AmplInclude;
					radioButtonObjects.Text = Resources.RegionShape_AmplInclude.Replace("Shape", "Object");
				}
				else
				{
					radioButtonShape.Text = Resources.RegionShape_MapInclude;
					radioButtonObjects.Text = Resources.RegionShape_MapInclude.Replace("Shape", "Object");
				}
			}
		}

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			Annotation ti = _annotationContainer.GetActiveRegionSegment(_regSetType);
			if (ti != null) _annotationContainer.RemoveRegionSegment(ti, _regSetType, true);
		}

		/// <summary>
		/// UpdateControls is called directly so the delete buttons and radio buttons reflect the
		/// cleared state at once.
		/// </summary>
		private void buttonDeleteAll_Click(object sender, System.EventArgs e)
		{
            if (!_segObjMode) _annotationContainer.ClearRegion(_regSetType);
            else SegmentedObjectManager.Instance.ClearRegion(_regSetType);

			UpdateControls();
		}

		/// <summary>
		/// buttonOK has DialogResult OK, so the click sets the form's DialogResult before Close and
		/// FormClosing keeps the edits without asking.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Runs only after a close that was not cancelled; it ends edit mode and withdraws the
		/// object-region permission granted in UpdateControls.
		/// </summary>
		private void RegionCreator_FormClosed(object sender, FormClosedEventArgs e)
		{
			_annotationContainer.SetRegionEditActive(false, _regSetType, radioButtonShape.Checked);
            _imageControl.AllowSegmentedObjectRegion = false;
        }

		public bool RegionWasChanged
		{
			get { return _regionWasChanged; }
		}

		public bool RegionIsEmpty
		{
			get { return _regionIsEmpty; }
		}


		/// <summary>
		/// An application exit returns before anything is stored. A segment still being drawn
		/// cancels the close with a beep; otherwise the active segment is deactivated before the
		/// comparison and the store.
		/// </summary>
		private void RegionCreator_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.ApplicationExitCall)
			{
				return;
			}
			Annotation ti = _annotationContainer.GetActiveRegionSegment(_regSetType);
			if (ti != null)
			{
				if (ti.Creating)
				{
					System.Media.SystemSounds.Beep.Play();
					e.Cancel = true;
					return;
				}
				_annotationContainer.ActivateRegionSegment((Annotation)null);
			}

			// determine if region has changed by comparing current region to region set at start
			_regionWasChanged = (!_annotationContainer.RegionSetMatchesDb(_regSetType) || !SegmentedObjectManager.Instance.SegmentedObjectSetMatchesSnapshot());
            // Empty means no shape segments and no region objects for this set type.
            _regionIsEmpty = !_annotationContainer.RegionSegmentsPresent(_regSetType) && !SegmentedObjectManager.Instance.RegionObjectsPresent(_regSetType);

			bool revert = false;
			// Only a close without OK that changed something shows the popup.
			if (DialogResult != DialogResult.OK)
			{
				if (_regionWasChanged)
				{
					// ask if user wants to revert changes when closing
					RegionEditClosePopup dlg = new RegionEditClosePopup(_regSetType, _touchUIMode);
					// A No answer reloads the region set from the database and the segmented
					// objects from the snapshot taken when the editor opened, and skips storing.
					if (dlg.ShowDialog(this) == DialogResult.No)
					{
						// revert changes to region set
						_annotationContainer.LoadRegionSetFromDb(_regSetType);
						SegmentedObjectManager.Instance.LoadSegmentedObjectSetFromSnapshot();
						revert = true;
						_regionWasChanged = false;
						_regionIsEmpty = !_annotationContainer.RegionSegmentsPresent(_regSetType) && !SegmentedObjectManager.Instance.RegionObjectsPresent(_regSetType);
					}
				}
			}
			// Storing also runs when nothing changed and for every popup answer other than No.
			if (!revert)
			{
				// make region set in db reflect changes (or lack thereof)
				SegmentedObjectManager.Instance.StoreSegmentedObjectsToDb();
                _annotationContainer.StoreRegionSetToDb(_regSetType);
			}

			if (!e.Cancel)
			{
				// Removal with new delegate instances works because delegates compare equal when
				// target and method match.
				_imageControl.CreateActiveChanged -= new ImageControl.CreateActiveChangedHandler(_imageControl_CreateActiveChanged);
				_annotationContainer.RegionChanged -= new AnnotationContainer.RegionChangedHandler(_annotationContainer_RegionChanged);
				_annotationContainer.RegionActiveSegmentChanged -= new AnnotationContainer.RegionActiveSegmentChangedHandler(_annotationContainer_RegionActiveSegmentChanged);
			}
		}

    /// <summary>
    /// Each radio handler forces its partner to the opposite state; the partner's nested handler
    /// finds this button already consistent, so the chain stops after one re-entry, and
    /// UpdateControls then applies the new mode.
    /// </summary>
    private void checkBoxShape_CheckedChanged(object sender, EventArgs e)
    {
      autoCheck = true;
      radioButtonObjects.Checked = !radioButtonShape.Checked;
      autoCheck = false;

      if (!autoCheck)
      {
        UpdateControls();
      }
    }

    private void checkBoxObjects_CheckedChanged(object sender, EventArgs e)
    {
      autoCheck = true;
      radioButtonShape.Checked = !radioButtonObjects.Checked;
      autoCheck = false;

      if (!autoCheck)
      {
        UpdateControls();
      }
    }

    /// <summary>
    /// A new selection control is built on every click with the current default sense, docked to
    /// fill the form and brought to front, so it covers the editor until SelectionCompleted removes
    /// it.
    /// </summary>
    private void buttonChooseObjects_Click(object sender, EventArgs e)
    {
      // display the Select Individual Objects control
			enRegionSegmentSense sense = _annotationContainer.GetDefaultRegionSense(_regSetType);
      _sosc = new SegmentedObjectSelectionControl(_regSetType, _touchUIMode, sense);
			if(!this.Controls.Contains(_sosc))
			{
				this.Controls.Add(_sosc);
				_sosc.SelectionCompleted += new SegmentedObjectSelectionControl.SelectionCompletedHandler(Soosc_SelectionCompleted);
				_sosc.SingleSelectionChanged += _sosc_SingleSelectionChanged;
				_sosc.Dock = DockStyle.Fill;
				_sosc.BringToFront();
			}

      UpdateControls();
    }
		
		private void _sosc_SingleSelectionChanged(object sender, EventArgs e)
		{
			_imageControl.AllowSegmentedObjectRegion = true;
		}

		/// <summary>
		/// Only an OK result keeps the chosen objects; any result removes the overlay and refreshes
		/// the controls.
		/// </summary>
		private void Soosc_SelectionCompleted(DialogResult res)
		{
			if (res == DialogResult.OK)
			{
				_selectedObjects = _sosc.SelectedSegmentedObjects;
			}

			if (this.Controls.Contains(_sosc))
			{
				this.Controls.Remove(_sosc);
				_sosc.SelectionCompleted -= new SegmentedObjectSelectionControl.SelectionCompletedHandler(Soosc_SelectionCompleted);
			}

			UpdateControls();
		}

		/// <summary>
		/// The Delete key and every typed character are marked handled, so the combo can only be
		/// changed by picking an entry from the list.
		/// </summary>
		private void combo_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Delete)
        e.Handled = true;
    }

    private void combo_KeyPress(object sender, KeyPressEventArgs e)
    {
      e.Handled = true;
    }
	}
}
