using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraSplashScreen;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Window of the segmented object editor: hosts a SegmentedObjectCreator above Reset, OK and
    /// Cancel, the way DistanceEditor hosts the distance marker creator. The object set is
    /// snapshotted when the window opens; OK validates and stores a changed set (and drops the
    /// object alarm basis when the objects themselves changed), Cancel restores the snapshot.
    /// </summary>
    public class ObjectEditor : Form
    {
        private const int MAX = 300;

        private readonly bool _touchUIMode;
        private SegmentedObjectCreator _segObjCreator;
        private ImageProvider _imageProvider;
        private DeleteObjectAlarmBasisDelegate _deleteObjectAlarmBasis;
        private Form _app;
        private Panel panel1;
        private Button buttonReset;
        private Button buttonOK;
        private Button buttonCancel;

        public ObjectEditor(Form app, ImageProvider imageProvider, AnnotationContainer annotationContainer, ImageControl imageControl,
                            ImageZoomPan imageZoomPan, AppSettingsShared appSettingsShared, DeleteObjectAlarmBasisDelegate deleteObjectAlarmBasis,
                            bool touchUIMode = false, bool allowAI = false)
        {
            _touchUIMode = touchUIMode;
            _app = app;
            _imageProvider = imageProvider;
            _deleteObjectAlarmBasis = deleteObjectAlarmBasis;

            Text = "Objects";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(touchUIMode ? 520 : 420, 400);

            panel1 = new Panel { Dock = DockStyle.Top, AutoScroll = true, Height = 340 };
            buttonReset = new Button { Text = "Reset", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, AutoSize = true };
            buttonOK = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, AutoSize = true };
            buttonCancel = new Button { Text = "Cancel", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, AutoSize = true };
            buttonReset.Location = new Point(8, ClientSize.Height - buttonReset.Height - 8);
            buttonCancel.Location = new Point(ClientSize.Width - buttonCancel.Width - 8, buttonReset.Top);
            buttonOK.Location = new Point(buttonCancel.Left - buttonOK.Width - 8, buttonReset.Top);
            buttonReset.Click += buttonReset_Click;
            buttonOK.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            buttonCancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            Controls.AddRange(new Control[] { panel1, buttonReset, buttonOK, buttonCancel });

            _segObjCreator = new SegmentedObjectCreator(this, imageProvider, annotationContainer.DistanceUnits, imageControl, imageZoomPan, appSettingsShared, touchUIMode, allowAI);
            panel1.Controls.Add(_segObjCreator);
            _segObjCreator.Dock = DockStyle.Fill;

            SegmentedObjectManager.Instance.SaveSegmentedObjectSnapshot();
            SegmentedObjectManager.Instance.NotifySegmentedObjectEditActive(this, true);
            FormClosing += ObjectEditor_FormClosing;
            FormClosed += (s, e) => SegmentedObjectManager.Instance.NotifySegmentedObjectEditActive(this, false);
        }

        #region Splash Screen Handling

        IOverlaySplashScreenHandle _currentHandle;

        public IOverlaySplashScreenHandle ShowSplashScreen()
        {
            if (_currentHandle == null)
            {
                _currentHandle = SplashScreenManager.ShowOverlayForm(_app);
                return _currentHandle;
            }
            return null;
        }

        public void CloseSplashScreen()
        {
            if (_currentHandle != null)
            {
                SplashScreenManager.CloseOverlayForm(_currentHandle);
                _currentHandle = null;
            }
        }

        #endregion

        /// <summary>
        /// The image source of the recording whose objects are edited.
        /// </summary>
        public ImageProvider ImageSource
        {
            get { return _imageProvider; }
        }

        /// <summary>
        /// The shared settings of the creator inside the window.
        /// </summary>
        public AppSettingsShared AppSettingsShared
        {
            set { _segObjCreator.AppSettingsShared = value; }
        }

        public Button ButtonReset { get { return buttonReset; } }

        public Button ButtonOK { get { return buttonOK; } }

        public Button ButtonCancel { get { return buttonCancel; } }

        /// <summary>
        /// Sizes the window to the creator's object list, scrolling beyond MAX pixels.
        /// </summary>
        public void UpdateControls()
        {
            int listHeight = _segObjCreator.GetLocationPanelHeight();
            int extraBottom = _touchUIMode ? 110 : 70;
            panel1.AutoScrollMinSize = listHeight > MAX ? new Size(0, listHeight + extraBottom / 2) : new Size(0, 0);
            panel1.Height = Math.Min(listHeight + extraBottom, MAX + extraBottom);
            ClientSize = new Size(ClientSize.Width, panel1.Height + buttonOK.Height + 16);
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            if (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0
                && DialogResult.Yes == MessageBox.Show("Are you sure you want to remove all objects?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
            {
                _segObjCreator.ResetSegmentedObjects();
            }
        }

        private void ObjectEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;

            _segObjCreator.LeaveEditMode(out bool readyToLeave, out bool editChanges);
            if (!readyToLeave)
            {
                e.Cancel = true;
                return;
            }

            SegmentedObjectManager som = SegmentedObjectManager.Instance;
            bool changesMade = !som.SegmentedObjectSetMatchesSnapshot();
            if (DialogResult == DialogResult.OK)
            {
                if (!_segObjCreator.ValidateSegmentedObjects(new List<string>(), out Control offender, false))
                {
                    offender?.Focus();
                    e.Cancel = true;
                    return;
                }
                if (changesMade)
                {
                    // Alarm bases are calculated per object, so they are dropped when the objects
                    // (not only their alarm limits) changed.
                    if (!som.SegmentedObjectSetMatchesSnapshot_ExceptAlarms())
                    {
                        _deleteObjectAlarmBasis?.Invoke();
                    }
                    som.StoreSegmentedObjectsToDb();
                }
            }
            else if (changesMade)
            {
                som.LoadSegmentedObjectSetFromSnapshot();
            }

            _segObjCreator.SegmentedObjectCreator_Closing();
        }
    }
}
