using System;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;
using DevExpress.Skins;

namespace QUAVIREX.Shared.Controls
{
    public partial class DistanceEditor : Form
    {

        private readonly bool _touchUIMode;
        private DistanceMarkerCreator _distMarkerCreator;
        private AnnotationContainer _annotationContainer;
        private ImageZoomPan _imageZoomPan;
        private AppSettingsShared _ass;
        private ImageControl _imageControl;
        Form _app;
        private int MAX=300;// Some arbitrarily longer length
        public DistanceEditor(Form app, ImageProvider imageProvider, AnnotationContainer annotationContainer, ImageControl imageControl,
                              ImageZoomPan imageZoomPan, AppSettingsShared appSettingsShared, bool touchUIMode = false)
        {
            // In touch layout the DevExpress scroll and touch modes are set through
            // WindowsFormsSettings. These settings are global, so they affect every DevExpress
            // control in the process, not just this dialog.
            if (touchUIMode)
            {
                _touchUIMode = true;
                InitializeComponentTouchUI();
                WindowsFormsSettings.ScrollUIMode = ScrollUIMode.Touch;
                WindowsFormsSettings.TouchUIMode = TouchUIMode.True;
            }
            else
            {
                InitializeComponent();
            }
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // Without the control box the dialog can only be closed through its buttons or code,
            // and both of those paths go through FormClosing.
            this.ControlBox = false;

            _annotationContainer = annotationContainer;
            _imageZoomPan = imageZoomPan;
            _ass = appSettingsShared;
            _imageControl = imageControl;
            this._app = app;
            _distMarkerCreator = new DistanceMarkerCreator(this, imageProvider, annotationContainer, imageControl, imageZoomPan, appSettingsShared, touchUIMode);
            // The creator fills panel1, and its height drives the sizing in UpdateControls.
            this.panel1.Controls.Add(_distMarkerCreator);
            _distMarkerCreator.Dock = DockStyle.Fill;
        }

        #region Splash Screen Handling

        IOverlaySplashScreenHandle _currentUpdatingPlotsHandle;

        /// <summary>
        /// Call this function to display the splash screen
        /// </summary>
        public IOverlaySplashScreenHandle ShowSplashScreen()
        {
            // Only one overlay is kept at a time. A second call returns null, and the caller must
            // not close using that null handle.
            if (_currentUpdatingPlotsHandle == null)
            {
                _currentUpdatingPlotsHandle = SplashScreenManager.ShowOverlayForm(_app);
                return _currentUpdatingPlotsHandle;
            }
            return null;
        }

        /// <summary>
        /// Call this function to close the splashscreen
        /// </summary>
        public void CloseSplashScreen()
        {
            if (_currentUpdatingPlotsHandle != null)
            {
                SplashScreenManager.CloseOverlayForm(_currentUpdatingPlotsHandle);
                // The handle is cleared so that a later ShowSplashScreen can open a new overlay.
                _currentUpdatingPlotsHandle = null;
            }
        }
        #endregion


        /// <summary>
        /// Updates the sizes of the form and scrollable panels
        /// based on the list of tabs and locations
        /// </summary>
        public void UpdateControls()
        {

            // Update the scrollable panel image plane minimum size.
            int locationPanelSize = _distMarkerCreator.GetLocationPanelHeight();
            // Example, desktop layout: a location panel of 400 gives a scroll minimum of 400 + 35
            // = 435. The panel height is 470, capped to MAX + 70 = 370.
            int extraBottom = _touchUIMode ? 110 : 70;
            int requiredHeight = locationPanelSize + extraBottom;
            if (locationPanelSize > MAX)
                (panel1).AutoScrollMinSize = new Size(0, locationPanelSize + extraBottom / 2);
            else
                (panel1).AutoScrollMinSize = new Size(0, 0);

            if (requiredHeight > (MAX + extraBottom))
                requiredHeight = (MAX + extraBottom);

            (panel1).Height = requiredHeight;
            // Three button heights are added to the panel height to leave room for the title bar
            // and the button row.
            this.Height = requiredHeight + buttonOK.Height * 3; // for the title bar and some extra
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            _annotationContainer.ActivateDistMarker((Annotation)null);
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _annotationContainer.ActivateDistMarker((Annotation)null);
            this.Close();
        }


