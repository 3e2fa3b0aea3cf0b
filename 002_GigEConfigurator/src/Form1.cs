/*
 * Rescans network adapters and GigE cameras on a background worker, then rebuilds a tree of
 * adapters, cameras and a firewall/filter-driver entry. The worker reports staged progress, and
 * the UI thread handles each stage. Selecting a tree node starts a second worker that builds or
 * refreshes the matching control in the right-hand panel; if that worker is busy, the newest
 * selection is queued. A two-second UI timer re-checks whether each enumerated camera can still be
 * controlled, and rewrites its node and panel when that changes. Bus removal callbacks, the
 * Refresh button and panel RefreshRequired events all lead to RefreshAll, which ignores calls
 * while a scan is running.
 */
using FlyCapture2Managed;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace GigEConfigurator
{
    public partial class Form1 : Form
    {
        #region Unique GUI view elements
        /// <summary>
        /// Tree node for one network adapter. Guid holds AdapterGuid of the adapter's Id, and the
        /// panel worker compares it against each current adapter to find the one this node stands
        /// for.
        /// </summary>
        internal class NetworkInterfaceNode : TreeNode
        {
            private Guid guid;
            public Guid Guid
            {
                get { return guid; }
                set { guid = value; }
            }
        }

        /// <summary>
        /// Tree node for one camera under the second root. SerialNumber is the key used to look the
        /// camera up on the bus. IsBad marks a camera that answered discovery but was not
        /// enumerated. CCPUnavailable tracks whether the node text carries the " - CCP Unavailable"
        /// suffix, so the status timer rewrites the text only when the state changes.
        /// </summary>
        internal class MELREMEXDeviceNode : TreeNode
        {
            private bool isBad;
            private bool cCPUnavailable;
            private uint serialNumber;
            private CameraInfo camInfo;

            public bool CCPUnavailable
            {
                get { return cCPUnavailable; }
                set { cCPUnavailable = value; }
            }
            public bool IsBad
            {
                get { return isBad; }
                set { isBad = value; }
            }
            public uint SerialNumber
            {
                get { return serialNumber; }
                set { serialNumber = value; }
            }
            public CameraInfo CamInfo
            {
                get { return camInfo; }
                set { camInfo = value; }
            }
        }
        #endregion

        /// <summary>
        /// One entry per enumerated camera, recorded at scan time. NodeName is the node text
        /// without any suffix; the status timer searches for it and restores it.
        /// </summary>
        public struct CCPStatusHelper
        {
            public string NodeName;
            public string NodeTag;
        };

        /// <summary>
        /// Carries an adapter and the existing panel control from the panel worker to the UI
        /// thread, where SetAdapter is applied at step 30.
        /// </summary>
        public struct InterfaceControllerUpdateHelper
        {
            public NetworkInterfaceControl currControl;
            public System.Net.NetworkInformation.NetworkInterface adapter;
        };

        /// <summary>
        /// Carries a camera node and its panel control to the UI thread for steps 80 and 95.
        /// </summary>
        private struct MELREMEXDeviceUpdateHelper
        {
            public MELREMEXDeviceControl melremexControl;
            public MELREMEXDeviceNode melremexNode;
        };

        /// <summary>
        /// Snapshot of the selection and the current panel, taken on the UI thread in AfterSelect.
        /// The panel worker uses it to choose between build and update without reading controls
        /// itself. It is returned as the worker result so that completion can reselect the same
        /// node.
        /// </summary>
        public struct PanelUpdateHelper
        {
            public TreeNode m_selectedNode;
            public Control m_panelControl;
            public bool m_bIsNetworkNode;
            public bool m_bIsNetworkInterfaceControl;
            public bool m_bIsMELREMEXDeviceControl;
            public int m_numofcontrols;
        };

        /// <summary>
        /// Used as both Name and Text of the third root node; the selection and completion handlers
        /// compare against it to recognise the driver entry.
        /// </summary>
        private const string m_nodeString = "Firewall and Filter Driver Settings";

        // Network information
        ManagedBusManager m_busMgr;

        // Event subscription.
        IntPtr m_removalHandle;


        /// <summary>
        /// Tree worker: it rescans adapters and cameras, and its progress steps 10, 25, 35, 50 and
        /// 90 each rebuild part of the tree on the UI thread.
        /// </summary>
        BackgroundWorker m_treeViewworker;
        /// <summary>
        /// Panel worker: it prepares the right-hand panel for the selected node.
        /// </summary>
        BackgroundWorker m_PanelWorker;
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and may change tree nodes directly.
        /// </summary>
        System.Windows.Forms.Timer m_CCPStatusTimer;

        /// <summary>
        /// Driver settings control produced by the last tree scan; it is shown when the driver node
        /// is selected.
        /// </summary>
        FirewallAndFilterDriver m_filterFirewallControl;
        /// <summary>
        /// Written by the tree worker before step 25 is reported; read by the step 25 handler, the
        /// panel worker and the camera panel steps.
        /// </summary>
        System.Net.NetworkInformation.NetworkInterface[] m_adapters;
        /// <summary>
        /// Enumerated cameras keyed by serial number; the sorted keys make camera nodes appear in
        /// ascending serial order.
        /// </summary>
        SortedDictionary<uint, CameraInfo> m_enumeratedCameraInfo;
        /// <summary>
        /// Cameras that answered discovery but were not enumerated; rebuilt on each successful
        /// scan.
        /// </summary>
        SortedDictionary<uint, CameraInfo> m_badCameraInfo;

        /// <summary>
        /// Set in Form1_Load. It chooses between the "Undetectable by FC2" and "BAD" labels for
        /// discoverable cameras that were not enumerated.
        /// </summary>
        bool m_GigEEnumerationIsDisabled;
        Label m_waitLabel;

        /// <summary>
        /// Cleared at step 10 and refilled at step 50; while it is empty the status timer does
        /// nothing.
        /// </summary>
        List<CCPStatusHelper> m_CCPList;

        // Panel update requested while the panel worker was still running; started when it completes.
        PanelUpdateHelper? m_pendingPanelUpdate;

        private bool bLabelVisible = false;
        
        /// <summary>
        /// Wires both workers and the timer before registering the bus removal callback. The timer
        /// itself is only started in Form1_Load, after the first scan is requested.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            m_busMgr = new ManagedBusManager();

            // Initialize the worker thread for the Tree View
            m_treeViewworker = new BackgroundWorker();
            // Progress reporting is required because every tree edit happens in the
            // ProgressChanged handler, not in DoWork.
            m_treeViewworker.WorkerReportsProgress = true;
            m_treeViewworker.DoWork += new DoWorkEventHandler(this.m_worker_DoWork);
            m_treeViewworker.ProgressChanged += new ProgressChangedEventHandler(this.m_worker_ProgressChanged);
            m_treeViewworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.m_worker_RunWorkerCompleted);

            m_PanelWorker = new BackgroundWorker();
            m_PanelWorker.WorkerReportsProgress = true;
            // Cancellation lets AfterSelect stop a panel build that a newer selection has made
            // stale.
            m_PanelWorker.WorkerSupportsCancellation = true;
            m_PanelWorker.DoWork += new DoWorkEventHandler(this.m_PanelWorker_DoWork);
            m_PanelWorker.ProgressChanged += new ProgressChangedEventHandler(this.m_PanelWorker_ProgressChanged);
            m_PanelWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.m_PanelWorker_RunWorkerCompleted);

            m_CCPStatusTimer = new System.Windows.Forms.Timer();
            // Interval is in milliseconds, so each enumerated camera's controllability is
            // re-checked every 2 seconds.
            m_CCPStatusTimer.Interval = 2000;
            m_CCPStatusTimer.Tick += new EventHandler(this.m_CCPStatusTimer_Tick);

            m_CCPList = new List<CCPStatusHelper>();
            RegisterCallbacks();
        }

        ~Form1()
        {
            UnregisterCallbacks();
        }

        /// <summary>
        /// If GigE enumeration is off, asks once whether to enable it. The outcome is kept in
        /// m_GigEEnumerationIsDisabled, which the scan later uses to label cameras that could not
        /// be enumerated. The first scan is then started and the status timer enabled.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Check if GigE enumeration is disabled
            m_GigEEnumerationIsDisabled = EnumerationController.IsEnumerationDisabled(InterfaceType.GigE);
            if (m_GigEEnumerationIsDisabled)
            {
                DialogResult answer = MessageBox.Show("GigE enumeration is currently disabled on the system. Do you wish to enable it?", "Enable GigE enumeration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (answer == DialogResult.Yes)
                {
                    EnumerationController.SetEnumerationDisabled(InterfaceType.GigE, false);
                    m_GigEEnumerationIsDisabled = false;

                    MessageBox.Show("GigE cameras will now be visible!", "GigE enumeration enabled", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    // Rescan the bus
                    m_busMgr.RescanBus();
                }
                else
                {
                    MessageBox.Show("GigE cameras will not be visible!", "GigE enumeration not enabled", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }                        

            m_waitLabel = new Label();
            m_waitLabel.Text = "Please Wait...";
            m_waitLabel.Width = 200;
            m_waitLabel.Font = new Font(m_waitLabel.Font.Name, 15);
            // RefreshAll disables Refresh at step 10, so ticks from the timer started next are
            // skipped until the scan finishes.
            RefreshAll();
            m_CCPStatusTimer.Start();
        }

        private void RegisterCallbacks()
        {
            // Only removal events are subscribed; the returned handle is kept for
            // UnregisterCallbacks.
            m_removalHandle = m_busMgr.RegisterCallback(new EnumCallback(OnBusRemoval), ManagedCallbackType.Removal, IntPtr.Zero);
        }

        private void UnregisterCallbacks()
        {
            m_busMgr.UnregisterCallback(m_removalHandle);
        }

        private void OnBusReset(IntPtr parameter, uint serialNumber)
        {
        }

        private void OnBusArrival(IntPtr parameter, uint serialNumber)
        {
            Invoke(new RefreshAllCallback(RefreshAll));
        }

        private void OnBusRemoval(IntPtr parameter, uint serialNumber)
        {
            // The callback may arrive off the UI thread. Invoke runs RefreshAll on the UI thread
            // and blocks until it returns.
            Invoke(new RefreshAllCallback(RefreshAll));
        }

        /// <summary>
        /// For each recorded camera, finds its node under the second root by text containment; the
        /// stored name still matches after the suffix is appended. Asks the bus whether the camera
        /// is controllable now, and changes the suffix, tooltip and panel controls only when the
        /// state changes. For example, node "X (1234)" losing control becomes "X (1234) - CCP
        /// Unavailable", and when control returns its text is reset to "X (1234)".
        /// </summary>
        private void m_CCPStatusTimer_Tick(object sender, EventArgs myEventArgs)
        {
            // dont run timer until all CCP status structs are added and worker below is done updating camera tree;
            if (m_CCPList.Count != 0 && btn_Refresh.Enabled)
            {
                foreach (CCPStatusHelper m_CCPNode in m_CCPList)
                {
                    // Nodes[1] is the camera root added at step 35. m_CCPList holds only
                    // enumerated cameras, whose base names differ from every bad camera's
                    // serial-bearing text.
                    foreach(TreeNode melremex in treeViewDeviceList.Nodes[1].Nodes)
                    {
                        // search for the node matching this camera
                        if (melremex.Text.Contains(m_CCPNode.NodeName))
                        {
                            try
                            {
                                // Indexing back through Nodes[1] yields the same node as melremex.
                                // The cast or the bus calls below may throw; any exception skips
                                // this node for this tick.
                                MELREMEXDeviceNode pgrnode = (MELREMEXDeviceNode)treeViewDeviceList.Nodes[1].Nodes[melremex.Index];
                                // get camera from SN from node (uint)
                                ManagedMELREMEXGuid guid = m_busMgr.GetCameraFromSerialNumber(pgrnode.SerialNumber);

                                // If camera is not controlable
                                if (!m_busMgr.IsCameraControlable(guid))
                                {
                                    // If it has already been marked as CCP unavailable there is nothing to do
                                    if (pgrnode.CCPUnavailable)
                                    {
                                        // continue moves on to the next node: nothing is rewritten
                                        // while a camera stays uncontrollable.
                                        continue;
                                    }
                                    else
                                    {
                                        pgrnode.Tag = "This camera is discoverable (responds to discovery broadcasts) \nbut cannot be controlled by GigEConfigurator (can not acquire camera \nCCP.).";
                                        // The suffix is appended to the current text, and Name
                                        // follows Text, so the selected-node check below matches
                                        // the renamed node.
                                        pgrnode.Text = string.Format("{0} - CCP Unavailable", pgrnode.Text);
                                        pgrnode.Name=pgrnode.Text;
                                        pgrnode.CCPUnavailable = true;

                                        // Panel2 holds at most the selected node's control, so it
                                        // is disabled only when this node is the selection.
                                        if (treeViewDeviceList.SelectedNode.Name.Contains(pgrnode.Name))
                                        {
                                            //disable controls if this camera is selected
                                            if (splitContainer1.Panel2.Controls[0] is MELREMEXDeviceControl)
                                            {
                                                MELREMEXDeviceControl melremexControl = (MELREMEXDeviceControl)splitContainer1.Panel2.Controls[0];
                                                // The argument is the flag passed as IsBad
                                                // elsewhere; it is false here because the camera was
                                                // enumerated.
                                                melremexControl.DisableControls(false);
                                            }
                                        }
                                    }
                                } // ccp is controlable, if it was previously unavailable remove ccp unavailable from the string
                                else
                                {
                                    if (pgrnode.CCPUnavailable)
                                    {
                                        pgrnode.CCPUnavailable = false;
                                        // Text and Name revert to the base name recorded at step
                                        // 50, dropping the suffix.
                                        pgrnode.Text = m_CCPNode.NodeName;
                                        pgrnode.Name = m_CCPNode.NodeName;
                                        if (treeViewDeviceList.SelectedNode.Name.Contains(pgrnode.Name))
                                        {
                                            //enable controls if this camera is selected
                                            if (splitContainer1.Panel2.Controls[0] is MELREMEXDeviceControl)
                                            {
                                                MELREMEXDeviceControl melremexControl = (MELREMEXDeviceControl)splitContainer1.Panel2.Controls[0];
                                                melremexControl.EnableControls();
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                //do nothing if gev node is not connected in any way.
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Runs off the UI thread and only reports progress steps; every tree change happens in
        /// m_worker_ProgressChanged. Cameras are gathered twice: once from those answering a
        /// discovery broadcast, and once from those the bus manager enumerates that also accept a
        /// connection. Discovered serials missing from the second set become bad cameras.
        /// </summary>
        private void m_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            FirewallAndFilterDriver filterFirewallControl = (FirewallAndFilterDriver)e.Argument;

            // check network adapters
            m_treeViewworker.ReportProgress(10);
            // Stored in the field before step 25 is reported, because the handler for step 25
            // reads m_adapters.
            m_adapters = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            m_treeViewworker.ReportProgress(25);

            // Enumerate cameras and store off list
            try
            {
                // Create a sorted dictionary of discoverable cameras
                SortedDictionary<uint, CameraInfo> discoverableCameraInfo = new SortedDictionary<uint, CameraInfo>();

                // First, get all the discoverable cameras on the system
                CameraInfo[] discoverableCameras = ManagedBusManager.DiscoverGigECameras();
                uint i;
                // When a serial number appears more than once in the discovery result, only its
                // first entry is kept.
                for (i = 0; i < discoverableCameras.Length; i++)
                {
                    if (!discoverableCameraInfo.ContainsKey(discoverableCameras[i].serialNumber))
                    {
                        discoverableCameraInfo.Add(discoverableCameras[i].serialNumber, discoverableCameras[i]);
                    }
                }

                // Created fresh on each scan. Step 50 reads this and m_badCameraInfo, both
                // assigned before that step is reported.
                m_enumeratedCameraInfo = new SortedDictionary<uint, CameraInfo>();

                // Rescan the bus
                m_treeViewworker.ReportProgress(35);
                m_busMgr.RescanBus();
                // Waits 200 ms after the rescan before the camera count is read.
                Thread.Sleep(200);

                // Get the number of cameras on the bus
                uint numCameras = m_busMgr.GetNumOfCameras();

                uint index = 0;
                while (index < numCameras)
                {
                    ManagedMELREMEXGuid guid;

                    // Skip non-gige cameras
                    try
                    {
                        guid = m_busMgr.GetCameraFromIndex(index);
                    }
                    catch (Exception)
                    {
                        // A failed index lookup ends enumeration; cameras collected so far are
                        // kept.
                        numCameras = 0;
                        break;
                    }


                    // Indices of other interface types are skipped but still advance the index.
                    if (m_busMgr.GetInterfaceTypeFromGuid(guid) != InterfaceType.GigE)
                    {
                        index++;
                        continue;
                    }

                    // Connect to the camera
                    try
                    {
                        ManagedGigECamera cam = new ManagedGigECamera();
                        // A connection decides whether a camera counts as enumerated. An
                        // FC2Exception thrown before the Add below leaves its serial out of
                        // m_enumeratedCameraInfo, so it is later treated as bad.
                        cam.Connect(guid);

                        CameraInfo camInfo = cam.GetCameraInfo();
                        if (!m_enumeratedCameraInfo.ContainsKey(camInfo.serialNumber))
                        {
                            m_enumeratedCameraInfo.Add(camInfo.serialNumber, camInfo);
                        }

                        // Disconnect the camera
                        cam.Disconnect();
                    }
                    // If we fail to do one of the following steps, we have a "bad camera"
                    catch (FC2Exception)
                    {
                    }

                    index++;
                }

                // Add camera info from bad cameras to bad camera info
                m_badCameraInfo = new SortedDictionary<uint, CameraInfo>();
                // For example, discovered serials {101, 102, 103} with enumerated {101, 103} give
                // a bad set of {102}.
                foreach (KeyValuePair<uint, CameraInfo> pair in discoverableCameraInfo)
                {
                    if (!m_enumeratedCameraInfo.ContainsKey(pair.Key))
                    {
                        m_badCameraInfo.Add(pair.Key, pair.Value);
                    }
                }
            }
            catch (FC2Exception fc2Exception)
            {
                // On this path steps 50 and 90 are never reported, so neither the camera list nor
                // the driver node is built for this scan, and e.Result stays null.
                MessageBox.Show(string.Format("There was an error enumerating the cameras. Error: {0}", fc2Exception.Message), "Error enumerating cameras", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // Steps 50 and 90 are reported back to back: the first builds the camera nodes, the
            // second does selection, status labels and the driver node.
            m_treeViewworker.ReportProgress(50);

            m_treeViewworker.ReportProgress(90);

            //refresh the firewall filter control (again in case permissions were set by configurator)
            filterFirewallControl = new FirewallAndFilterDriver();
            // Handed back as the result; RunWorkerCompleted stores it in m_filterFirewallControl.
            e.Result = filterFirewallControl;
        }

        /// <summary>
        /// Each step rebuilds one part of the tree on the UI thread. Root order is fixed: Nodes[0]
        /// adapters from step 10, Nodes[1] cameras from step 35, Nodes[2] driver entry from step
        /// 90. Later steps, AfterSelect and the status timer index into that order.
        /// </summary>
        private void m_worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            this.UseWaitCursor = true;

            switch (e.ProgressPercentage)
            {
                // Display that we are scanning network adapters
                case 10:
                    // The CCP list is cleared with the tree, so the timer never looks for nodes
                    // from the previous scan.
                    m_CCPList.Clear();
                    treeViewDeviceList.Nodes.Clear();
                    TreeNode networkAdaptersNode = new TreeNode();
                    networkAdaptersNode.Name = "Network Adapters";
                    networkAdaptersNode.Text = "Network Adapters";
                    treeViewDeviceList.Nodes.Add(networkAdaptersNode);

                    TreeNode scanningAdaptersNode = new TreeNode();
                    scanningAdaptersNode.Name = "Scan";
                    scanningAdaptersNode.Text = "Scanning Network Adapters...";
                    treeViewDeviceList.Nodes[0].Nodes.Add(scanningAdaptersNode);
                    treeViewDeviceList.ExpandAll();
                    // Refresh stays disabled until RunWorkerCompleted; the status timer also
                    // checks this flag to skip ticks during a scan.
                    btn_Refresh.Enabled = false;
                    btn_Refresh.Text = "Refresh in Progress...";
                    break;
                // Remove scanning indicator and populate adapters
                case 25:
                    treeViewDeviceList.BeginUpdate();
                    // Index 0 is the "Scan" placeholder added at step 10.
                    treeViewDeviceList.Nodes[0].Nodes.RemoveAt(0);

                    if (m_adapters.Length == 0)
                    {
                        MessageBox.Show("No network adapters detected!", "No network adapters detected!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                    else
                    {
                        foreach (System.Net.NetworkInformation.NetworkInterface adapter in m_adapters)
                        {
                            // Skip non-valid adapters
                            if (!IsValidInterface(adapter.NetworkInterfaceType))
                            {
                                continue;
                            }

                            NetworkInterfaceNode networkInterfaceNode = new NetworkInterfaceNode();
                            networkInterfaceNode.Name = adapter.Name;
                            networkInterfaceNode.Text = adapter.Name;
                            // The Guid is derived the same way as in the panel worker, so the two
                            // lookups agree.
                            networkInterfaceNode.Guid = AdapterGuid(adapter.Id);
                            treeViewDeviceList.Nodes[0].Nodes.Add(networkInterfaceNode);
                        }
                    }
                    
                    treeViewDeviceList.EndUpdate();
                    treeViewDeviceList.ExpandAll();

                    // Selecting the first adapter when nothing is selected raises AfterSelect,
                    // which starts the panel worker for that adapter.
                    if ((treeViewDeviceList.Nodes.Count != 0) && (treeViewDeviceList.Nodes[0].Nodes.Count != 0) && (treeViewDeviceList.SelectedNode == null) )
                    {
                        treeViewDeviceList.SelectedNode = treeViewDeviceList.Nodes[0].Nodes[0];
                    }
                    break;

                // Display that we are scanning GigE devices
                case 35:
                    // Begin enumerating cameras
                    TreeNode scanningNode = new TreeNode();
                    // Added after the adapter root, so this camera root is always Nodes[1].
                    scanningNode.Name = "VALVOBEX GigE Vision Devices";
                    scanningNode.Text = "VALVOBEX GigE Vision Devices";
                    treeViewDeviceList.Nodes.Add(scanningNode);

                    TreeNode scanNode = new TreeNode();
                    scanNode.Name = "Scan";
                    scanNode.Text = "Scanning GigE devices...";
                    treeViewDeviceList.Nodes[1].Nodes.Add(scanNode);

                    treeViewDeviceList.ExpandAll();
                    break;

                // Remove scanning indicator and populate camera list
                case 50:
                    treeViewDeviceList.BeginUpdate();
                    // Index 0 is the "Scan" placeholder added at step 35.
                    treeViewDeviceList.Nodes[1].Nodes.RemoveAt(0);

                    // Populate camera list
                    foreach (KeyValuePair<uint, CameraInfo> pair in m_enumeratedCameraInfo)
                    {
                        MELREMEXDeviceNode melremexDeviceNode = new MELREMEXDeviceNode();
                        // The name format is "model (serial)"; for example, model X with serial
                        // 1234 gives "X (1234)".
                        string melremexDeviceNodeName = string.Format("{0} ({1})", pair.Value.modelName, pair.Key);
                        melremexDeviceNode.Name = melremexDeviceNodeName;
                        melremexDeviceNode.Text = melremexDeviceNodeName;
                        melremexDeviceNode.IsBad = false;
                        melremexDeviceNode.SerialNumber = pair.Key;
                        melremexDeviceNode.CamInfo = pair.Value;

                        // If a lookup throws, ccp stays false, so the camera is shown as
                        // controllable until the status timer finds otherwise.
                        bool ccp = false;
                        // If we need to, label the camera as unprocessable
                        try
                        {
                            ManagedMELREMEXGuid camera = m_busMgr.GetCameraFromSerialNumber(melremexDeviceNode.SerialNumber);
                            if (m_busMgr.IsCameraControlable(camera) == false)
                            {
                                ccp =true;
                            }

                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            melremexDeviceNode.CCPUnavailable = ccp;
                        }
                        CCPStatusHelper m_CCPHelper = new CCPStatusHelper();

                        // Recorded before any suffix is added, so the timer can later restore the
                        // plain name.
                        m_CCPHelper.NodeName = (string)melremexDeviceNode.Text.Clone();
                        m_CCPList.Add(m_CCPHelper);

                        if (melremexDeviceNode.CCPUnavailable)
                        {
                            melremexDeviceNode.Text = string.Format("{0} - CCP Unavailable", melremexDeviceNode.Text);
                            melremexDeviceNode.Name=melremexDeviceNode.Text;
                            melremexDeviceNode.Tag = "This camera is discoverable (responds to discovery broadcasts) \nbut it cannot be controlled by GigEConfigurator (CCP is not  \navailable)";
                        }
                        treeViewDeviceList.Nodes[1].Nodes.Add(melremexDeviceNode);
                    }

                    // Populate "bad" camera list
                    foreach (KeyValuePair<uint, CameraInfo> pair in m_badCameraInfo)
                    {
                        MELREMEXDeviceNode melremexDeviceNode = new MELREMEXDeviceNode();
                        
                        string melremexDeviceNodeName;
                        // Bad cameras also get CCPUnavailable set to true, so panel steps 80 and
                        // 95 both disable their controls.
                        if (m_GigEEnumerationIsDisabled)
                        {
                            melremexDeviceNodeName = string.Format("{0} ({1}) - Undetectable by FC2", pair.Value.modelName, pair.Key);
                        }
                        else
                        {
                            melremexDeviceNodeName = string.Format("{0} ({1}) - BAD", pair.Value.modelName, pair.Key);
                        }

                        melremexDeviceNode.Name = melremexDeviceNodeName;
                        melremexDeviceNode.Text = melremexDeviceNodeName;
                        melremexDeviceNode.IsBad = true;
                        melremexDeviceNode.CCPUnavailable = true;
                        melremexDeviceNode.SerialNumber = pair.Key;
                        melremexDeviceNode.CamInfo = pair.Value;

                        if (m_GigEEnumerationIsDisabled)
                        {
                            melremexDeviceNode.Tag = "This camera is discoverable (responds to discovery broadcasts) \nbut it cannot be enumerated by FlyCapture2 (GigE camera enumeration \nhas been disabled)";
                        }
                        else
                        {
                            melremexDeviceNode.Tag = "This camera is discoverable (responds to discovery broadcasts) \nbut it cannot be enumerated by FlyCapture2 (ip configuration of \nthe camera or local interface is mis-configured).";
                        }

                        treeViewDeviceList.Nodes[1].Nodes.Add(melremexDeviceNode);
                    }

                    treeViewDeviceList.EndUpdate();
                    treeViewDeviceList.ExpandAll();
                    break;
                case 90:
                    // Okay to select the first camera
                    if ((treeViewDeviceList.Nodes.Count != 0) && (treeViewDeviceList.Nodes[0].Nodes.Count == 0) && (treeViewDeviceList.Nodes[1].Nodes.Count != 0) && (treeViewDeviceList.SelectedNode == null))
                    {
                        treeViewDeviceList.SelectedNode = treeViewDeviceList.Nodes[1].Nodes[0];
                    }

                    // Update admin mode status
                    WindowsIdentity identity = WindowsIdentity.GetCurrent();
                    WindowsPrincipal principal = new WindowsPrincipal(identity);

                    // Reports whether the current process identity is in the built-in
                    // Administrators role.
                    toolStripStatusLabelAdminMode.Text = "Administrator Mode: " + (principal.IsInRole(WindowsBuiltInRole.Administrator) ? "Yes" : "No");

                    // Update firewall status
                    toolStripStatusLabelFirewallStatus.Text = "Windows Firewall: " + (FirewallManager.IsFirewallEnabled() ? "Enabled" : "Disabled");

                    // Add firewall driver node
                    TreeNode drivers = new TreeNode();
                    drivers.Name = m_nodeString;
                    drivers.Text = m_nodeString;
                    treeViewDeviceList.Nodes.Add(drivers);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Restores the cursor and stores the driver control built by the scan. If the driver node
        /// is already selected, the control is shown at once, because AfterSelect left the panel
        /// empty during the scan. Re-enabling Refresh also lets the status timer run again.
        /// </summary>
        private void m_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.UseWaitCursor = false;
            Cursor.Current = Cursors.Default;

            // Refresh the driver frame
            m_filterFirewallControl = (FirewallAndFilterDriver)e.Result;
            if (treeViewDeviceList.SelectedNode != null && treeViewDeviceList.SelectedNode.Name == m_nodeString)
            {
                splitContainer1.Panel2.Controls.Clear();
                splitContainer1.Panel2.Controls.Add(m_filterFirewallControl);
            }

            btn_Refresh.Enabled = true;
            btn_Refresh.Text = "Refresh";

        }

        /// <summary>
        /// Works only from the snapshot passed as the argument, and hands every control change to
        /// the UI thread through progress steps. Step 10 disables the tree; 30 or 50 update or
        /// insert an adapter panel; 80, or 90 then 95, update or insert a camera panel. The helper
        /// is returned so that completion can reselect its node.
        /// </summary>
        private void m_PanelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            PanelUpdateHelper helper = (PanelUpdateHelper)e.Argument;

            BackgroundWorker m_PanelWorker = (BackgroundWorker)sender;

            m_PanelWorker.ReportProgress(10);

            /* Build or update the network node panel */
            if (helper.m_bIsNetworkNode)
            {
                //this loop just checks to see that theyre both the same interface
                foreach (System.Net.NetworkInformation.NetworkInterface adapter in m_adapters)
                {
                    // Cancellation is checked once per adapter. The camera branch has no check and
                    // relies on the progress handler dropping its steps.
                    if (m_PanelWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    // Skip non-valid adapters
                    if (!IsValidInterface(adapter.NetworkInterfaceType))
                    {
                        continue;
                    }

                    // Matching uses the derived Guid rather than the adapter name, through the
                    // same AdapterGuid used when the tree was built.
                    NetworkInterfaceNode networkNode = (NetworkInterfaceNode)helper.m_selectedNode;
                    if (networkNode.Guid != AdapterGuid(adapter.Id))
                        continue;
                    
                    //found interface now build or updatepanel
                    if ((helper.m_numofcontrols != 0) && helper.m_bIsNetworkInterfaceControl)
                    {
                        //Update the network node panel
                        NetworkInterfaceControl panelControl = (NetworkInterfaceControl)helper.m_panelControl;
                        panelControl.RefreshRequired += new EventHandler(this.RefreshRequiredHandler);

                        // SetAdapter must run on the UI thread, so the existing control and the
                        // adapter are packaged for step 30 instead of being applied here.
                        InterfaceControllerUpdateHelper m_updateHelp;
                        m_updateHelp.adapter = adapter;
                        m_updateHelp.currControl = panelControl;
                        m_PanelWorker.ReportProgress(30, m_updateHelp);
                    }
                    else
                    {
                        //Build a network node panel
                        NetworkInterfaceControl networkInterfaceControl = new NetworkInterfaceControl(adapter);
                        networkInterfaceControl.RefreshRequired += new EventHandler(this.RefreshRequiredHandler);
                        // The new control reaches the panel only at step 50, where it replaces
                        // whatever Panel2 held.
                        m_PanelWorker.ReportProgress(50, networkInterfaceControl);
                    }
                }


            }//end network node panel
            else
            {
                /* Build or update device panel */
                MELREMEXDeviceNode melremexNode = (MELREMEXDeviceNode)helper.m_selectedNode;
                // An existing camera control is reused and pointed at the new camera at step 80.
                // Otherwise a new one is built, inserted at step 90 and, if needed, disabled at
                // step 95.
                if ((helper.m_numofcontrols != 0) && helper.m_bIsMELREMEXDeviceControl)
                {
                    //update device panel
                    MELREMEXDeviceControl melremexControl = (MELREMEXDeviceControl)helper.m_panelControl;

                    MELREMEXDeviceUpdateHelper melremexHelper = new MELREMEXDeviceUpdateHelper();
                    melremexHelper.melremexControl = melremexControl;
                    melremexHelper.melremexNode = melremexNode;
                    m_PanelWorker.ReportProgress(80, melremexHelper);
                }
                else
                {
                    //build device panel
                    MELREMEXDeviceControl melremexDeviceControl = new MELREMEXDeviceControl(melremexNode.SerialNumber, melremexNode.IsBad);
                    melremexDeviceControl.RefreshRequired += new EventHandler(this.RefreshRequiredHandler);
                    m_PanelWorker.ReportProgress(90, melremexDeviceControl);

                    MELREMEXDeviceUpdateHelper melremexHelper = new MELREMEXDeviceUpdateHelper();
                    melremexHelper.melremexControl = melremexDeviceControl;
                    melremexHelper.melremexNode = melremexNode;
                    m_PanelWorker.ReportProgress(95, melremexHelper);
                }
            }

            // The snapshot is returned so that RunWorkerCompleted can select its node again.
            e.Result = helper;
        }

        /// <summary>
        /// Runs on the UI thread. If cancellation is pending, every remaining step is dropped.
        /// </summary>
        private void m_PanelWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            if (worker.CancellationPending)
            {
                return;
            }

            switch (e.ProgressPercentage)
            {
                // The tree is disabled so the user cannot make a new selection until completion
                // re-enables it.
                case 10:
                    Cursor.Current = Cursors.WaitCursor;
                    this.UseWaitCursor = true;
                    treeViewDeviceList.Enabled = false;
                    bLabelVisible = true;
                    break;
                case 30:
                    InterfaceControllerUpdateHelper helper = (InterfaceControllerUpdateHelper)e.UserState;
                    helper.currControl.SetAdapter(helper.adapter);
                    break;
                case 50:
                    splitContainer1.Panel2.Controls.Clear();
                    NetworkInterfaceControl networkInterfaceControl = (NetworkInterfaceControl)e.UserState;
                    splitContainer1.Panel2.Controls.Add(networkInterfaceControl);
                    break;
                case 80:
                    MELREMEXDeviceUpdateHelper melremexHelper1 = (MELREMEXDeviceUpdateHelper)e.UserState;
                    // SetCamera switches the reused control to the new serial before the adapter
                    // list is set.
                    melremexHelper1.melremexControl.SetCamera(melremexHelper1.melremexNode.SerialNumber, melremexHelper1.melremexNode.IsBad);
                    melremexHelper1.melremexControl.SetAdapter(m_adapters);

                    // Controls are disabled for bad cameras or when CCP is unavailable, and the
                    // node's IsBad flag is passed through.
                    if (melremexHelper1.melremexNode.CCPUnavailable||melremexHelper1.melremexNode.IsBad)
                    {
                        melremexHelper1.melremexControl.DisableControls(melremexHelper1.melremexNode.IsBad);
                    }
                    break;
                case 90:
                    // The new camera control replaces whatever Panel2 held.
                    splitContainer1.Panel2.Controls.Clear();
                    MELREMEXDeviceControl melremexDeviceControl = (MELREMEXDeviceControl)e.UserState;
                    melremexDeviceControl.SetAdapter(m_adapters);
                    splitContainer1.Panel2.Controls.Add(melremexDeviceControl);
                    break;
                case 95:
                    MELREMEXDeviceUpdateHelper melremexHelper2 = (MELREMEXDeviceUpdateHelper)e.UserState;
                    // Runs after step 90 has inserted the control, so disabling acts on the
                    // visible panel.
                    if (melremexHelper2.melremexNode.CCPUnavailable)
                    {
                        melremexHelper2.melremexControl.DisableControls(melremexHelper2.melremexNode.IsBad);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// On error the tree is re-enabled without reselecting the node.
        /// </summary>
        private void m_PanelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Cursor.Current = Cursors.Default;
            this.UseWaitCursor = false;
            // A queued selection takes priority over this run's result. The tree is re-enabled
            // here, the new run disables it again at step 10, and the worker restarts with the
            // latest snapshot. AfterSelect requests cancellation only together with queuing, so a
            // cancelled run normally ends in this branch.
            if (m_pendingPanelUpdate.HasValue)
            {
                PanelUpdateHelper pending = m_pendingPanelUpdate.Value;
                m_pendingPanelUpdate = null;
                treeViewDeviceList.Enabled = true;
                m_PanelWorker.RunWorkerAsync(pending);
                return;
            }
            if (e.Cancelled)
            {
                return;
            }
            else if (e.Error != null)
            {
                treeViewDeviceList.Enabled = true;
                return;
            }
            else
            {               
                treeViewDeviceList.Enabled = true;

                try
                {
                    // The snapshot's node is selected again and the tree focused; any exception
                    // here is ignored.
                    PanelUpdateHelper helper = (PanelUpdateHelper)e.Result;
                    treeViewDeviceList.SelectedNode = helper.m_selectedNode;
                    treeViewDeviceList.Focus();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Root nodes, placeholders and the driver entry are handled at once on the UI thread.
        /// Adapter and camera nodes start the panel worker with a snapshot of the current panel, or
        /// queue that snapshot if the worker is busy.
        /// </summary>
        private void treeViewNetworkAdapters_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // If the selected node is not a network adapter
            if ((e.Node.Level == 0) ||
                ((treeViewDeviceList.SelectedNode as NetworkInterfaceNode == null) &&
                  (treeViewDeviceList.SelectedNode as MELREMEXDeviceNode == null)))
            {
                if (treeViewDeviceList.SelectedNode.Text != m_nodeString)
                {
                    splitContainer1.Panel2.Controls.Clear();
                    // Any non-driver root or placeholder shows a NetworkInterfaceControl built
                    // with its parameterless constructor.
                    splitContainer1.Panel2.Controls.Add(new NetworkInterfaceControl());
                }
                else
                {
                    // While a scan runs, m_filterFirewallControl is about to be replaced, so the
                    // panel is left empty. RunWorkerCompleted adds the new control if this node is
                    // still selected.
                    if (m_treeViewworker.IsBusy == true)
                    {
                        splitContainer1.Panel2.Controls.Clear();
                    }
                    else
                    {
                        // Show the firewall and filter driver settings
                        splitContainer1.Panel2.Controls.Clear();
                        splitContainer1.Panel2.Controls.Add(m_filterFirewallControl);
                    }
                }
            }
            else
            {
                PanelUpdateHelper helper = new PanelUpdateHelper();
                helper.m_bIsNetworkInterfaceControl = false;
                helper.m_bIsMELREMEXDeviceControl = false;
                helper.m_panelControl = null;

                // Every add to Panel2 in this class follows a Clear, so only Controls[0] needs
                // inspecting.
                if (splitContainer1.Panel2.Controls.Count != 0)
                {
                    helper.m_bIsNetworkInterfaceControl = splitContainer1.Panel2.Controls[0] is NetworkInterfaceControl ? true : false;
                    helper.m_bIsMELREMEXDeviceControl = splitContainer1.Panel2.Controls[0] is MELREMEXDeviceControl ? true : false;
                    helper.m_panelControl = splitContainer1.Panel2.Controls[0];
                }

                // Chooses the worker's branch. Given the check above, any node that is not a
                // NetworkInterfaceNode is a MELREMEXDeviceNode.
                helper.m_bIsNetworkNode = treeViewDeviceList.SelectedNode as NetworkInterfaceNode == null ? false : true;
                helper.m_numofcontrols = splitContainer1.Panel2.Controls.Count;
                helper.m_selectedNode = treeViewDeviceList.SelectedNode;

                if (!m_PanelWorker.IsBusy)
                {
                    m_PanelWorker.RunWorkerAsync(helper);
                }
                else
                {

                    // Only the latest request is kept: a further selection while the worker is
                    // busy overwrites the queued snapshot.
                    m_PanelWorker.CancelAsync();
                    // The worker is restarted with this request from RunWorkerCompleted once it
                    // has stopped.
                    m_pendingPanelUpdate = helper;
                }

            }
        }

        /// <summary>
        /// Uses the hovered node's Tag as the tree's tooltip; in this class only camera nodes with
        /// a CCP or enumeration problem get a Tag. The tooltip is reassigned only when its text
        /// differs, so moving within one node leaves it unchanged. Empty text clears it.
        /// </summary>
        private void treeViewDeviceList_MouseMove(object sender, MouseEventArgs e)
        {
            // Used to show tool tip for each node
            TreeNode currentNode = treeViewDeviceList.GetNodeAt(e.X, e.Y);
            if (currentNode != null)      //user is hovering over a node
            {
                if (currentNode.Tag != null)  //a tag exists
                {
                    //if the tag isnt being shown already
                    if (currentNode.Tag.ToString() != toolTipTreeView.GetToolTip(treeViewDeviceList))
                    {
                        toolTipTreeView.SetToolTip(treeViewDeviceList, currentNode.Tag.ToString());
                    }

                }
                else //node is hovered but doesnt have a tag
                {
                    toolTipTreeView.SetToolTip(treeViewDeviceList, "");
                }
            }
            else //not hovering over node
            {
                toolTipTreeView.SetToolTip(treeViewDeviceList, "");
            }
        }

        private void treeViewDeviceList_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Blocks checking of the two group roots and every "Scan" placeholder; adapter, camera
            // and driver nodes are not filtered here.
            if ((e.Node.Name == "VALVOBEX GigE Vision Devices") || (e.Node.Name == "Network Adapters") || (e.Node.Name == "Scan"))
            {
                e.Cancel = true;
            }
        }


        private void RefreshRequiredHandler(Object sender, System.EventArgs a)
        {
            // Raised by panel controls through RefreshRequired; it requests a full rescan.
            RefreshAll();
        }

        delegate void RefreshAllCallback();
        /// <summary>
        /// A call made while the tree worker is busy is dropped, not queued. Otherwise the scan
        /// starts, and the right panel is cleared at once so no panel from the old tree stays
        /// visible during the scan.
        /// </summary>
        private void RefreshAll()
        {

            if (m_treeViewworker.IsBusy != true)
            {

                // Start the function asynchronously on the background thread
                m_treeViewworker.RunWorkerAsync(m_filterFirewallControl);

                // Clear panel 2
                splitContainer1.Panel2.Controls.Clear();
                bLabelVisible = true;
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox about = new AboutBox();
            // Shown modeless, so each click opens another About window.
            about.Show();
        }

        private void helpToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, "..\\doc\\GigE Configurator.chm");
        }

        private void btn_Refresh_Click(object sender, EventArgs e)
        {
            RefreshAll();
        }

        /// <summary>
        /// Adapter ids are GUID strings on Windows; under Mono they are interface names (eth0),
        /// which are turned into a stable Guid so the tree and panel lookups still match.
        /// </summary>
        private static Guid AdapterGuid(string adapterId)
        {
            Guid guid;
            if (Guid.TryParse(adapterId, out guid))
            {
                return guid;
            }
            // MD5 yields exactly 16 bytes, the length the Guid byte-array constructor needs, so
            // the same adapter id always maps to the same Guid.
            return new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(adapterId)));
        }

        private bool IsValidInterface(System.Net.NetworkInformation.NetworkInterfaceType interfaceType)
        {
            // Only Ethernet and GigabitEthernet adapters pass. The check is used both when listing
            // adapters and when matching them in the panel worker, so both see the same set.
            if (interfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet ||
                interfaceType == System.Net.NetworkInformation.NetworkInterfaceType.GigabitEthernet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
