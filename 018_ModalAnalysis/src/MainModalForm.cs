/*
 * Runs the main window of a modal project editor. It creates, opens, clones, renames and saves
 * .mdl project files, registers each one in a hierarchy database, and swaps one of four content
 * panes into panelContent when an action button is pressed. Startup is split into three steps that
 * must keep their order: the constructor refuses a second copy or a conflicting process and wires
 * singleton events; Load reads stored settings before it builds the feeds and panes that take
 * them; Shown handles the agreement dialog, licensing and any project waiting to open. Handlers
 * share _currentProject and _currentContentPane, and project swaps attach ProjectSaved to the new
 * project so the title tracks saves. Feed updates drive a firmware and camera-licence check whose
 * waits run on worker threads and reach the window through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime;
using System.Threading;
using System.Windows.Forms;

using MelvaLia;

using DevExpress.XtraEditors;

using QUAVIREX.Common.UI;
using QUAVIREX.Common;
using QUAVIREX.Licensing;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Modal.Calculations;
using LorraRex;

using HC = Hierarchy.HierarchyAccess;
using ModalAnalysis.ContentPanes;
using ModalAnalysis.DaqSupport;
using ModalAnalysis.CameraSupport;
using ModalAnalysis.Properties;

using QUAVIREX.CameraControls;

using DevExpress.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraSplashScreen;
using System.Linq;

using IxveTo.Sdk;

namespace ModalAnalysis
{
    public partial class MainModalForm : Form
    {
        /// <summary>
        /// Static, so one provider serves the whole process. The licence and about dialogs receive
        /// it directly, and other classes get it from GetImageProvider.
        /// </summary>
        private static ImageProvider _imageProvider = new ImageProvider();
        /// <summary>
        /// Static and exposed through both the Logger property and GetLogger. The same reference is
        /// handed to the panes, the licence manager, the comm interfaces, the project structs and
        /// the firmware dialogs.
        /// </summary>
        private static LorraRex.QUAVIREX_log _logger = null;
        /// <summary>
        /// Stays null until the first UpdateContentPane call. The button handlers test it for null,
        /// but RequestContentPane, RequestConfigurePane and Reload call into it directly, so those
        /// must only run after a pane has been chosen.
        /// </summary>
        private IModalContentPane _currentContentPane = null;
        /// <summary>
        /// The four panes are built in MainModalForm_Load and rebuilt in Reload. UpdateContentPane
        /// picks one of them by enPrimaryActionType and parents it to panelContent.
        /// </summary>
        private Content_Configure _contentConfigure = null;
        private Content_Acquire _contentAcquire = null;
        private Content_Stability _contentStability = null;
        private Content_Analyze _contentAnalyze = null;
        /// <summary>
        /// Static settings objects stay null until LoadStoredPrefs runs from Load. The static
        /// getters return whatever is there at the time of the call, so a caller that runs before
        /// Load gets null.
        /// </summary>
        private static AppSettingsModal _appSettingsModal = null;
        /// <summary>
        /// Set by the constructor from the default database setup. A null result aborts
        /// construction with HierarchyVersionException, so later code can dereference it.
        /// </summary>
        public static Hierarchy.IItem Hierarchy_Company { get; set; } = null;
        /// <summary>
        /// The hierarchy container that new projects are added under. It starts as the default
        /// unassigned modal container and is replaced when a project is opened, when a new-project
        /// event names a modal parent, or when OnHierarchyChanged reports a container.
        /// </summary>
        public static Hierarchy.IItem Hierarchy_ModalNode { get; set; } = null;
        /// <summary>
        /// Hierarchy entry for the open project. It is set on create, open and open-by-event, and
        /// OnFilteredRecordingRemoved refreshes its samples.
        /// </summary>
        public static Hierarchy.ModalProject Hierarchy_ModalProject { get; set; } = null;
        /// <summary>
        /// Both IO objects are created in the constructor from the settings file names. They do all
        /// reads and writes of the two settings objects: LoadStoredPrefs, SavePreferences, the
        /// shared-settings write delegate and the auto-generate toggle.
        /// </summary>
        private static AppSettingsIO _appSettingIOModal = null;
        private static AppSettingsShared _appSettingsShared = null;
        private static AppSettingsIO _appSettingIOShared = null;
        /// <summary>
        /// Both interfaces are built in the constructor. The explorer interface carries the
        /// OnHierarchyChanged delegate, which is how hierarchy edits made elsewhere reach this
        /// window.
        /// </summary>
        private CommInterface_MA _commInterface_MA = null;
        private CommInterface_Explorer _commInterface_Explorer = null;
        /// <summary>
        /// Maps each caller name that has asked for the overlay to the time it asked. The overlay
        /// stays up while any key remains, so nested or overlapping busy sections share one
        /// overlay.
        /// </summary>
        private readonly Dictionary<string, DateTime> _progPnlStatus = new Dictionary<string, DateTime>();

        /// <summary>
        /// Undefined until a pane is chosen, which guarantees that the first UpdateContentPane call
        /// for any type passes the same-type early exit.
        /// </summary>
        private enPrimaryActionType _currentActionType = enPrimaryActionType.Undefined;
        /// <summary>
        /// Null while no project is open. Handlers test it before saving or recalculating, and
        /// UpdateApplicationTitle enables or disables the save and rename menu items from it.
        /// </summary>
        private ModalProjectStruct _currentProject = null;
        /// <summary>
        /// Full paths, newest first, capped at MAX_RECENT_PROJECTS. The menu is rebuilt from this
        /// list, and only paths that still exist are written back to the settings.
        /// </summary>
        private List<String> _listRecentProjects;
        private Version _currentVersion;
        /// <summary>
        /// Created on first use and kept, so later opens reuse the same dialog instance instead of
        /// starting fresh from the project directory.
        /// </summary>
        private OpenFileDialog _ofd = null;
        private MotionAmplificationLicenseManager _licenseManager = null;
        /// <summary>
        /// Static list of the region colours, filled once in the constructor. GetRoiColors returns
        /// this same list object.
        /// </summary>
        private static List<Color> _listROIClrs = null;
        private const string HELP_FILE = "UserManual.pdf";
        /// <summary>
        /// Same RGB value that the designer sets as MouseOverBackColor on the action buttons, so
        /// the selected button looks like a hovered one.
        /// </summary>
        private static Color SELECTED_COLOR = Color.FromArgb(177, 214, 240);
        /// <summary>
        /// Upper bound on _listRecentProjects, and so on the number of entries in the Recent
        /// Projects menu.
        /// </summary>
        private const int MAX_RECENT_PROJECTS = 10;
        /// <summary>
        /// Input mode used when Shown finds the app in AppState.NewProject. OnNewModalProject
        /// overwrites it with the mode that was requested.
        /// </summary>
        private QUAVIREX.Modal.Structs.InputMode _newProjectInputMode = QUAVIREX.Modal.Structs.InputMode.Impact;
        /// <summary>
        /// A project path to open once the window is visible. It comes from the command line or
        /// from an open request that arrived before the form was shown.
        /// </summary>
        private string _launchProjectFile;
        /// <summary>
        /// Non-null exactly while the overlay opened by ShowProgressPanel is on screen.
        /// CloseProgressPanel clears it when the last caller leaves.
        /// </summary>
        private IOverlaySplashScreenHandle _progressHandle = null;
        private FeedManager _feedMgr = null;

        //Fastec storage
        private bool _noCamConnect = false;
        /// <summary>
        /// Set once the MA feed's firmware and camera licence have both passed. Instance_FeedUpdate
        /// skips the whole check after that, and a failed check leaves it false so the next feed
        /// update tries again.
        /// </summary>
        private bool _maFirmwareVerified = false;
        /// <summary>
        /// The thread that starts the shim's firmware update, so BeginFirmwareUpdate does not block
        /// the UI thread.
        /// </summary>
        private Thread _startFirmwareDownloadThread = null;
        /// <summary>
        /// The thread that runs DoFirmwareUpdateWait, which blocks in the shim until the update
        /// work returns.
        /// </summary>
        private Thread _waitForFirmwareDownloadThread = null;
        /// <summary>
        /// Progress popup for a firmware update. Both InitializeFirmwareUpdate overloads refuse to
        /// start while it is non-null, which limits the window to one update at a time.
        /// </summary>
        private IrisHSFirmwareUpdateProgressDlg _firmwareDownloadPopup = null;
        /// <summary>
        /// Result of the modal progress popup shown by DoFirmwareUpdateWait. It is reset to None
        /// before each update.
        /// </summary>
        private DialogResult _firmwareDownloadResult = DialogResult.None;
        /// <summary>
        /// Once set, Instance_FeedUpdate ignores feed updates,
        /// GetFwStatusWithConnectionErrorHandling returns null, and VerifyCamFW exits the app. It
        /// is set when the user declines a required firmware update.
        /// </summary>
        private bool _forceExit = false;
        /// <summary>
        /// True from the moment VerifyCamFW starts a forced update until DoFirmwareUpdateWait
        /// finishes. It is exposed through FirmwareUpdateRequired.
        /// </summary>
        private bool _firmwareUpdateRequired = false;
        /// <summary>
        /// Set when a firmware update was started to repair capture-directory access.
        /// MA_FirmwareUpdateEnd checks access once after the update and closes the app if it is
        /// still denied.
        /// </summary>
        private bool _verifyCaptureDirectoryAccessAfterUpdate;

        /// <summary>
        /// Win32 GetFocus returns the handle of the window with keyboard focus in the calling
        /// thread's message queue, or zero when that thread has none. GetFocusedControl turns the
        /// handle into a Control.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetFocus", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern IntPtr GetFocus();


        /// <summary>
        /// Construction order matters. The controls must exist before AppStateChanged touches them,
        /// settings IO must exist before Load reads settings, and the duplicate-process checks
        /// throw before any singleton event is wired. The exceptions thrown here are how launch is
        /// aborted.
        /// </summary>
        public MainModalForm(string[] args)
        {
            // Creates the menus, buttons and panels that the rest of the constructor and
            // AppStateChanged set up.
            InitializeComponent();

            // The assembly version is used both for the database setup call and later as the
            // SoftwareVersion written into both settings files.
            _currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // Returns the company node of the default database. A null result means the database
            // could not be used with this version.
            Hierarchy_Company = QUAVIREX.Shared.Controls.DatabaseAccessUI.SetupDefaultDatabase(_currentVersion);

            if( Hierarchy_Company == null )
            {
                throw new HierarchyVersionException();
            }

            _launchProjectFile = null;

            // Only the first argument is examined. It must end in exactly ".mdl" (the == test is
            // ordinal, so "Pump.MDL" is ignored) and must exist on disk. A match is opened from
            // MainModalForm_Shown once licensing has passed.
            if (args != null && args.Length > 0)
            {
                if (Path.GetExtension(args[0]) == ".mdl" && File.Exists(args[0]))
                {
                    _launchProjectFile = args[0];
                }
            }

            // Seven colours added in a fixed order. The list index of each colour is its position
            // here, and the list is static, so every caller of GetRoiColors sees the same order.
            _listROIClrs = new List<Color>();
            _listROIClrs.Add(Color.FromArgb(88, 147, 193));
            _listROIClrs.Add(Color.FromArgb(104, 183, 76));
            _listROIClrs.Add(Color.FromArgb(232, 66, 79));
            _listROIClrs.Add(Color.FromArgb(252, 141, 50));
            _listROIClrs.Add(Color.FromArgb(138, 100, 170));
            _listROIClrs.Add(Color.FromArgb(188, 123, 97));
            _listROIClrs.Add(Color.FromArgb(242, 206, 25));

            // The IO objects only hold file names at this point. The settings themselves are read
            // later, in LoadStoredPrefs.
            _appSettingIOModal = new AppSettingsIO(AppSettingsModal.Filename);
            _appSettingIOShared = new AppSettingsIO(AppSettingsShared.Filename);

            _listRecentProjects = new List<string>();

            // GetProcessesByName includes this process, so a count above one means another copy is
            // running. Under Mono the process name is the runtime's, so OtherMonoCopyRunning
            // checks command lines instead.
            if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1 || OtherMonoCopyRunning())
            {
                MessageBox.Show(this, QUAVIREX.Shared.Controls.Properties.Resources.ID_OneInstanceModal, QUAVIREX.Shared.Controls.Properties.Resources.ID_LaunchError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new DuplicateInstanceException();
            }

            // A process with either of the two names checked here blocks launch.
            // AppResourceCollisionException aborts construction after the message is shown.
            if( System.Diagnostics.Process.GetProcessesByName("QUAVIREX Acquisition").Length > 0)
            {

                MessageBox.Show(this, "Modal Amplified and QUAVIREX Acquisition can not run simultaneously.  Please exit QUAVIREX Acquisition and try again.", QUAVIREX.Shared.Controls.Properties.Resources.ID_LaunchError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new AppResourceCollisionException();
            }

            if (System.Diagnostics.Process.GetProcessesByName("MotionAmplification").Length > 0)
            {

                MessageBox.Show(this, "Modal Amplified and Motion Amplification can not run simultaneously.  Please exit Motion Amplification and try again.", QUAVIREX.Shared.Controls.Properties.Resources.ID_LaunchError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new AppResourceCollisionException();
            }

            _currentProject = null;
            _feedMgr = FeedManager.Instance;
            // Static back-reference for ModalDisplacement, set before any project processing can
            // run.
            ModalDisplacement.MainWindowForm = this;

            _licenseManager = new MotionAmplificationLicenseManager(this, _logger);

            // Both AppControl events are subscribed before the AppStateChanged call below, so this
            // window reacts to later state notifications as well as to the initial one.
            AppControl.Instance.AppStateChangedEvent += new AppControl.AppStateChanged(AppStateChanged);
            AppControl.Instance.EnableSpinnerEvent += new AppControl.EnableSpinner(OnEnableSpinner);

            // Starts in the closed-project layout: all four action buttons and Export are disabled
            // and the menu stays usable, so the only way forward is to create or open a project.
            AppStateChanged(AppState.CloseProject);

            _commInterface_MA = new CommInterface_MA(_logger);
            // The delegate handed to the explorer interface routes hierarchy change notifications
            // into OnHierarchyChanged.
            HierarchyChangedDelegate d = new HierarchyChangedDelegate(OnHierarchyChanged);
            _commInterface_Explorer = new CommInterface_Explorer(_logger, d, null, null);

            // These CommEvents handlers let another process or component open or create a project
            // here, or ask for the project's samples to be refreshed.
            CommEvents.Instance.OpenModalProjectEvent += OnOpenModalProject;
            CommEvents.Instance.NewModalProjectEvent += OnNewModalProject;
            CommEvents.Instance.FilteredRecordingRemovedEvent += OnFilteredRecordingRemoved;

            // FeedUpdate drives the firmware and camera-licence checks and the power button's
            // visibility, all in Instance_FeedUpdate.
            ModalAnalysis.CameraSupport.FeedManager.Instance.FeedUpdate += new CameraEventHandler(Instance_FeedUpdate);

            // The default target for new projects until an open, an event or a hierarchy change
            // picks another container.
            Hierarchy_ModalNode = HC.GetDefaultUnassignedModalContainer(Hierarchy_Company);

        }

        /// <summary>
        /// Under Mono every other managed program reads by its runtime's process name, so a copy of
        /// this program is told by the program that its command line runs (the first argument
        /// after the runtime's options).
        /// </summary>
        private static bool OtherMonoCopyRunning()
        {
            // Off Mono this always returns false, because the name-based count in the constructor
            // already finds other copies there.
            if (Type.GetType("Mono.Runtime") == null)
                return false;
            // Only the file name of this assembly is compared, so a copy started from another
            // folder still counts as a match.
            string program = Path.GetFileName(typeof(MainModalForm).Assembly.Location);
            int self = Process.GetCurrentProcess().Id;
            return Process.GetProcesses().Any(p =>
            {
                try
                {
                    // /proc/<pid>/cmdline holds NUL-separated arguments. Skip(1) drops the runtime
                    // executable, and the first later argument without a leading "-" is the
                    // program path. For "mono --debug App.exe x" that gives "App.exe".
                    string run = File.ReadAllText("/proc/" + p.Id + "/cmdline").Split('\0').Skip(1).FirstOrDefault(a => !a.StartsWith("-"));
                    // Excludes this process. The comparison ignores case, so "app.EXE" matches
                    // "App.exe".
                    return p.Id != self && run != null && string.Equals(Path.GetFileName(run), program, StringComparison.OrdinalIgnoreCase);
                }
                catch (Exception)
                {
                    // A process whose cmdline cannot be read, for example one that has exited or
                    // is not readable, simply counts as no match.
                    return false;
                }
            });
        }

        /// <summary>
        /// Has an event-handler signature so it can be attached to an event. It does nothing unless
        /// a project is open and its acquisition is complete.
        /// </summary>
        protected void ForceRecalculation(object sender, EventArgs e)
        {
            if (_currentProject != null && _currentProject.AcquisitionComplete)
            {
                ShowProgressPanel("MainModalForm.ForceRecalculation");

                foreach (MeasurementLocationStruct measLoc in _currentProject.ModalTemplate.MeasurementLocations)
                {
                    if (measLoc.ItemType == ItemType.eMeasurementLocation)
                    {
                         // Each plain measurement location is queued as a channel reassignment,
                         // which makes the following call recompute all of them. Locations of any
                         // other ItemType are skipped.
                         MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(measLoc, enMeasLocChangeType.mlactChanReassigned)); 

                    }
                }
                // Processes everything queued above for the current project. The progress overlay,
                // keyed by this method's name, is up for the whole loop and this call.
                ModalDisplacement.ProcessChangedMeasurementLocations(_currentProject);

                CloseProgressPanel("MainModalForm.ForceRecalculation");
            }
        }

        protected void DoAlignDataSets(object sender, EventArgs e)
        {
            if (_currentProject != null && _currentProject.AcquisitionComplete)
            {
                ShowProgressPanel("MainModalForm.DoAlignDataSets");
                // Realigns the samples of a project whose acquisition is complete, with the
                // overlay shown for the duration under this method's own key.
                _currentProject.AlignDataSamples(true);
                CloseProgressPanel("MainModalForm.DoAlignDataSets");
            }
        }

        private void OnFilteredRecordingRemoved()
        {
            if (Hierarchy_ModalProject != null)
            {
                // Reloads the project's samples from the hierarchy, then announces the change by
                // the project's id so listeners can refresh.
                Hierarchy_ModalProject.PullSamples();
                CommEvents.Instance.NotifyHierarchyChanged(Hierarchy_ModalProject.Id);
            }
        }

        /// <summary>
        /// Handler for CommEvents.OpenModalProjectEvent. UI work goes through Invoke, so it works
        /// whatever thread raises the event.
        /// </summary>
        public void OnOpenModalProject(Guid context)
        {

            Hierarchy_ModalProject = Hierarchy.ModalProject.FindModalProjectFromGuid(context, Hierarchy_Company);
            // Nothing happens when the hierarchy entry's file is missing.
            if (Hierarchy_ModalProject.FileExists == true)
            {
                if (Hierarchy_ModalProject.Parent != null)
                {
                    Hierarchy_ModalNode = Hierarchy_ModalProject.Parent;
                    // Invoke runs the Configure pane refresh on the form's thread and waits for it
                    // to finish.
                    this.Invoke(new Action(() => {

                        _contentConfigure.UpdateHierarchyInfo();
                    }));
                }
                // The path is always stored. If the window is not visible yet, MainModalForm_Shown
                // opens it later from _launchProjectFile.
                _launchProjectFile = Hierarchy_ModalProject.LinkPath;
                if (this.Visible == true)
                {
                    this.Invoke(new Action(() => { OpenProjectByName(_launchProjectFile); }));
                }
            }
        }

        /// <summary>
        /// Handler for CommEvents.NewModalProjectEvent. It picks the hierarchy parent, then creates
        /// the project on the form's thread.
        /// </summary>
        public void OnNewModalProject(Guid parentGuid, QUAVIREX.Modal.Structs.InputMode projectType)
        {
            // Set target location for new project just like other App
            Hierarchy.IItem parent = Hierarchy.ModalContainer.FindFromId(parentGuid, Hierarchy_Company);

            // An unknown parent id falls back to the unassigned modal container of the company's
            // database.
            if (parent == null)
                parent = Hierarchy.UnassignedModalContainer.GetContainer(Hierarchy.Root.GetRoot(Hierarchy_Company.DatabaseID));

            // Only a parent of type Modal becomes the target node. Any other parent leaves
            // Hierarchy_ModalNode unchanged.
            if ((parent != null) && (parent.Type == Hierarchy.enItemType.Modal))
            {
                Hierarchy_ModalNode = parent;
                this.Invoke(new Action(() =>
                {
                    _contentConfigure.UpdateHierarchyInfo();
                }));
            }
            // Create new modal project
            _newProjectInputMode = projectType;
            // BaseCreateNewProject shows a naming dialog, so it runs through Invoke on the form's
            // thread, followed by the move to the Configure state.
            this.Invoke(new Action(() => {
                BaseCreateNewProject(projectType);
                AppControl.Instance.NotifyStateChanged(AppState.Configure);
            }));
        }

        public LorraRex.QUAVIREX_log Logger => _logger;

        /// <summary>
        /// Lets AppControl show or hide the shared overlay through the same caller-keyed counting
        /// that ShowProgressPanel and CloseProgressPanel use.
        /// </summary>
        private void OnEnableSpinner(bool enabled, string caller)
        {
            if (enabled)
            {
                ShowProgressPanel(caller);
            }
            else
            {
                CloseProgressPanel(caller);
            }
        }

        /// <summary>
        /// Every ShowProgressPanel must be paired with a CloseProgressPanel that uses the same
        /// caller string.
        /// </summary>
        public void ShowProgressPanel(string caller)
        {
            // Dictionary.Add throws ArgumentException for a key that is already present, so a
            // caller name must be closed before it is shown again.
            _progPnlStatus.Add(caller, DateTime.Now);
            if (_progressHandle == null)
            {
                // Only the first active caller creates the overlay. It covers panelContent only,
                // leaving the menu and action panel visible.
                _progressHandle = SplashScreenManager.ShowOverlayForm(panelContent);
            }
        }

        public void CloseProgressPanel(string caller)
        {
            // A caller name that is not registered is ignored, so an unmatched close does not hide
            // an overlay that someone else still needs.
            if (_progPnlStatus.TryGetValue(caller, out DateTime entryTime))
            {
                _progPnlStatus.Remove(caller);
                // Example: A shows, then B shows, giving one overlay. Closing A leaves it up with
                // a count of 1; closing B brings the count to 0 and removes it.
                if ((_progPnlStatus.Count <= 0) && (_progressHandle != null))
                {
                    SplashScreenManager.CloseOverlayForm(_progressHandle);
                    _progressHandle = null;
                }
            }
        }

        /// <summary>
        /// Maps each AppState to which action buttons, the menu and the Export item are enabled.
        /// States not listed leave the controls as they are.
        /// </summary>
        private void AppStateChanged(AppState state)
        {
            switch (state)
            {
                case AppState.CloseProject:
                    Enabled = true;
                    buttonConfigure.Enabled = false;
                    buttonAcquire.Enabled = false;
                    buttonStability.Enabled = false;
                    buttonAnalyze.Enabled = false;
                    menuStrip.Enabled = true;
                    exportToolStripMenuItem.Enabled = false;
                    break;

                case AppState.Configure:
                    Enabled = true;
                    buttonConfigure.Enabled = true;
                    buttonAcquire.Enabled = true;
                    buttonStability.Enabled = false;
                    buttonAnalyze.Enabled = false;
                    menuStrip.Enabled = true;
                    exportToolStripMenuItem.Enabled = false;
                    break;

                case AppState.Acquire:
                    Enabled = true;
                    buttonConfigure.Enabled = false;
                    buttonAcquire.Enabled = true;
                    buttonStability.Enabled = false;
                    buttonAnalyze.Enabled = false;
                    menuStrip.Enabled = false;
                    exportToolStripMenuItem.Enabled = false;
                    break;

                case AppState.Analyze:
                    Enabled = true;
                    buttonConfigure.Enabled = true;
                    buttonAcquire.Enabled = true;
                    buttonStability.Enabled = true;
                    buttonAnalyze.Enabled = true;
                    menuStrip.Enabled = true;
                    exportToolStripMenuItem.Enabled = true;
                    break;

                // Export disables the whole form. exportToolStripMenuItem is not touched here, so
                // it keeps the value set by the previous state.
                case AppState.Export:
                    Enabled = false;
                    buttonConfigure.Enabled = false;
                    buttonAcquire.Enabled = false;
                    buttonStability.Enabled = false;
                    buttonAnalyze.Enabled = false;
                    menuStrip.Enabled = false;
                    break;
                 default:
                    //No action required for some cases
                    break;
            }
        }

        public static string AppId => QUAVIREX.Shared.Controls.Properties.Resources.ID_ModalAnalysis;

        /// <summary>
        /// Tears down and rebuilds all four panes before a different project is loaded. The current
        /// pane's Cleanup runs first, so the old project's resources are released before the panes
        /// are disposed.
        /// </summary>
        private void Reload()
        {
            // Get rid of old modal project if present
            _currentContentPane.Cleanup();

            // Unload all content panes
            if (_contentConfigure != null)
            {
                this.Controls.Remove(_contentConfigure);
                _contentConfigure.Dispose();
                _contentConfigure = null;
            }

            // Reload fresh images
            _contentConfigure = new Content_Configure(_logger, this, _appSettingsShared, _appSettingsModal);
            _contentConfigure.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(_contentConfigure);

            // Unload all content panes
            if (_contentAcquire != null)
            {
                this.Controls.Remove(_contentAcquire);
                _contentAcquire.Dispose();
                _contentAcquire = null;
            }

            _contentAcquire = new Content_Acquire(_logger, this, _appSettingsShared, _appSettingsModal);
            _contentAcquire.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(_contentAcquire);

            // Unload all content panes
            if (_contentStability != null)
            {
                this.Controls.Remove(_contentStability);
                _contentStability.Cleanup();
                _contentStability.Dispose();
                _contentStability = null;
            }

            _contentStability = new Content_Stability(_logger, this);
            _contentStability.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(_contentStability);

            // Unload all content panes
            if (_contentAnalyze != null)
            {
                this.Controls.Remove(_contentAnalyze);
                _contentAnalyze.Cleanup();
                _contentAnalyze.Dispose();
                _contentAnalyze = null;
            }

            _contentAnalyze = new Content_Analyze(_logger, this);
            _contentAnalyze.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(_contentAnalyze);

            // CompactOnce applies to the next blocking full collection and then resets itself. The
            // GC.Collect right after it compacts the large object heap while the old panes' memory
            // is free.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
        }

        /// <summary>
        /// LoadStoredPrefs must come first: FeedManager.Initialize and the pane constructors all
        /// take the settings objects, which are null before that call.
        /// </summary>
        private void MainModalForm_Load(object sender, EventArgs e)
        {
            // Load preferences
            LoadStoredPrefs();

            // Setup cameras
           ModalAnalysis.CameraSupport.FeedManager.Instance.Initialize(_logger, this, _appSettingsModal, _appSettingsShared);

            // Load all content panes
            _contentConfigure = new Content_Configure(_logger, this, _appSettingsShared, _appSettingsModal);
            _contentConfigure.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(_contentConfigure);

            _contentAcquire = new Content_Acquire(_logger, this, _appSettingsShared, _appSettingsModal);
            _contentAcquire.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(_contentAcquire);

            _contentStability = new Content_Stability(_logger, this);
            _contentStability.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(_contentStability);

            _contentAnalyze = new Content_Analyze(_logger, this);
            _contentAnalyze.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(_contentAnalyze);

            _currentActionType = enPrimaryActionType.Undefined;

            // At load the power button appears only for the Fastec-type feed. Instance_FeedUpdate
            // later recomputes it to include the MA camera.
            buttonPowerDown.Visible = FeedManager.Instance.IsFastecCameraActive;
            buttonPowerDown.Enabled = FeedManager.Instance.IsFastecCameraActive;
        }


        /// <summary>
        /// The current pane may veto closing. If it does not, the open project is saved and then
        /// the preferences are written.
        /// </summary>
        private void MainModalForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Starts from not-cancelled, so whether the close is cancelled depends only on the
            // pane's answer below.
            if (e.Cancel == true)
                e.Cancel = false;

            // Allow current panel to do any cleanup necessary
            if (_currentContentPane != null && !_currentContentPane.ChangingContext(true))
            {
                // ChangingContext(true) returning false keeps the window open, and nothing is
                // saved in that case.
                e.Cancel = true;
                return;
            }
            if (_currentProject != null)
                _currentProject.Save(this);

            SavePreferences();
        }

        /// <summary>
        /// Writes window placement, recent projects and version into the modal settings and the
        /// version into the shared settings, then unloads the licence. UpdateContentPane and
        /// VerifyCamFW call it as well as closing.
        /// </summary>
        private void SavePreferences()
        {
            if (_appSettingsModal != null)
            {
                _appSettingsModal.SoftwareVersion = _currentVersion.ToString();
                // Size and location are taken only in the Normal state, so a maximised window
                // keeps its restored bounds for the next start.
                if (this.WindowState == FormWindowState.Normal)
                {
                    _appSettingsModal.WindowSize = this.Size;
                    _appSettingsModal.WindowLocation = this.Location;
                }
                // A minimised window does not overwrite the stored state, so the next launch comes
                // back as Normal or Maximised, whichever was last stored.
                if (this.WindowState != FormWindowState.Minimized)
                {
                    _appSettingsModal.WindowState = this.WindowState;
                }

                // The stored list is rebuilt from scratch on every save, and paths whose file no
                // longer exists are dropped.
                _appSettingsModal.RecentProjectNames.Clear();

                foreach (String project in _listRecentProjects)
                {
                    if ((!string.IsNullOrEmpty(project)) && (File.Exists(project)))
                        _appSettingsModal.RecentProjectNames.Add(project);
                }

                _appSettingIOModal.Save(_appSettingsModal);

                // The shared settings are saved only inside the modal-settings branch, so they are
                // not written while _appSettingsModal is null.
                if (_appSettingsShared != null)
                {
                    _appSettingsShared.SoftwareVersion = _currentVersion.ToString();
                    _appSettingIOShared.Save(_appSettingsShared);
                }

            }
            if (_licenseManager != null)
            {
                _licenseManager.UnloadLicense();
            }

        }

        /// <summary>
        /// Runs after Load once the window is first displayed. The order is the installation check,
        /// the agreement dialog, licensing, then opening any pending or requested project.
        /// </summary>
        private void MainModalForm_Shown(object sender, EventArgs e)
        {
            try
            {
                // Touching the DaqHardware singleton here makes its dependencies load. Any
                // exception is treated as an incomplete installation and the window is closed.
                DaqHardware.Instance.Dispose();
            }
            catch
            {
                MessageBox.Show("The installation of this application is not complete.  Please reinstall using the installer.", "Incomplete Installation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }

            // The agreement dialog is shown until the user accepts it with the don't-show-again
            // option set.
            if (_appSettingsShared.DontShowEula == false)
            {
                EULADlg eulaDlg = new EULADlg(enApplication.eModal, false);
                DialogResult res = eulaDlg.ShowDialog();
                bool eulaAccepted = false;
                bool dontShowAgain = false;

                // Only an OK result reads the acceptance flags. Any other result leaves
                // eulaAccepted false, and the window closes.
                if (res == DialogResult.OK)
                {
                    eulaDlg.GetEulaAccepted(out eulaAccepted, out dontShowAgain);
                }

                if (eulaAccepted == false)
                {
                    this.Close();
                    return;
                }
                else
                {
                    // The choice is written to disk immediately instead of waiting for the save on
                    // close.
                    if (dontShowAgain == true)
                    {
                        _appSettingsShared.DontShowEula = true;

                        // Make sure we don't prompt again
                        _appSettingIOShared.Save(_appSettingsShared);
                    }
                }
            }

            // Verify Licensing; a refused licence has closed the window
            ManageLicense(true);
            // ManageLicense closes the form when licensing fails, so the rest of startup stops
            // once the form is disposed.
            if (IsDisposed)
            {
                return;
            }

            // Stereo support for the feeds is decided from the licence, which is why this only
            // happens after licensing has passed.
            ModalAnalysis.CameraSupport.FeedManager.Instance.StereoLicensed = _licenseManager.IrisMStereoEnabled();

            // Check for command-line launch project
            if (_launchProjectFile != null)
            {
                // Opens the command-line project, or a path stored by OnOpenModalProject before
                // the window became visible.
                OpenProjectByName(_launchProjectFile);
            }

            // A new-project request that arrived before the window was shown is carried out here,
            // with the input mode it asked for.
            if (AppControl.Instance.CurrentAppState == AppState.NewProject)
            {
                BaseCreateNewProject(_newProjectInputMode);
            }
        }


        public IModalContentPane CurrentContentPane => _currentContentPane;

        /// <summary>
        /// Lets a pane ask to move to another pane. The current pane can refuse through
        /// ChangingContext(false), and in that case false is returned and nothing changes.
        /// </summary>
        public bool RequestContentPane(enPrimaryActionType type)
        {
            // Check for any pending changes, etc
            if (_currentContentPane.ChangingContext(false))
            {
                // Switch to appropriate panel
                UpdateContentPane(type, false);

                // Refresh action panel
                this.Update();
                return true;
            }
            // False means the current pane refused to give up focus.
            return false;
        }

        public bool NoCamConnect => _noCamConnect;

        /// <summary>
        /// Like RequestContentPane but always moves to Configure. It can also open the camera
        /// configuration straight away.
        /// </summary>
        public bool RequestConfigurePane(bool reconfigCameras)
        {
            // Check for any pending changes, etc
            if (_currentContentPane.ChangingContext(false))
            {
                // Switch to appropriate panel
                _noCamConnect = true;
                // NoCamConnect reads true only while this switch and the Configure pane's
                // LoadProject run, then it is reset to false.
                UpdateContentPane(enPrimaryActionType.Configure, false);

                // Refresh action panel
                this.Update();
                _noCamConnect = false;

                // The cast holds because the switch above has just made the Configure pane
                // current.
                if (reconfigCameras == true)
                {
                    ((Content_Configure)_currentContentPane).buttonCamConfig_Click(null, null);
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Makes the pane for type current, loads the current project into it and highlights its
        /// button. Without force, asking for the type already shown does nothing.
        /// </summary>
        private void UpdateContentPane(enPrimaryActionType type, bool force = false)
        {
            // Callers pass force after a project swap, so the same pane is reloaded with the new
            // project even when its type is unchanged.
            if (!force && (type == _currentActionType))
                return;

            // Save preferences
            SavePreferences();

            // Preferences are saved before the switch, and the new type is recorded before the
            // pane changes.
            _currentActionType = type;

            // Clear panel
            panelContent.Controls.Clear();

            Button selButton = null;
            switch (type)
            {
                case enPrimaryActionType.Configure:
                    _currentContentPane = _contentConfigure;
                    selButton = buttonConfigure;
                    break;

                case enPrimaryActionType.Acquire:
                    _currentContentPane = _contentAcquire;
                    selButton = buttonAcquire;
                    break;

                case enPrimaryActionType.Stability:
                    _currentContentPane = _contentStability;
                    selButton = buttonStability;
                    break;

                case enPrimaryActionType.Analyze:
                    _currentContentPane = _contentAnalyze;
                    selButton = buttonAnalyze;
                    break;
                default:
                    //No action required for some cases
                    break;
            }

            // Clear above only detaches the previous pane without disposing it, so panes keep
            // their state between switches.
            panelContent.Controls.Add(_currentContentPane as System.Windows.Forms.UserControl);

            // LoadProject receives whatever _currentProject holds at this moment, null included.
            _currentContentPane.LoadProject(_currentProject);

            // Buttons are repainted at once with Update so the highlight shows before any long
            // work that follows on the UI thread.
            UpdateButtonState(selButton);

            selButton.Invalidate();
            selButton.Update();
            panelAction.Invalidate();
            panelAction.Update();
        }

        private void buttonConfigure_MouseUp(object sender, MouseEventArgs e)
        {

        }

        private void buttonAcquire_MouseUp(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// While no pane has been chosen these buttons do nothing, and a pane that refuses
        /// ChangingContext keeps focus.
        /// </summary>
        private void buttonConfigure_Click(object sender, EventArgs e)
        {
            // Check for any pending changes, etc
            if ((_currentContentPane == null) || (!_currentContentPane.ChangingContext(false)))
                return;

            UpdateContentPane(enPrimaryActionType.Configure);
        }

        private void buttonAcquire_Click(object sender, EventArgs e)
        {
            // Check for any pending changes, etc
            if ((_currentContentPane == null) || (!_currentContentPane.ChangingContext(false)))
                return;

            UpdateContentPane(enPrimaryActionType.Acquire);
        }

        /// <summary>
        /// Stability has an extra early exit when its pane is already current, so its
        /// ChangingContext is not asked again.
        /// </summary>
        private void buttonStability_Click(object sender, EventArgs e)
        {
            // No action if we're already showing the stability panel
            if (_currentContentPane is Content_Stability)
                return;

            // Check for any pending changes, etc
            if ((_currentContentPane == null) || (!_currentContentPane.ChangingContext(false)))
                return;

            UpdateContentPane(enPrimaryActionType.Stability);
        }

        private void buttonAnalyze_Click(object sender, EventArgs e)
        {
            // Check for any pending changes, etc
            if ((_currentContentPane == null) || (!_currentContentPane.ChangingContext(false)))
                return;

            UpdateContentPane(enPrimaryActionType.Analyze);
        }

        /// <summary>
        /// A null button leaves the highlight as it was. Otherwise all four buttons go white and
        /// the chosen one gets SELECTED_COLOR.
        /// </summary>
        private void UpdateButtonState(Button selButton)
        {
            if (selButton == null)
            {
                return;
            }

            buttonConfigure.BackColor = Color.White;
            buttonAcquire.BackColor = Color.White;
            buttonStability.BackColor = Color.White;
            buttonAnalyze.BackColor = Color.White;

            selButton.BackColor = SELECTED_COLOR;
        }

        /// <summary>
        /// Public so panes can ask for the action panel to be repainted straight away.
        /// </summary>
        public void RefreshActionPanel()
        {
            panelAction.Invalidate();
            panelAction.Update();
        }

        /// <summary>
        /// The three New Project menu items differ only in the InputMode they pass to
        /// BaseCreateNewProject.
        /// </summary>
        private void impactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Impact
            BaseCreateNewProject(InputMode.Impact);
        }

        private void shakerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shaker
            BaseCreateNewProject(InputMode.Shaker);
        }

        private void operationalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Operational
            BaseCreateNewProject(InputMode.Operational);
        }

        /// <summary>
        /// Asks for a name, builds a template with default values, saves any current project and
        /// rebuilds the panes, then creates, saves and registers the new project and shows the
        /// Configure pane. A cancelled name dialog changes nothing except refreshing the title.
        /// </summary>
        private void BaseCreateNewProject(InputMode inputMode)
        {
            string targetFile;
            if (GetNewProjectName(out targetFile) == true)
            {
                ModalTemplate ait = new ModalTemplate();

                // Get Default values
                int lineFreq;
                // Only the 60 Hz setting gives 60; every other value of DefaultLineFrequency gives
                // 50.
                if (_appSettingsShared.DefaultLineFrequency == enDefaultLineFreq.eLineFreq60Hz)
                {
                    lineFreq = 60;
                }
                else
                {
                    lineFreq = 50;
                }
                ait.SetDefaults(inputMode, _appSettingsModal.UnitSystem, lineFreq);


                // The old project is saved before the panes are rebuilt, and its ProjectSaved
                // handler is removed so it no longer updates the title.
                if (_currentProject != null)
                {
                    // Save the current project
                    _currentProject.Save(this);

                    // On new project opening, remove any old images
                    Reload();

                    _currentProject.ProjectSaved -= _currentProject_ProjectSaved;
                }

                // The template built above goes into the new project struct under the chosen path.
                _currentProject = new ModalProjectStruct(targetFile, ait, _appSettingsModal, _logger);

                _currentProject.ProjectSaved += _currentProject_ProjectSaved;

                // Just saving the project should create the content
                _currentProject.Save(null);

                // With no container node the project is added directly under the company.
                // Otherwise the node is cast to ModalContainer, so the node must be one.
                if (Hierarchy_ModalNode == null)
                {
                    Hierarchy_ModalProject = Hierarchy.ModalProject.AddModalProject(Hierarchy_Company, _currentProject.FileName, Guid.NewGuid());
                }
                else
                {
                    Hierarchy_ModalProject = ((Hierarchy.ModalContainer)Hierarchy_ModalNode).AddModalProject(_currentProject.FileName, Guid.NewGuid(), true);
                }

                // The hierarchy change is announced by the container's id when there is one, and
                // by the new project's id otherwise.
                if (Hierarchy_ModalNode != null)
                {
                    CommEvents.Instance.NotifyHierarchyChanged(Hierarchy_ModalNode.Id);
                }
                else
                {
                    Hierarchy.IItem acqContainer = Hierarchy.UnassignedJobContainer.GetContainer(Hierarchy.Root.GetRoot(Hierarchy_Company.DatabaseID));
                    CommEvents.Instance.NotifyHierarchyChanged(Hierarchy_ModalProject.Id);
                }

                // Runs on the Configure pane that Reload just built, so it shows the new project's
                // hierarchy location.
                _contentConfigure.UpdateHierarchyInfo();

                AddRecentProject(targetFile);

                // The state change enables Configure and Acquire, and the forced switch reloads
                // Configure even when it was already showing.
                AppControl.Instance.NotifyStateChanged(AppState.Configure);
                UpdateContentPane(enPrimaryActionType.Configure, true);
            }

            // Runs on both the create and the cancel path, so the title and the save menu items
            // match whether a project is open.
            UpdateApplicationTitle();
        }

        private void _currentProject_ProjectSaved(object sender)
        {
            //Has to be called when project gets saved
            UpdateApplicationTitle();
        }

        /// <summary>
        /// Returns true with a full path inside the project directory when the dialog is accepted.
        /// On cancel it returns false with an empty string.
        /// </summary>
        private bool GetNewProjectName(out string strFilename)
        {
            strFilename = string.Empty;
            string strCurProject = string.Empty;

            if (_currentProject != null)
            {
                strCurProject = Path.GetFileNameWithoutExtension(_currentProject.FileName);
            }

            NewProjectDlg prjDlg = new NewProjectDlg(strCurProject, _appSettingsModal.ModalProjectDirectory);

            if (prjDlg.ShowDialog() == DialogResult.OK)
            {
                string strFile = prjDlg.GetSpecifiedName();

                // The extension test ignores case. "Pump" becomes "Pump.mdl", while "Pump.MDL" is
                // left as it is.
                if (!strFile.EndsWith(".mdl", StringComparison.OrdinalIgnoreCase))
                    strFile += ".mdl";

                // Every new project is placed in ModalProjectDirectory, whatever folder the
                // current project is in.
                strFilename = Path.Combine(_appSettingsModal.ModalProjectDirectory, strFile);

                return true;
            }
            return false;

        }

        /// <summary>
        /// The menu item is enabled only while a project is open (see UpdateApplicationTitle), and
        /// the null test covers any other path.
        /// </summary>
        private void saveCurrentProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_currentProject != null)
            {
                _currentProject.Save(null);
            }
        }

        /// <summary>
        /// Has an effect only after Load has built the Configure pane.
        /// </summary>
        public void EnableAutoAcquire()
        {
            if (_contentConfigure != null)
                _contentConfigure.AutoAcquireMode = true;
        }

        /// <summary>
        /// Copies the current project under a new name, drops its acquired data and optical triax
        /// data, and makes the copy current with activatePanel shown.
        /// </summary>
        public void CloneProject(enPrimaryActionType activatePanel)
        {
            ModalProjectStruct project = CloneProjectFile(out string clonedFileName);

            if (project != null)
            {
                // Need to make sure we disable acquire/analysis to allow user to make changes and force recalc
                project.AcquisitionComplete = false;

                // Lost data upon clone
                project.ModalTemplate.ModalDataContainer.Clear();

                // Only plain measurement locations have their optical triaxes cleared.
                foreach (MeasurementLocationStruct measLoc in project.MeasurementLocations)
                {
                    if (measLoc.ItemType == ItemType.eMeasurementLocation)
                    {
                        measLoc.OpticalTriaxes.Clear();
                    }
                }

                // The ProjectSaved subscription moves from the old project to the clone, so the
                // title follows saves of the clone only.
                if (_currentProject != null)
                    _currentProject.ProjectSaved -= _currentProject_ProjectSaved;

                _currentProject = project;

                _currentProject.ProjectSaved += _currentProject_ProjectSaved;

                _currentProject.Save(null);

                // The clone is still opened when the calculation versions differ; the user only
                // gets a warning.
                if (_currentProject.ModalTemplate.CalculationVersion != ModalProjectStruct.CurrentCalculationVersion)
                {
                    string caption = "Unexpected Modal Calculation Version";
                    MessageBox.Show("Project Version: " + _currentProject.ModalTemplate.CalculationVersion +
                        "\nCurrent Version: " + ModalProjectStruct.CurrentCalculationVersion, caption,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                AddRecentProject(clonedFileName);

                // Forced, so the chosen pane reloads with the clone even if it is already showing.
                UpdateContentPane(activatePanel, true);

                UpdateApplicationTitle();
            }
        }

        /// <summary>
        /// Requires an open project. It saves that project first, so the template copied from its
        /// file holds the latest in-memory edits.
        /// </summary>
        private ModalProjectStruct CloneProjectFile(out string filename)
        {
            filename = null;
            ProjectSaveAsDlg dlg = new ProjectSaveAsDlg(Path.GetFileNameWithoutExtension(_currentProject.FileName), _appSettingsModal.ModalProjectDirectory);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                _currentProject.Save(null);

                string strFile = dlg.GetSpecifiedName();

                if (!strFile.EndsWith(".mdl", StringComparison.OrdinalIgnoreCase))
                    strFile += ".mdl";

                filename = Path.Combine(_appSettingsModal.ModalProjectDirectory, strFile);

                // The template is read back from the saved file, not taken from memory, and given
                // to a new struct at the target path.
                ModalTemplate aitNew = ModalProjectStruct.CopyModalTemplate(_currentProject.FileName);
                return new ModalProjectStruct(filename, aitNew, _appSettingsModal, _logger);

            }
            return null;
        }

        /// <summary>
        /// Renames the open project's file and folder in place. It returns the renamed project,
        /// null when cancelled or blocked by a check, or the unchanged current project after a
        /// failure.
        /// </summary>
        private ModalProjectStruct RenameProject(out string newFileName)
        {
            newFileName = null;
            string newDirName = null;
            ModalProjectStruct result = null;

            string currentProjectName = Path.GetFileNameWithoutExtension(_currentProject.FileName);
            string currentProjectFolder = Path.GetDirectoryName(_currentProject.FileName);

            ProjectSaveAsDlg dlg = new ProjectSaveAsDlg(currentProjectName, _appSettingsModal.ModalProjectDirectory);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The previous state is kept so every exit path below can put it back after the
                // Export state has disabled the form.
                AppState state = AppControl.Instance.CurrentAppState;
                AppControl.Instance.NotifyStateChanged(AppState.Export);
                ShowProgressPanel("MainModalForm.RenameProject");
                // Raised before any check or file move, so listeners get the chance to let go of
                // image files first.
                AppControl.Instance.NotifyReleaseImageFiles();
                // The hierarchy entry is looked up by the old path now, because that path stops
                // matching once the rename finishes.
                Hierarchy.ModalProject project = Hierarchy.ModalProject.FindModalProjectFromPath(_currentProject.FileName);

                try
                {
                    _currentProject.Save(null);

                    string strFile = dlg.GetSpecifiedName();
                    // The folder name is the name as entered, without extension. Example: in C:\P,
                    // "B" gives folder C:\P\B and file C:\P\B.mdl.
                    newDirName = Path.Combine(currentProjectFolder, strFile);

                    newFileName = strFile;
                    if (!strFile.EndsWith(".mdl", StringComparison.OrdinalIgnoreCase))
                        newFileName = strFile + ".mdl";

                    newFileName = Path.Combine(currentProjectFolder, newFileName);

                    // Each pre-check that fails shows a message, restores the saved state and
                    // closes the overlay before returning null.
                    if (File.Exists(newFileName))
                    {
                        MessageBox.Show(newFileName + " already exists. To prevent the loss of previous projects, this operation will not continue.", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        AppControl.Instance.NotifyStateChanged(state);
                        CloseProgressPanel("MainModalForm.RenameProject");
                        return null;
                    }

                    if (Directory.Exists(newDirName))
                    {
                        MessageBox.Show(newDirName + " already exists. To prevent the loss of previous projects, this operation will not continue.", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        AppControl.Instance.NotifyStateChanged(state);
                        CloseProgressPanel("MainModalForm.RenameProject");
                        return null;
                    }

                    // Scans only the top level of the recording folder.
                    if (Directory.Exists(_currentProject.RecordingDirectory))
                    {
                        foreach (var samplePath in Directory.GetFiles(_currentProject.RecordingDirectory))
                        {
                            // Only .quavirex recordings are checked. One in use elsewhere stops
                            // the rename.
                            if (Path.GetExtension(samplePath) == ".quavirex" && ImageAccess.ImageFileAccess.IsRecordingInUse(samplePath))
                            {
                                MessageBox.Show("Sample " + samplePath + " appears to be in use. To prevent loss of data, this operation will not continue.", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                AppControl.Instance.NotifyStateChanged(state);
                                CloseProgressPanel("MainModalForm.RenameProject");
                                return null;
                            }
                        }
                    }

                    // ModalHelpers.RenameProject also reports the old and new sample ids so the
                    // hierarchy can relink those samples.
                    result = ModalHelpers.RenameProject(_currentProject, newFileName, _appSettingsModal, _logger, out var oldIds, out var newIds);

                    Hierarchy.ModalProject.RenameSamples(oldIds, newIds);
                }
                catch (Exception)
                {
                    // On failure, any target folder or file that was already created is deleted,
                    // and the old project stays current.
                    MessageBox.Show("An error occured during the renaming process. The original project name will remain.", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (newDirName != null && Directory.Exists(newDirName))
                    {
                        Directory.Delete(newDirName, true);
                    }
                    if (newFileName != null && File.Exists(newFileName))
                    {
                        File.Delete(newFileName);
                    }
                    // The caller gets the unchanged project and its own path back, so it re-adds
                    // the same path to the recent list.
                    newFileName = _currentProject.FileName;
                    AppControl.Instance.NotifyStateChanged(state);
                    CloseProgressPanel("MainModalForm.RenameProject");
                    return _currentProject;
                }

                // On success the hierarchy entry is pointed at the new file, and the parent
                // container is announced so listeners refresh.
                project.LinkPath = result.FileName;
                project.Update();

                AppControl.Instance.NotifyStateChanged(state);
                if (project.Parent != null)
                {
                    CommEvents.Instance.NotifyHierarchyChanged(project.Parent.Id);
                }
                CloseProgressPanel("MainModalForm.RenameProject");
                return result;
            }
            return null;
        }

        /// <summary>
        /// A failed disk-space check stops the rename before any dialog appears.
        /// </summary>
        private void saveCurrentProjectAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DiskSpaceManager.PerformCheck_Rename(_currentProject.RecordingDirectory, _currentProject.FileName) == false) 
                return;

            // In the failure path RenameProject returns _currentProject itself. The
            // remove-then-add below then leaves exactly one ProjectSaved subscription on it.
            ModalProjectStruct result = RenameProject(out string filename);
            if (result != null)
            {
                if (_currentProject != null)
                    _currentProject.ProjectSaved -= _currentProject_ProjectSaved;

                _currentProject = result;

                _currentProject.ProjectSaved += _currentProject_ProjectSaved;

                _currentProject.Save(null);

                AddRecentProject(filename);

                // Reloads the pane that is showing, so it picks up the renamed project.
                UpdateContentPane(_currentActionType, true);

                UpdateApplicationTitle();
            }
        }

        private void openProjectFromFileSystem_Click(object sender, EventArgs e)
        {
            if (_ofd == null)
            {
                _ofd = new OpenFileDialog();
                _ofd.InitialDirectory = _appSettingsModal.ModalProjectDirectory;
                _ofd.Multiselect = false;
                // The description mentions only *.mdl, but the pattern matches both .vds and .mdl
                // files, and both go to OpenProjectByName.
                _ofd.Filter = "Modal Project Files (*.mdl) | *.vds; *.mdl";
            }

            // The dialog stays the same instance between calls.
            if (_ofd.ShowDialog(this) == DialogResult.OK)
            {
                // Open old or new mdl project
                string projectName = _ofd.FileName;

                OpenProjectByName(projectName);
            }
        }


        private void openProjectFromHierarchy_Click(object sender, EventArgs e)
        {
            ModalHierarchyBrowseDialog dlg = new ModalHierarchyBrowseDialog(Hierarchy_Company, Hierarchy_ModalNode, _appSettingsShared, true);

            dlg.SetSelectedItem(Hierarchy_ModalNode);

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                Hierarchy.IItem hItem = dlg.GetSelectedItem();

                // The dialog's selected item is cast to ModalProject, so a selection of any other
                // item type would throw here.
                OpenProjectByName(((Hierarchy.ModalProject)hItem).LinkPath);
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Application.Exit raises FormClosing, so the pane veto and the save in
            // MainModalForm_FormClosing still apply.
            Application.Exit();
        }

        private void viewHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The manual opens through the PDF file association; any failure only shows a
                // message. Mono's shell execute on Linux gives up on a document before it tries the
                // desktop's opener, so there the opener is started by name.
                string helpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HELP_FILE);
                if (LorraRex.PlatformHelper.IsLinux())
                    Process.Start("xdg-open", "\"" + helpFile + "\"");
                else
                    Process.Start(helpFile);
            }
            catch (Exception ex)
            {
                ex.ToString();
                MessageBox.Show("Problem loading help file.", "Help", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void manageLicenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LicenseInfoDlg dlg = new LicenseInfoDlg(_imageProvider, _licenseManager, this);
            dlg.ShowDialog();
        }

        private void viewLicenseAgreementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LicenseDlg dlg = new LicenseDlg(QUAVIREX.Shared.Controls.enApplication.eModal);
            dlg.ShowDialog();
        }

        private void aboutModalAnalysisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AppInfoDlg infoDlg = new AppInfoDlg(_imageProvider);
            infoDlg.ShowDialog();
        }

        /// <summary>
        /// Opens the unit and display dialog, flagging when the current project uses either of the
        /// two checked camera types. Accepted changes are pushed into the project and the panes.
        /// </summary>
        private void editSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool bIrisMA = false;

            if (_currentProject != null)
            {
                if (_currentProject.CameraType == CameraType.Iris_MA_Mono
                    || _currentProject.CameraType == CameraType.Iris_MA_Stereo)
                {
                    bIrisMA = true;
                }
            }

            UnitPrefernceDlg dlg = new UnitPrefernceDlg(_appSettingsModal, bIrisMA);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Nothing is recalculated unless the dialog reports a change and a project is
                // open.
                if ((dlg.UnitPreferencesChanged()) && (_currentProject != null))
                {
                    _currentProject.SetUnitPreferences(_appSettingsModal);

                    // Derived measurement data is recomputed only for a project whose acquisition
                    // is complete.
                    if (_currentProject.AcquisitionComplete)
                    {
                        _currentProject.CalculateAllDerivedMeasData();
                    }

                    // Inform each content pane of unit settings change
                    _contentAcquire.UnitPreferencesChanged();
                    // The Configure pane is not among the panes notified of the unit change.
                    _contentAnalyze.UnitPreferencesChanged();
                    _contentStability.UnitPreferencesChanged();

                    // The current pane is reloaded with the project unless it is the Analyze pane.
                    if ((_currentProject != null) && (!(_currentContentPane is Content_Analyze)))
                    {
                        _currentContentPane.LoadProject(_currentProject);
                    }
                }
            }
        }

        /// <summary>
        /// Loads both settings files, restores the recent list and the window placement, and
        /// attaches the shared-settings write callback. A file that fails to load leaves the
        /// defaults from the constructor in use.
        /// </summary>
        private void LoadStoredPrefs()
        {
            _appSettingsModal = new AppSettingsModal();

            IAppSettings app = _appSettingsModal;
            // Load works on a ref IAppSettings. On success the object it returns is cast back and
            // replaces the default instance.
            bool success = _appSettingIOModal.Load(ref app);
            if (success == true)
            {
                _appSettingsModal = (AppSettingsModal)app;
            }

            // Recent projects are restored only from a settings file that loaded.
            if (success == true)
            {
                for (int i = 0; i < _appSettingsModal.RecentProjectNames.Count; i++)
                {
                    string strRecentProj = (string)_appSettingsModal.RecentProjectNames[i];

                    if ((!string.IsNullOrEmpty(strRecentProj)) && (File.Exists(strRecentProj)))
                        _listRecentProjects.Add(strRecentProj);
                }

                UpdateRecentProjectMenuItems();
            }
            // The menu shows the option as the settings hold it, the defaults included.
            autoGenDerivedMeasToolStripMenuItem.Checked = _appSettingsModal.AutoGenerateDerivedMeasurements;

            _appSettingsShared = new AppSettingsShared();
            app = _appSettingsShared;
            success = _appSettingIOShared.Load(ref app);
            if (success == true)
            {
                _appSettingsShared = (AppSettingsShared)app;
            }
            // Lets the shared settings object trigger its own save through
            // OnWriteSharedPreferences.
            _appSettingsShared.SetWritePreferencesDelegate(new WritePreferencesDelegate(OnWriteSharedPreferences));

            // VerifyPosition returns a location based on the stored location and size. The stored
            // size is applied as it is.
            Point location = DisplayPosition.VerifyPosition(_appSettingsModal.WindowLocation, _appSettingsModal.WindowSize);
            this.Size = _appSettingsModal.WindowSize;
            this.Location = location;

            // Only Maximized is restored. A stored Normal state keeps the default WindowState.
            if (_appSettingsModal.WindowState == FormWindowState.Maximized)
            {
                this.WindowState = FormWindowState.Maximized;
            }
        }

        /// <summary>
        /// Writes the shared settings through their IO object when the settings ask for it.
        /// </summary>
        private void OnWriteSharedPreferences()
        {
            _appSettingIOShared.Save(_appSettingsShared);
        }

        /// <summary>
        /// These static accessors return the static fields as they are. Values are null until the
        /// constructor or LoadStoredPrefs has set them.
        /// </summary>
        public static ImageProvider GetImageProvider() => _imageProvider;

        public static LorraRex.QUAVIREX_log GetLogger() => _logger;

        public static List<Color> GetRoiColors() => _listROIClrs;

        public static AppSettingsModal GetAppSettingsModal() => _appSettingsModal;

        public static AppSettingsIO GetAppSettingsModalIO() => _appSettingIOModal;

        public static AppSettingsIO GetAppSettingsIOShared() => _appSettingIOShared;

        public static AppSettingsShared GetAppSettingsShared() => _appSettingsShared;

        /// <summary>
        /// Moves filename to the front of the list. Matching ignores case, and the list is trimmed
        /// to MAX_RECENT_PROJECTS before the menu is rebuilt.
        /// </summary>
        private void AddRecentProject(string filename)
        {
            List<int> itemInstances = new List<int>();

            // Every index whose path equals filename, ignoring case, is collected before any
            // removal.
            for (int itr = 0; itr < _listRecentProjects.Count; itr++)
            {
                string item = _listRecentProjects[itr];
                if (0 == String.Compare(_listRecentProjects[itr], filename, true)) itemInstances.Add(itr);
            }

            foreach (int itr in itemInstances)
            {
                _listRecentProjects.RemoveAt(itr);
            }

            // The newest entry always goes to index 0.
            _listRecentProjects.Insert(0, filename);

            // Keep preset list down to what fits in the menu
            if (_listRecentProjects.Count > MAX_RECENT_PROJECTS)
            {
                // Only one entry is dropped from the end. Example: with ten entries and a new
                // path, the list reaches eleven and the oldest is removed, leaving ten.
                _listRecentProjects.RemoveAt(_listRecentProjects.Count - 1);
            }

            UpdateRecentProjectMenuItems();
        }

        /// <summary>
        /// Rebuilds the Recent Projects submenu from the list, one item per path in list order.
        /// </summary>
        private void UpdateRecentProjectMenuItems()
        {
            recentProjectToolStripMenuItem.DropDownItems.Clear();

            foreach (String projectPath in _listRecentProjects)
            {
                ToolStripMenuItem recentSelection = new ToolStripMenuItem();
                recentSelection.Name = "recentProjectToolStripMenuItem";
                recentSelection.Size = new System.Drawing.Size(206, 22);
                // The menu shows only the file name while Tag keeps the full path, so two projects
                // with the same name in different folders show identical text.
                recentSelection.Text = Path.GetFileName(projectPath);
                recentSelection.Tag = projectPath;
                recentSelection.Click += new System.EventHandler(RecentProjectSelection_Click);
                recentProjectToolStripMenuItem.DropDownItems.Add(recentSelection);
            }
        }

        private void RecentProjectSelection_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem clickedItem = sender as ToolStripMenuItem;
            if (clickedItem == null) return;

            // The full path comes from Tag and is opened exactly like a path from the open dialog.
            String projectPath = clickedItem.Tag as String;

            OpenProjectByName(projectPath);
        }

        /// <summary>
        /// Removes one matching entry, ignoring case, and rebuilds the menu even when nothing
        /// matched.
        /// </summary>
        private void RemoveRecentProject(string filename)
        {
            int deleteInstance = -1;

            for (int itr = 0; itr < _listRecentProjects.Count; itr++)
            {
                string item = _listRecentProjects[itr];
                if (0 == String.Compare(_listRecentProjects[itr], filename, true))
                {
                    deleteInstance = itr;
                }
            }

            if (deleteInstance >= 0)
            {
                _listRecentProjects.RemoveAt(deleteInstance);
            }
            UpdateRecentProjectMenuItems();
        }

        /// <summary>
        /// Opens a project file directly.
        /// </summary>
        /// <param name="projectName"></param>
        private void OpenProjectByName(string projectName)
        {
            // An empty or null name does nothing. Otherwise the current pane must allow the switch
            // before anything is saved or changed.
            if (!string.IsNullOrEmpty(projectName))
            {
                if (_currentContentPane != null && !_currentContentPane.ChangingContext(false))
                {
                    return;
                }

                // A missing file shows an error and removes the path from the recent list, without
                // touching the current project.
                if (File.Exists(projectName))
                {
                    // Load up the new project prior to disposing of the old...
                    {
                        // See if a current project is present and if so save it
                        if (_currentProject != null)
                        {
                            // The old project is saved and the panes are rebuilt before the new
                            // file is read. Every later abandon therefore leaves no project open.
                            _currentProject.Save(null);

                            // On new project opening, remove any old images
                            this.Invoke(new Action(() => { Reload(); }));
                        }


                        FileInfo fi = new FileInfo(projectName);
                        // Files under 500 bytes are rejected as invalid project files. Example: a
                        // 300-byte .mdl shows an error and is dropped from the recent list.
                        if (fi.Length < 500)
                        {
                            if (_currentProject != null)
                                _currentProject.ProjectSaved -= _currentProject_ProjectSaved;
                            _currentProject = null;
                            string message = Resources.ID_InvalidProjectFile;
                            string caption = Resources.ID_FileOpenError;
                            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            RemoveRecentProject(projectName);
                            return;
                        }

                        try
                        {
                            // Reading the file happens in the struct constructor. Any exception
                            // from it is reported as an unreadable file and leaves no project
                            // open.
                            _currentProject = new ModalProjectStruct(projectName, _appSettingsModal, _logger, true);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Unable to read project file",
                                "Project Open Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);

                            if (_currentProject != null)
                                _currentProject.ProjectSaved -= _currentProject_ProjectSaved;
                            _currentProject = null;
                            return;
                        }

                        _currentProject.ProjectSaved += _currentProject_ProjectSaved;

                        UpdateApplicationTitle();

                        // The hierarchy entry is found by path and its parent becomes the
                        // container node, so the result is dereferenced without a null test.
                        Hierarchy_ModalProject = Hierarchy.ModalProject.FindModalProjectFromPath(projectName);

                        Hierarchy_ModalNode = Hierarchy_ModalProject.Parent;

                        _contentConfigure.UpdateHierarchyInfo();

                        if (_currentProject.ModalTemplate.MeasurementLocations != null)
                        {
                            // Removes every location whose ItemType is greater than
                            // eMeasurementLocation. The decrement re-checks the index that the
                            // removal shifted down. Example: for [plain, mirror, plain], index 1
                            // is removed and index 1 is checked again, now the last plain item.
                            for (int i = 0; i < _currentProject.ModalTemplate.MeasurementLocations.Count; i++)
                            {
                                MeasurementLocationStruct measLoc = _currentProject.ModalTemplate.MeasurementLocations[i];
                                // Need to get rid of mirror items that will bother Analsis
                                if (measLoc.ItemType > ItemType.eMeasurementLocation)
                                {
                                    _currentProject.ModalTemplate.MeasurementLocations.Remove(measLoc);
                                    i--;
                                }
                            }
                        }

                        string localVersion, templateVersion;
                        // A template version mismatch is reported as a warning only; loading
                        // carries on.
                        if (!_currentProject.CheckTemplateVersion(out localVersion, out templateVersion))
                        {
                            string caption = "Incompatible Modal Template Version";
                            MessageBox.Show("Local Version: " + localVersion + "\nTemplate Version: " + templateVersion, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        // A project that says it has stored data but whose recording folder is
                        // missing is abandoned.
                        if ((_currentProject.HasStoredData == true) &&
                            (System.IO.Directory.Exists(_currentProject.RecordingDirectory) == false))
                        {
                            string caption = "Project Data Not Found";
                            MessageBox.Show("Invalid Project.  Data files could not be located.", caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            _currentProject.ProjectSaved -= _currentProject_ProjectSaved;
                            _currentProject = null;

                            return;
                        }

                        //Ensure all available HS data is present after an open of a project 
                        _currentProject.ValidateDerivedMeasData();

                        // An older calculation version asks before any data is changed. Answering
                        // No abandons the open.
                        if (_currentProject.ModalTemplate.CalculationVersion < ModalProjectStruct.CurrentCalculationVersion)
                        {
                            // Ask the user before making changes to data
                            string message = "Data from this project must be updated using the latest version of calculations. The update may take a long time.  Do you wish to continue?";
                            if (MessageBox.Show(this, message, "Recalculation Required", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                            {
                                _currentProject.ProjectSaved -= _currentProject_ProjectSaved;
                                _currentProject = null;
                                return;
                            }

                            // Recalculation happens only when acquisition is complete and stored
                            // data exists. After it, the template is stamped with the current
                            // version.
                            if ((_currentProject.AcquisitionComplete == true) && (_currentProject.HasStoredData == true))
                            {
                                ShowProgressPanel("MainModalForm.OpenProjectByName");
                                DoProjectRecalculation();
                                CloseProgressPanel("MainModalForm.OpenProjectByName");

                                _currentProject.ModalTemplate.CalculationVersion = ModalProjectStruct.CurrentCalculationVersion;
                            }

                        }

                        // Recheck version in case user rejected recalc
                        if ((_currentProject.ModalTemplate.CalculationVersion != ModalProjectStruct.CurrentCalculationVersion) &&
                            (_currentProject.AcquisitionComplete) && (_currentProject.HasStoredData == true))
                        {
                            // Warns when the version still differs on a project with stored and
                            // completed data. This covers a newer version, and an older one that
                            // could not be recalculated.
                            string caption = "Unexpected Modal Calculation Version";
                            MessageBox.Show("Project Version: " + _currentProject.ModalTemplate.CalculationVersion +
                                "\nCurrent Version: " + ModalProjectStruct.CurrentCalculationVersion, caption,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        // Forced so the Configure pane always reloads with the newly opened
                        // project.
                        UpdateContentPane(enPrimaryActionType.Configure, true);

                        // Redraw titlebar
                        UpdateApplicationTitle();

                        // Remove and reinsert
                        RemoveRecentProject(projectName);
                        // Removing and then adding moves the path to the front of the recent list.
                        AddRecentProject(projectName);

                        // A project whose acquisition is complete opens in the Analyze state,
                        // which enables all four buttons and Export. Otherwise it opens in
                        // Configure.
                        if (_currentProject.AcquisitionComplete)
                        {
                            AppControl.Instance.NotifyStateChanged(AppState.Analyze);
                        }
                        else
                        {
                            AppControl.Instance.NotifyStateChanged(AppState.Configure);
                        }
                    }
                }
                else
                {
                    // Verify that project exists before switching anything...
                    string message = Resources.ID_FileDoesNotExist;
                    string caption = Resources.ID_FileOpenError;
                    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    RemoveRecentProject(projectName);
                }
            }
        }

        /// <summary>
        /// Rebuilds, for each plain measurement location, its optical data and then its filtered
        /// displacement. Alignment is reset and derived data recomputed only after all locations
        /// are done, because both depend on the per-location results.
        /// </summary>
        private void DoProjectRecalculation()
        {
            foreach (MeasurementLocationStruct measLoc in _currentProject.MeasurementLocations)
            {
                if (measLoc.ItemType == ItemType.eMeasurementLocation)
                {
                    ModalDisplacement.UpdateMeasLocOpticalData(_logger, this, _currentProject, measLoc);

                    ModalDisplacement.UpdateFiltDisplData(_currentProject, measLoc);
                }
            }
            _currentProject.ResetDataAlignment();
            _currentProject.CalculateAllDerivedMeasData();
        }

        /// <summary>
        /// Sets the window title and the save and rename menu items from whether a project is open.
        /// It can be called from the ProjectSaved handler as well as from the UI.
        /// </summary>
        public void UpdateApplicationTitle()
        {
            if (_currentProject != null)
            {
                // The title is built on the form's thread through Invoke. The result looks like
                // "<base> - Pump.mdl<camera suffix> [1.25 GB]".
                this.Invoke(new Action(() => {
                    // Figure out the file (filter off directory)

                    string filename = Path.GetFileName(_currentProject.FileName);
                    this.Text = Resources.ID_BaseAppTitle + " - " + filename;

                    string Name = "";
                    // The suffix comes from the first non-null feed in the order FeedMA, FeedF,
                    // FeedPG. The MA suffix adds a high-speed note when the camera reports the
                    // HighSpeed1080pUHD mode.
                    if (FeedManager.Instance.FeedMA != null)
                    {
                        Name = " (Iris MA";
                        if (FeedManager.Instance.FeedMA.Shim.CameraInfo.SpeedMode == QUAVIREX.Common.enSpeedMode.HighSpeed1080pUHD)
                        {
                            Name += " - High speed enabled";
                        }
                        Name += ")";
                    }
                    else if (FeedManager.Instance.FeedF != null)
                    {
                        Name = " (Iris HS/MX)";
                    }
                    else if (FeedManager.Instance.FeedPG != null)
                    {
                        Name = " (Iris M)";
                    }

                    if (Name.Length > 0)
                    {
                        this.Text += Name;
                    }
                     // The bracketed size is computed on every title update, which means a walk of
                     // the recording folder each time.
                     this.Text += " [" + ProjectDriveSpace() + "]";
                }));

                // These two lines run outside the Invoke, on whichever thread called this method.
                saveCurrentProjectToolStripMenuItem.Enabled = true;
                saveCurrentProjectAsToolStripMenuItem.Enabled = true;
            }
            else
            {
                this.Text = Resources.ID_BaseAppTitle;

                saveCurrentProjectToolStripMenuItem.Enabled = false;
                saveCurrentProjectAsToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Adds the project file's size to the size of its recording folder and formats the total
        /// with two decimals.
        /// </summary>
        private string ProjectDriveSpace()
        {
            //Show disk usage for project files.
            if (_currentProject == null)
            {
                return string.Empty;
            }

            long bytes = 0;
            bytes += FileHelpers.FileSize(_currentProject.FileName);
            bytes += FileHelpers.DirectorySize(_currentProject.RecordingDirectory);

            string fileSize;
            // The unit switches at half a unit. A total of 0.6 × BytesPerGB shows as "0.60 GB";
            // 0.3 × BytesPerGB that is at least half a MB shows in MB; anything smaller shows in
            // KB.
            if (bytes >= 0.5 * FileHelpers.BytesPerGB)
            {
                fileSize = String.Format("{0:f2} GB", bytes / (double)FileHelpers.BytesPerGB);
            }
            else if (bytes >= 0.5 * FileHelpers.BytesPerMB)
            {
                fileSize = String.Format("{0:f2} MB", bytes / (double)FileHelpers.BytesPerMB);
            }
            else
            {
                fileSize = String.Format("{0:f2} KB", bytes / (double)FileHelpers.BytesPerKB);
            }

            return fileSize;
        }

        /// <summary>
        /// Feed update handler. Until the MA feed has passed its checks it runs firmware,
        /// camera-licence and capture-directory verification, and then it refreshes the power
        /// button on the form's thread.
        /// </summary>
        private void Instance_FeedUpdate(object sender)
        {
            // After a forced exit has started, feed updates are ignored entirely.
            if (_forceExit)
            {
                return;
            }

            //Fastec update logic
            if (FeedManager.Instance.FeedMA != null && (FeedManager.Instance.FeedMA.Shim != null) && !_maFirmwareVerified)
            {
                //Ensure camera firmware is correct version.
                if (!VerifyCamFW())
                {
                    return;
                }

                //Ensure that the current camera license is valid; prompt the user if not.
                if (!VerifyCamLicense())
                {
                    return;
                }

                //Mark verification completed on successful update.
                _maFirmwareVerified = true;

                //Ensure that the capture directory is accessible; if not ask to update.
                IrisHSShim shim = FeedManager.Instance.FeedMA.Shim;
                // A capture directory that cannot be used requires a firmware update. If the
                // server cannot be reached, or the user declines, the app exits.
                if (!shim.IsCaptureDirectoryAccessible())
                {
                    //Populate camera version/build date into camera's info object.
                    shim.GetVersion();
                    shim.GetBuildDate();

                    // promptForNetworkCheck is true here, so the network warning appears even when
                    // firmware is not marked as required.
                    if (!GetFwStatusWithConnectionErrorHandling("The camera is in an unusable state, update is required", true).CanReachServer)
                    {
                        ExitAppCleanly();
                    }
                    else   //prompt to update for camera for accessible directory.
                    {
                        IrisHSCaptureDirAcessFWUpdateDlg dlg = new IrisHSCaptureDirAcessFWUpdateDlg();
                        // Accepting starts the update with no local path and arranges for
                        // MA_FirmwareUpdateEnd to check the directory again afterwards.
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            //Capture dir will be verified to accessible after update returns succesful.
                            _verifyCaptureDirectoryAccessAfterUpdate = true;

                            //start the firmware download & upload to the camera.
                            InitializeFirmwareUpdate();
                        }
                        else
                        {
                            ExitAppCleanly();
                        }
                    }
                }
            }

            //Update camera power down implementation for Motion Amplification & Fastec cameras.
            this.Invoke(new Action(() =>
            {
                // Visible and enabled together whenever either camera type is active.
                buttonPowerDown.Visible = FeedManager.Instance.IsFastecCameraActive || FeedManager.Instance.IsIrisMACameraActive;
                buttonPowerDown.Enabled = FeedManager.Instance.IsFastecCameraActive || FeedManager.Instance.IsIrisMACameraActive;
            }));

        }

        /// <summary>
        /// Runs the licence check, then the maintenance check, and falls back to the licence dialog
        /// when maintenance fails. The form is closed on any refusal, and callers test IsDisposed
        /// afterwards.
        /// </summary>
        private void ManageLicense(bool manageLicense)
        {
            // Verify that we have acceptable licensing in place
            bool continueChecking = _licenseManager.LicenseCheck(false, manageLicense);
            // The argument is passed as the second parameter of LicenseCheck; Shown passes true.
            if (continueChecking == true)
            {
                continueChecking = _licenseManager.VerifyMaintenance(true);
                if (continueChecking == false)
                {
                    // Maintenance check failed, request activation code
                    continueChecking = _licenseManager.ManageLicense();
                }
            }

            // Close up the app if we have problems with licensing
            if (continueChecking == false)
            {
                Close();
                return;
            }
            else
            {
                // A licence without the modal feature gets one chance to enter a new code. Whether
                // the manager call fails or the feature is still missing, the form closes.
                if (_licenseManager.ModalAnalysisEnabled() == false)
                {
                    string message = "Modal Amplified not enabled on current license.";
                    string caption = QUAVIREX.Shared.Controls.Properties.Resources.ID_LicenseIssue;
                    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    // Request a new license code if we have a problem - lacking activation for MA
                    continueChecking = _licenseManager.ManageLicense();
                    if ((continueChecking == false) || (_licenseManager.ModalAnalysisEnabled() == false))
                    {
                        // Close up the app if we don't have an acceptable license after the request
                        Close();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// async void, so the awaited export runs without blocking the form. The try covers the
        /// await, so errors thrown by ExportAsync are reported by the catch below.
        /// </summary>
        private async void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var exportDialog = new ExportDlg(_appSettingsModal, _currentProject, true) { StartPosition = FormStartPosition.CenterParent };
                if (exportDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The success message appears only after the export task has finished, and
                    // names the dialog's ExportDirectory.
                    await exportDialog.ExportAsync();
                    MessageBox.Show(this,
                        "Export complete.\n\n" +
                        "Export file can be found at the following location:\n" +
                        exportDialog.ExportDirectory,
                        "Export",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,
                    "Export operation encountered an error '" + ex.Message + "'",
                    "Export Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Flips the check mark, copies it into the settings, saves them at once and re-lays out
        /// the Configure pane.
        /// </summary>
        private void autoGenDerivedMeasToolStripMenuItem_Click(object sender, EventArgs e)
        {
            autoGenDerivedMeasToolStripMenuItem.Checked = !autoGenDerivedMeasToolStripMenuItem.Checked;
            _appSettingsModal.AutoGenerateDerivedMeasurements = autoGenDerivedMeasToolStripMenuItem.Checked;
            _appSettingIOModal.Save(_appSettingsModal);
            _contentConfigure.PositionControls(); // BUG FIX (9/3/15) - impact ready notification no longer incorrectly displayed
        }

        /// <summary>
        /// Powers down whichever camera feed exists, preferring FeedF, after the user confirms,
        /// then closes the app.
        /// </summary>
        private void buttonPowerDown_Click(object sender, EventArgs e)
        {
            if ((FeedManager.Instance.FeedF == null) && (FeedManager.Instance.FeedMA == null))
            {
                return;
            }

            // Ask if it is OK to shutdown
            string message = String.Empty;
            message = Resources.PowerDownMsg;
            string caption = Resources.PowerDown;
            if (MessageBox.Show(this, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // The FeedF path waits a fixed 100 ms before closing.
                if (FeedManager.Instance.FeedF != null)
                {
                    FeedManager.Instance.FeedF.PowerDownCamera();

                    System.Threading.Thread.Sleep(100);
                    // Shutdown the app
                    this.Close();
                }
                else if (FeedManager.Instance.FeedMA != null)
                {
                    IrisHSShim shim = FeedManager.Instance.FeedMA.Shim;
                    // The MA path polls IsPowerDown every 100 ms for at most 50 polls, about 5
                    // seconds, and closes the window whether or not power-down was reported.
                    shim.PowerDownCamera();

                    //Wait until the for the app to completely power down before exiting
                    for (int i = 0; (!shim.IsPowerDown && (i < 5000)); i += 100)
                    {
                        Thread.Sleep(100);
                    }
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns the .NET control that has keyboard focus on this thread, or null when no window
        /// has focus or the focused window is not a .NET control.
        /// </summary>
        public System.Windows.Forms.Control GetFocusedControl()
        {

            Control control = null;
            var focusedHandle = GetFocus();
            if (focusedHandle != IntPtr.Zero)
            {
                control = Control.FromHandle(focusedHandle);
            }

            return control;
        }

        /// <summary>
        /// Opens a recording in Motion Amplification.
        /// </summary>
        /// <param name="path"></param>
        public void SendRecordingToMA(string path)
        {
            // Check to make sure the app is not already open
            if (System.Diagnostics.Process.GetProcessesByName("MotionAmplification").Length > 0)
            {
                // Refuses to launch while a process with the checked name is already running.
                // Otherwise Process.Start hands the recording path to the shell, which opens it
                // with whatever program is associated with its extension.
                MessageBox.Show("Motion Amplification is already running.  Please complete your work there, exit Motion Amplification and try again.", "Unable to launch Motion Amplification", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // Attempt to open the app
            try
            {
                // Opening the recording relies on the file association for .quavirex.
                Process.Start(path);
            }
            catch (Exception)
            {
                MessageBox.Show("Open of recording in Motion Amplification failed.  Please check your computer's association for the .quavirex file type.", "Unable to launch Motion Amplification", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies a hierarchy change by id. A modal container becomes the target node; an asset
        /// that is the node's parent replaces that parent object. The Configure pane, if current,
        /// refreshes on the form's thread.
        /// </summary>
        private void OnHierarchyChanged(Guid context)
        {
            // See if it's a container
            Hierarchy.ModalContainer container = Hierarchy.ModalContainer.FindFromId(context, Hierarchy_Company);

            if (container != null)
            {
                Hierarchy_ModalNode = container;
                if (_currentContentPane is Content_Configure)
                {
                    this.Invoke(new Action(() => { (_currentContentPane as Content_Configure).UpdateHierarchyInfo(); }));
                }
            }
            else
            {
                // See if it's an asset
                Hierarchy.Asset asset = Hierarchy.Asset.FindFromId(context, Hierarchy_Company);
                // Compared by id, so only a change to the asset directly above the current node is
                // applied.
                if ((asset != null) && (asset.Id == Hierarchy_ModalNode.Parent.Id))
                {
                    Hierarchy_ModalNode.Parent = asset;
                    if (_currentContentPane is Content_Configure)
                    {
                        this.Invoke(new Action(() => { (_currentContentPane as Content_Configure).UpdateHierarchyInfo(); }));
                    }
                }
            }

        }

        /// <summary>
        /// Forwards the menu request to whichever pane is current.
        /// </summary>
        private void measurementLocationOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_currentContentPane != null)
            {
                _currentContentPane.OnMeasLocSettingsRequest();
            }
        }

        /// <summary>
        /// Acts only while the Configure pane is current, matching when DropDownOpening makes these
        /// items visible.
        /// </summary>
        private void cameraFirmwareStatusToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Content_Configure contentClass = _currentContentPane as Content_Configure;
            if (contentClass == null) return;

            OnCheckFwVersion(sender, e);
        }

        private void cameraLicenseInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Content_Configure contentClass = _currentContentPane as Content_Configure;
            if (contentClass == null) return;

            OnCameraLicenseInfo(sender, e);
        }

        private void helpToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // Recomputed each time the Help menu opens, so the camera items track the current pane
            // and the MA feed's camera.
            bool isConfig = (_currentContentPane is Content_Configure);
            bool isCoherenceMap = (_currentContentPane is Content_Analyze) ? ((_currentContentPane as Content_Analyze).AnalysisContainer.CurrentControl is Analysis_CoherenceMap) : false;
            // The camera items and their separator show only on the Configure pane with a camera
            // present on the MA feed.
            bool hasMACam = (_feedMgr != null && _feedMgr.FeedMA != null && _feedMgr.FeedMA.HaveCamera);
            toolStripSeparator3.Visible = (isConfig && hasMACam);
            cameraFirmwareStatusToolStripMenuItem.Visible = (isConfig && hasMACam);
            cameraLicenseInfoToolStripMenuItem.Visible = (isConfig && hasMACam);
        }

        /// <summary>
        /// Shows the camera's firmware version and build date next to the server's, and starts an
        /// update on OK using the folder chosen in the dialog.
        /// </summary>
        public void OnCheckFwVersion(object obj, EventArgs args)
        {
            //If camera drivers are not available, return
            if (_feedMgr == null ||
                _feedMgr.FeedMA == null)
            {
                return;
            }

            // Get current versions
            IrisHSShim shim = _feedMgr.FeedMA.Shim;
            // The camera versions are read before the status query.
            string camFwVersion = shim.GetVersion();
            string camFwBuildDate = shim.GetBuildDate();
            IrisHSFirmwareStatus status = GetFwStatusWithConnectionErrorHandling();

            //Notify user of status; offer to update if available.
            IrisHSFirmwareUpdateStatusDlg dlg = new IrisHSFirmwareUpdateStatusDlg(_logger, shim);
            dlg.Initialize(status.FwAvailable, camFwVersion, camFwBuildDate, status.ServerVersion, status.ServerBuildDate);

            // The chosen folder is passed to the overload that takes a shim, which uses this same
            // shim.
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                InitializeFirmwareUpdate(shim, dlg.FirmwareDirectoryPath);
            }
        }
        /// <summary>
        /// Process a required firmware update
        /// </summary>
        /// <param name="status">Current firmware status, including build details of what we need</param>
        /// <returns>Whether to continue with application loading</returns>
        private bool ForceFirmwareUpdate(IrisHSFirmwareStatus status)
        {
            // Asks the user to accept a required update. It returns false when they decline, and
            // starts the update from the dialog's folder when they accept.
            bool rtn = true;
            DialogResult result = DialogResult.None;
            IrisHSFirmwareUpdateRequiredDlg dlg = new IrisHSFirmwareUpdateRequiredDlg(Resources.ID_BaseAppTitle, status);
            // The dialog runs on the form's thread through Invoke. Invoke waits for the lambda, so
            // rtn holds the user's answer when it is returned.
            this.Invoke(new Action(() =>
            {
                if (_currentContentPane is Content_CameraBase)
                {
                    (_currentContentPane as Content_CameraBase).HideUpdatingDialog();
                }
                result = dlg.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    InitializeFirmwareUpdate(dlg.FirmwareDirectoryPath);
                }
                else
                {
                    rtn = false;
                }
            }));
            return rtn;
        }

        private void UserFirmwareUpdate(IrisHSFirmwareStatus status)
        {
            // Same pattern for an optional update. The answer only decides whether the update
            // starts.
            DialogResult result = DialogResult.None;
            IrisHSFirmwareUpdateAvailableDlg dlg = new IrisHSFirmwareUpdateAvailableDlg();
            this.Invoke(new Action(() =>
            {
                if (_currentContentPane is Content_CameraBase)
                {
                    (_currentContentPane as Content_CameraBase).HideUpdatingDialog();
                }
                result = dlg.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    InitializeFirmwareUpdate();
                }
            }));
        }

        /// <summary>
        /// Stand up the firmware download thread
        /// </summary>
        private void InitializeFirmwareUpdate(string localFirmwarePath = "")
        {
            // This overload always updates the MA feed's shim.
            IrisHSShim shim = _feedMgr.FeedMA.Shim;

            // The check refuses a second update while a popup from an earlier one is still held.
            if (_firmwareDownloadPopup != null)
            {
                throw new Exception("InitializeFirmwareUpdate - called _firmwareDownloadPopup != null!");
            }

            _firmwareDownloadPopup = new IrisHSFirmwareUpdateProgressDlg(_logger, shim);

            // BeginFirmwareUpdate runs on its own thread. The popup is only created here;
            // DoFirmwareUpdateWait shows it.
            _startFirmwareDownloadThread = new Thread((ThreadStart)delegate ()
            {
                shim.BeginFirmwareUpdate(localFirmwarePath);
            });
            _startFirmwareDownloadThread.Start();
        }

        //<summary>
        //Stand up the firmware download thread
        //</summary>
        private void InitializeFirmwareUpdate(IrisHSShim shim, string localFirmwarePath = "")
        {
            // Same as the overload above but with the shim given by the caller.
            if (_firmwareDownloadPopup != null)
            {
                throw new Exception("InitializeFirmwareUpdate - called _firmwareDownloadPopup != null!");
            }

            _firmwareDownloadPopup = new IrisHSFirmwareUpdateProgressDlg(_logger, shim);

            _startFirmwareDownloadThread = new Thread((ThreadStart)delegate ()
            {
                shim.BeginFirmwareUpdate(localFirmwarePath);
            });
            _startFirmwareDownloadThread.Start();
        }

        /// <summary>
        /// Did we detect a firmware update requirement?
        /// </summary>
        public bool FirmwareUpdateRequired => _firmwareUpdateRequired;

        /// <summary>
        /// Get firmware status info and handle connection errors by allowing the user to check their cable and try again.
        /// </summary>
        /// <param name="networkErrMessage">A network error message to display</param>
        /// <param name="promptForNetworkCheck">Display network error message even if camera firmware is not required</param>
        /// <returns></returns>
        private IrisHSFirmwareStatus GetFwStatusWithConnectionErrorHandling(string networkErrMessage = "", bool promptForNetworkCheck = false)
        {
            // Returns null when there is no MA feed, when a forced exit is under way, or when the
            // shim has no active camera. Otherwise it returns the last status read.
            if (_feedMgr == null || _feedMgr.FeedMA == null)
            {
                return null;
            }
            if (_forceExit)
            {
                return null;
            }

            IrisHSShim shim = _feedMgr.FeedMA.Shim;

            if (shim.ActiveCamera == null)
            {
                return null;
            }

            // A non-blank caller message gets a trailing newline so it sits on its own line above
            // the error text.
            networkErrMessage = string.IsNullOrWhiteSpace(networkErrMessage) ? "" : networkErrMessage + "\n";
            IrisHSFirmwareStatus status = null;
            string errMessage;
            // Reads the status and asks the user to retry until a stop condition holds or the user
            // presses Cancel. OK in the warning dialog reads the status again.
            do
            {
                status = shim.GetFwStatus();
                // Stops when the app itself is required, or when the camera answers and either the
                // server answers or neither a firmware requirement nor promptForNetworkCheck
                // applies. Example: camera reachable, server not, no firmware required, no prompt
                // flag: it stops at once.
                if (status.AppRequired || (status.CanReachCamera && (status.CanReachServer || !(status.FwRequired | promptForNetworkCheck))))
                {
                    break;
                }
                // A firmware requirement replaces the caller's message with the requirement text.
                if (status.FwRequired)
                {
                    networkErrMessage = "A firmware update is required for this camera.";
                }
                if (!string.IsNullOrEmpty(networkErrMessage) && !networkErrMessage.EndsWith("\n"))
                {
                    networkErrMessage += "\n";
                }
                // The error line depends on which side failed: the camera, or the update server
                // behind it.
                errMessage = status.CanReachCamera ? "An error occurred connecting to the update server." : "An error occurred connecting to the camera.";
            }
            while (MessageBox.Show(this, networkErrMessage + errMessage + "\nPlease check your network connection and\nclick OK to try again or Cancel.", "Network Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.Cancel);

            // After Cancel the last status read is returned, so the caller sees its reachability
            // flags.
            return status;
        }

        /// <summary>
        /// Takes Status.Detail from an exception whose type is named RpcException, using reflection
        /// so the type itself is not referenced. It returns null for any other exception, for null,
        /// or when either property is missing.
        /// </summary>
        private string GetRpcExceptionDetail(Exception exception)
        {
            string detail = null;

            if (exception != null && (exception.GetType().Name == "RpcException"))
            {
                PropertyInfo prop = exception.GetType().GetProperty("Status");
                if (prop != null)
                {
                    object value = prop.GetValue(exception);
                    if (value != null)
                    {
                        PropertyInfo prop2 = value.GetType().GetProperty("Detail");
                        if (prop2 != null)
                        {
                            detail = prop2.GetValue(value) as string;
                        }
                    }
                }
            }

            return detail;
        }

        /// <summary>
        /// MA notification - firmware download update(s) start
        /// </summary>
        public void MA_FirmwareUpdateStart(object sender, string localFirmwareDirectory = "")
        {
            // DoFirmwareUpdateWait blocks in the shim until the update work returns, so it runs on
            // its own thread rather than on whichever thread delivered this notification.
            _waitForFirmwareDownloadThread = new Thread((ThreadStart)delegate ()
            {
                DoFirmwareUpdateWait(localFirmwareDirectory);
            });
            _waitForFirmwareDownloadThread.Start();
        }

        /// <summary>
        /// MA notification - firmware download update progress
        /// </summary>
        /// <param name="sender">sending camera shim</param>
        /// <param name="current">current progress count</param>
        /// <param name="total">total progress count</param>
        public void MA_FirmwareDownloadProgress(object sender, long current, long total)
        {
            // Rounds up to a whole percent. Example: 1 of 3 gives 33.33, shown as 34; current
            // equal to total gives 100.
            int progress = (int)Math.Ceiling(100.0 * current / total);
            this.Invoke((Action)delegate ()
            {
                _firmwareDownloadPopup.DownloadProgress = progress;
            });
        }

        /// <summary>
        /// MA notification - firmware upload update progress
        /// </summary>
        /// <param name="sender">sending camera shim</param>
        /// <param name="current">current progress count</param>
        /// <param name="total">total progress count</param>
        public void MA_FirmwareUploadProgress(object sender, long current, long total)
        {
            // The same rounding as for the download, sent to the popup's install progress.
            int progress = (int)Math.Ceiling(100.0 * current / total);
            this.Invoke((Action)delegate ()
            {
                _firmwareDownloadPopup.InstallProgress = progress;

                //When the upload progress is complete, update is finished; camera must restart now.
                if (current >= total)
                {
                    // Once the upload count reaches the total, the popup switches to its
                    // camera-restart display.
                    _firmwareDownloadPopup.CameraRestarting();
                }
            });
        }

        /// <summary>
        /// MA notification - firmware required update ended
        /// </summary>
        /// <param name="sender">sending camera shim</param>
        /// <param name="succeeded">true if everything went OK</param>
        /// <param name="message">message to display to user about the result</param>
        public void MA_FirmwareUpdateEnd(object sender, bool succeeded, string message)
        {
            // Closes the progress popup, reports a failure, re-runs the firmware and
            // camera-licence checks on the form's thread, then does any pending capture-directory
            // recheck.
            IrisHSShim shim = _feedMgr.FeedMA.Shim;
            // Closing the popup here also ends the ShowDialog that DoFirmwareUpdateWait has open
            // on it, if it is showing.
            if (_firmwareDownloadPopup != null)
            {
                this.Invoke((Action)(() =>
                {
                    _firmwareDownloadPopup.Close();
                    _firmwareDownloadPopup = null;
                }));
            }

            //Notify the user of this error.
            if (!succeeded)
            {
                this.Invoke((Action)delegate ()
                {
                    MessageBox.Show(this, message, "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                });
            }

            // VerifyCamFW may start another required update; the licence is checked only when the
            // firmware check passes.
            this.Invoke((Action)delegate ()
            { 
                if (!VerifyCamFW())
                {
                    return;
                }

                VerifyCamLicense();
            });

            //Check the capture directory after an update operation has been completed.
            if (_verifyCaptureDirectoryAccessAfterUpdate)
            {
                // The flag is cleared before the check, so the recheck happens once. If access is
                // still denied, the camera is deactivated and the app closes.
                _verifyCaptureDirectoryAccessAfterUpdate = false;
                if (!shim.IsCaptureDirectoryAccessible())
                {
                    string errStr = "After firmware update, still unable to manipulate files in the camera's captures directory";
                    MessageBox.Show(this, errStr, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    shim.DeactivateCamera(false);
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Firmware update wait code
        /// </summary>
        private void DoFirmwareUpdateWait(string localFirmwareDirectory = "")
        {
            // Runs on the wait thread. The form is disabled during the update and re-enabled at
            // the end, each change through Invoke.
            IrisHSShim shim = _feedMgr.FeedMA.Shim;

            this.Invoke((Action)(() =>
            {
                this.Enabled = false;
                this.Update();
            }));

            _firmwareDownloadResult = DialogResult.None;
            // Blocks this worker thread until the shim's update work returns.
            shim.DoFirmwareUpdate(localFirmwareDirectory);
            this.Invoke((Action)(() =>
            {
                // The progress popup is shown modally on the form's thread. The result is stored
                // and the popup reference cleared once the popup closes.
                _firmwareDownloadResult = _firmwareDownloadPopup.ShowDialog(this);
                _firmwareDownloadPopup = null;
            }));
            // Clears the required-update flag set by VerifyCamFW, whether or not the update
            // succeeded.
            _firmwareUpdateRequired = false;

            this.Invoke((Action)(() =>
            {
                this.Enabled = true;
                this.Update();
            }));
        }

        /// <summary>
        /// Ask Fastec shim to provide firmware status
        /// </summary>
        /// <returns>True if we can proceed to the next task</returns>
        private bool VerifyCamFW()
        {
            // Enough has gone on with connection problems that we need to bail
            if (_forceExit)
            {
                // A false return tells the caller to stop; every exit here goes through
                // ExitAppCleanly on the form's thread.
                this.Invoke((Action)(() =>
                {
                    ExitAppCleanly();
                }));

                return false;
            }

            //Ensure that there is a camera shim available.
            IrisHSFirmwareStatus status = GetFwStatusWithConnectionErrorHandling();


            // A null status means no MA feed, no active camera or a forced exit, and the app
            // exits.
            if (status == null)
            {
                this.Invoke((Action)(() =>
                {
                    ExitAppCleanly();
                }));

                return false;
            }

            //Ensure we can communicate with the camera
            if (!status.CanReachCamera)
            {
                //We cannot proceed without camera status.
                this.Invoke((Action)(() =>
                {
                    ExitAppCleanly();
                })); 
                return false;
            }

            //Critical firmware update for modal that can not be performed; app must exit.
            if (status.AppRequired)
            {
                // An app-required status cannot be handled by a firmware update, so the user is
                // told and the app exits.
                this.Invoke((Action)(() =>
                {
                    MessageBox.Show(this, "The camera you have connected to does not support this version of Modal Amplified.\n\nThe application will now close.", "Application Update Required", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    ExitAppCleanly();
                })); 
                return false;
            }

            //Try to update camera firmware, if needed and available.
            if (status.FwRequired)
            {
                // An accepted required update starts the update and returns false, so the caller's
                // checks stop until MA_FirmwareUpdateEnd runs them again.
                if (ForceFirmwareUpdate(status))
                {
                    _firmwareUpdateRequired = true;
                    return false;
                }
                else
                {
                    // Spit the dummy...
                    _forceExit = true;
                    // A declined required update sets _forceExit so later feed updates are
                    // ignored, and asks the application to exit.
                    System.Windows.Forms.Application.Exit();
                }
            }
            else if (status.FwAvailable && DateTime.Today > _appSettingsModal.LastFwCheckDate)
            {
                // Ask user if they want to update
                UserFirmwareUpdate(status);

                // Remember for the rest of this day
                _appSettingsModal.LastFwCheckDate = DateTime.Today;
                // Offers optional updates at most once a day. Example: last check yesterday
                // prompts and stores today; a later check on the same day does not prompt, because
                // Today > Today is false.
                SavePreferences();
            }
            // True means the caller may go on to the camera-licence check.
            return true;
        }

        /// <summary>
        /// Check validity of camera license; prompt if it's not.
        /// </summary>
        /// <returns></returns>
        private bool VerifyCamLicense()
        {
            // Returns false only when no camera is active. An invalid or unauthorised licence is
            // shown to the user but still returns true, so verification completes.
            IrisHSShim shim = _feedMgr.FeedMA.Shim;
            if (shim?.ActiveCamera == null)
            {
                return false;
            }

            IrisHSLicenseInfo license = shim.GetCameraLicenseInfo();

            // Either flag being false triggers the warning, followed by the full licence details
            // from OnCameraLicenseInfo.
            if ((!license.IsValid) || (!license.IsAuthorized))
            {
                MessageBox.Show(this, "Camera license is either not valid or not authorized. Please check your license status.", "License Invalid", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                OnCameraLicenseInfo(null, null);
            }

            return true;
        }

        /// <summary>
        /// Help > Camera License Info, and the prompt of an invalid or unauthorized camera licence:
        /// the licence that the Iris MA camera reports.
        /// </summary>
        private void OnCameraLicenseInfo(object sender, EventArgs e)
        {
            // Null-conditional access makes this a no-op when there is no feed manager, no MA
            // feed, no shim or no active camera.
            IrisHSShim shim = _feedMgr?.FeedMA?.Shim;
            if (shim?.ActiveCamera == null)
            {
                return;
            }

            IrisHSLicenseInfo license = shim.GetCameraLicenseInfo();
            string message = "Model: " + license.ServerModel + "\nSerial number: " + license.ServerSerial + "\nUUID: " + license.ServerUUID +
                "\nLicense: " + license.ServerLicInfo + "\nValid: " + (license.IsValid ? "Yes" : "No") + "\nAuthorized: " + (license.IsAuthorized ? "Yes" : "No");
            // The message box uses the information icon only when the licence is both valid and
            // authorised; otherwise it uses the warning icon.
            MessageBox.Show(this, message, "Camera License Info", MessageBoxButtons.OK, (license.IsValid && license.IsAuthorized) ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Deactivates the MA camera before closing the form, so FormClosing and its save run with
        /// the camera already released.
        /// </summary>
        private void ExitAppCleanly()
        {
            _feedMgr.FeedMA.Shim.DeactivateCamera(false);
            Close();
        }
    }
}