        private void buttonReset_Click(object sender, EventArgs e)
        {
            // The reset prompt only appears when there is more than one marker. With one or none,
            // nothing happens.
            if (_annotationContainer.GetDistMarkers().Count > 1 
                && DialogResult.Yes == MessageBox.Show("Are you sure you want to reset the distance markers?  This will remove all user-defined distance markers.",
                    "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
            {
                _distMarkerCreator.ResetDistMarkers();
            }
        }

        private void DistanceEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
            // we do this when closed because we don't want to cause a change in the editor while it's 
            // showing since it will jump to the currently selected DM.
            _annotationContainer.SetDistMarkerEditActive(false);
            SegmentedObjectManager.Instance.NotifySegmentedObjectEditActive(this, false); // Allow editing in SO Verify
        }

        private void DistanceEditor_FormClosing(object sender, FormClosingEventArgs e)
        {

            // On an application exit the dialog closes without validation, saving or any snapshot
            // restore.
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;

            // Closing is refused with a beep while a marker is still being created, for every
            // close reason except an application exit.
            if (_distMarkerCreator.CreateActive)
            {
                System.Media.SystemSounds.Beep.Play();
                e.Cancel = true;
                return;
            }

            // test to see if there are changes worth caring about
            bool changesMade = !_annotationContainer.DistMarkerSetMatchesSnapshot();

            // check the data for issues
            Control offendingControl;
            int offendingTabIdx;
            // Validation is silent unless the user pressed OK, so a cancel does not show error
            // messages before the discard prompt.
            bool dataIsValid = ValidateDistances(out offendingControl, out offendingTabIdx,
                DialogResult != DialogResult.OK);
            if (DialogResult == DialogResult.OK)
            {
                if (!dataIsValid)
                {
                    offendingControl?.Focus();
                    e.Cancel = true;
                    return;
                }

                if (changesMade)
                {
                    // Changes go to the database only when OK is pressed, the data is valid and
                    // the set differs from the snapshot.
                    _annotationContainer.StoreDistMarkerSetToDb();
                }
            }
            else if (changesMade)
            {
                if (!dataIsValid) // sets not identical, asked and caused cancel
                {
                    // On cancel with invalid changes, answering No keeps the dialog open. Any
                    // other answer restores the snapshot.
                    DistMarkerEditDiscardPopup discardPopup = new DistMarkerEditDiscardPopup(_touchUIMode);
                    if (discardPopup.ShowDialog(this) == DialogResult.No)
                    {
                        offendingControl?.Focus();
                        e.Cancel = true;
                        return;
                    }
                    else if (changesMade)
                    {
                        _annotationContainer.LoadDistMarkerSetFromSnapshot();
                    }
                }
                else
                {
                    // On cancel with valid changes, No restores the snapshot. Otherwise the edits
                    // stay in the container without being written to the database.
                    DistMarkerEditClosePopup dlg3 = new DistMarkerEditClosePopup(_touchUIMode);
                    // there are changes but the sets are identical, there have been changes made that alter the loc mkr set
                    if (DialogResult.No == dlg3.ShowDialog(this)) // If answered yes, then just close.  If not, restore the snapshot.
                    {
                        // Restore the last snapshot since there are changes and we're closing without saving them
                        if (changesMade)
                        {
                            _annotationContainer.LoadDistMarkerSetFromSnapshot();
                        }
                    }
                }
            }

            if (!e.Cancel)
            {
                // Creator cleanup runs only once closing is certain, after every branch above has
                // had a chance to cancel.
                _distMarkerCreator.DistMarkerCreator_Closing();
            }
        }
        private void DistanceEditor_Load(object sender, EventArgs e)
        {

        }

        public void ResetDistMarkers()
        {
            _distMarkerCreator.ResetDistMarkers();
        }
        public bool RemoveDistance(Annotation d)
        {
            return _distMarkerCreator.RemoveDistance(d);
        }
        /// <summary>
        /// Validates all distances and map unit markers.  Returns True if they pass and False if there are issues resulting
        /// in the output of the control where the issue was discovered.
        /// </summary>
        /// <param name="offender">The control where the issue is contained.</param>
        /// <param name="quiet">True prevents messages from being displayed.  This is for situations where the user is closing the distance editor manually.</param>
        /// <returns>True indicates the markers pass validation and the dialog can close.</returns>
        private bool ValidateDistances(out Control offender, out int pageIdx, bool quiet)
        {
            // assume the best case...
            offender = null;
            pageIdx = 0;

            // pageIdx is always 0 here. Only the offending control comes from the creator.
            if (!_distMarkerCreator.ValidateDistMarkers(out offender, quiet))
            {
                pageIdx = 0;
                return false;
            }// else success

            return true;
        }

        public Button ButtonReset
        {
            get { return buttonReset; }
        }

        public Button ButtonOK
        {
            get { return buttonOK; }
        }

        public Button ButtonCancel
        {
            get { return buttonCancel; }
        }

        public AppSettingsShared AppSettingsShared
        {
            set
            {
                _ass = value;
                // The new settings are passed on so that the creator and the dialog use the same
                // instance.
                _distMarkerCreator.AppSettingsShared = value;
            }
        }
    }
}
