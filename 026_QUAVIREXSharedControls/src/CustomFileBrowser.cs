/*
 * A WinForms control that shows a lazily loaded folder tree under a "This PC" root: application
 * directories from AppSettingsShared, Documents, and ready fixed or reachable network drives. Each
 * folder node gets a placeholder child so it shows an expand arrow, and expanding it swaps the
 * placeholder for its .quavirex files, .mdl files and subfolders through AddChildNodes. Selection
 * events run through EvaluateTreeSelection, which turns file nodes into Recording or ModalProject
 * items for the list callback and passes a lone node's path to the folder callback. Nothing
 * appears until InitialPopulate runs, and UpdateDrives needs the root node it creates. A second
 * class loads embedded icon strips in three sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using System.IO;
using QUAVIREX.Common;
using Hierarchy;
using System.Runtime.InteropServices;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Every real node keeps its full path in Tag, and expansion, refresh, selection and drive
    /// updates all read it from there. The root's Tag is null and placeholder children hold FAKE.
    /// </summary>
    public class CustomFileBrowser : UserControl
    {
        /// <summary>
        /// Name forms the shell accepts in SHGetNameFromIDList; only NORMALDISPLAY is passed, by
        /// GetDriveLabel.
        /// </summary>
        enum SIGDN : uint
        {
            NORMALDISPLAY = 0,
            PARENTRELATIVEPARSING = 0x80018001,
            DESKTOPABSOLUTEPARSING = 0x80028000,
            PARENTRELATIVEEDITING = 0x80031001,
            DESKTOPABSOLUTEEDITING = 0x8004c000,
            FILESYSPATH = 0x80058000,
            URL = 0x80068000,
            PARENTRELATIVEFORADDRESSBAR = 0x8007c001,
            PARENTRELATIVE = 0x80080001
        }

        /// <summary>
        /// Turns a path such as "C:\" into a shell item ID list; the uint result is an HRESULT
        /// where zero means success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint SHParseDisplayName(string pszName, IntPtr zero, out IntPtr ppidl, uint sfgaoIn, out uint psfgaoOut);

        /// <summary>
        /// Reads a display name for an item ID list in the requested SIGDN form; a zero result
        /// means the name was filled in.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint SHGetNameFromIDList(IntPtr pidl, SIGDN sigdnName, out string ppszName);

        /// <summary>
        /// Supplied by the caller; the image indices hard-coded below point into it, and
        /// EvaluateTreeSelection spots file nodes by indices 5, 11 and 79, so those must stay in
        /// step.
        /// </summary>
        private System.Windows.Forms.ImageList _images_hierarchy;
        /// <summary>
        /// Gets the list of selected items, or null after a mixed selection is rejected.
        /// </summary>
        private ItemListSelectedDelegate _lisd;
        /// <summary>
        /// Gets the Tag path of a node when exactly one node is selected.
        /// </summary>
        private FolderSelectedDelegate _fsd;
        private DoubleClickSelectionDelegate _dcsd;
        /// <summary>
        /// Stays null until InitialPopulate runs; UpdateDrives walks its children and cannot run
        /// before that.
        /// </summary>
        private TreeListNode _rootNode = null;
        private AppSettingsShared _appSettingsShared;
        private bool _displayFiles;
        private bool _supportQUAVIREXFiles;
        private bool _supportVideos;
        private bool _supportImages;
        private bool _supportModalProjects;

        /// <summary>
        /// Tag and text of placeholder children; it is not a real folder path.
        /// </summary>
        private const string FAKE = "fake";
        private const string SHELL = "shell32.dll";

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraTreeList.TreeList fileTree;

        #region Constructor
        public CustomFileBrowser(ItemListSelectedDelegate lisd, FolderSelectedDelegate fsd, System.Windows.Forms.ImageList images_hierarchy, 
            bool multiSel, bool displayFiles, bool supportQUAVIREXFiles, bool supportVideos, bool supportImages, 
            AppSettingsShared appSettingsShared, bool touchUIMode = false, bool supportModalProjects = false)
        {
            // Must come first, because it creates fileTree, which every later line configures.
            InitializeComponent();
            _lisd = lisd;
            _fsd = fsd;
            _displayFiles = displayFiles;
            _supportQUAVIREXFiles = supportQUAVIREXFiles;
            _supportVideos = supportVideos;
            _supportImages = supportImages;
            _supportModalProjects = supportModalProjects;
            _images_hierarchy = images_hierarchy;
            _appSettingsShared = appSettingsShared;
            // Lazy loading hangs on this handler: folders are only read from disk when they are
            // expanded.
            fileTree.AfterExpand += new DevExpress.XtraTreeList.NodeEventHandler(fileTree_AfterExpand);
            fileTree.OptionsSelection.EnableAppearanceFocusedCell = false;
            fileTree.OptionsBehavior.Editable = false;

            if (touchUIMode)
                fileTree.Appearance.Row.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            else
                fileTree.Appearance.Row.Font = new System.Drawing.Font("Segoe UI", 10F);
            
            fileTree.OptionsSelection.MultiSelect = multiSel;
            // Single-select mode listens to both focus changes and clicks, so a click on the node
            // that already has focus still reports the selection again; multi-select relies on
            // SelectionChanged only.
            if (!multiSel)
            {
                fileTree.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(FileTree_FocusedNodeChanged);
                fileTree.MouseClick += new MouseEventHandler(FileTree_MouseClick);
            }
            else
            {
                fileTree.SelectionChanged += new EventHandler(FileTree_SelectionChanged);
            }

            // The tree has one unbound column that shows the node text passed to AppendNode.
            fileTree.BeginUpdate();
            DevExpress.XtraTreeList.Columns.TreeListColumn column = fileTree.Columns.Add();
            column.Caption = "Name";
            column.VisibleIndex = 0;
            fileTree.EndUpdate();
            fileTree.SelectImageList = _images_hierarchy;
        }
        #endregion

        #region Public Methods
        public void SetDoubleClickSelectionDelegate(DoubleClickSelectionDelegate dcsd)
        {
            _dcsd = dcsd;
        }
        #endregion

        #region Private Methods

        #region File Tree Activities
        /// <summary>
        /// Rebuilds a folder's children each time it opens, so the listing always reflects the disk
        /// at that moment.
        /// </summary>
        private void fileTree_AfterExpand(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
        {
            fileTree.Selection.Clear();
            TreeListNode node = e.Node;

            // The root has a null Tag; rebuilding it here would clear the shortcut and drive nodes
            // and then add nothing, so it is left as InitialPopulate built it.
            if (node.ParentNode == null)
                return;

            // Removes the placeholder, or the listing from an earlier expand, before reading the
            // folder again.
            node.Nodes.Clear();
            AddChildNodes(node);

            // Earlier selections were cleared above, so the node that was just expanded becomes
            // the only selected node.
            node.Selected = true;
            fileTree.MakeNodeVisible(node);
        }

        /// <summary>
        /// Rereads the focused node from disk. A node with a path is refilled in place; the root,
        /// whose Tag is null, makes the whole tree rebuild. The node's open or closed state is left
        /// unchanged.
        /// </summary>
        public void RefreshSelectedNode()
        {
            TreeListNode selectedNode = fileTree.FocusedNode;

            if (selectedNode == null)
                return;

            selectedNode.Nodes.Clear();
            if (selectedNode.Tag != null)
            {
                AddChildNodes(selectedNode);
                return;
            }

            InitialPopulate();
        }
        /// <summary>
        /// Clears the tree and builds the root with its children, in this order: the enabled
        /// application shortcuts, Documents, and then the drives. Each child gets a placeholder
        /// child, and some are expanded at once, which fills them straight away.
        /// </summary>
        public void InitialPopulate()
        {
            // Batches all node additions so the tree redraws once, at EndUnboundLoad.
            fileTree.BeginUnboundLoad();
            fileTree.Nodes.Clear();
            _rootNode = fileTree.AppendNode(new object[] { "This PC" }, null);
            _rootNode.ImageIndex = 16;
            _rootNode.SelectImageIndex = 16;
            _rootNode.Selected = false;

            if (_supportQUAVIREXFiles)
            {
                string recordingPath = _appSettingsShared.RecordingDirectory;
                // The third argument becomes the node's Tag, so this shortcut browses the
                // configured recording directory.
                TreeListNode tn = fileTree.AppendNode(new object[] { "QUAVIREX Recordings" }, _rootNode, recordingPath);
                tn.ImageIndex = 19;
                tn.SelectImageIndex = 19;
                tn.Selected = true;
                AddFakeChild(tn);
                // The folder only opens by itself when files are shown, because without files an
                // opened folder would list nothing but subfolders.
                if (_displayFiles)
                {
                    tn.Expand();
                }
            }

            if (_supportModalProjects)
            {
                string modalPath = _appSettingsShared.ModalDirectory;
                TreeListNode tn = fileTree.AppendNode(new object[] { "QUAVIREX Modal Projects" }, _rootNode, modalPath);
                tn.ImageIndex = 78;
                tn.SelectImageIndex = 78;
                tn.Selected = true;
                AddFakeChild(tn);
                // The modal projects shortcut always opens, because .mdl files are listed whatever
                // _displayFiles is set to.
                tn.Expand();
            }

            if (_supportVideos)
            {
                string videoPath = _appSettingsShared.VideoDirectory;
                TreeListNode tn = fileTree.AppendNode(new object[] { "QUAVIREX Videos" }, _rootNode, videoPath);
                tn.ImageIndex = 26;
                tn.SelectImageIndex = 26;
                tn.Selected = true;
                AddFakeChild(tn);
                if (_displayFiles)
                {
                    tn.Expand();
                }
            }

            if (_supportImages)
            {
                string imagePath = _appSettingsShared.OtherFilesDirectory;
                TreeListNode tn = fileTree.AppendNode(new object[] { "QUAVIREX Other Files" }, _rootNode, imagePath);
                tn.ImageIndex = 27;
                tn.SelectImageIndex = 27;
                // Other Files is marked selected only when there is no Videos node that already
                // claims that role.
                if (!_supportVideos)
                    tn.Selected = true;
                AddFakeChild(tn);
                if (_displayFiles)
                {
                    tn.Expand();
                }
            }

            // Documents is built from the expanded user profile path and is not checked for
            // existence here; AddChildNodes just lists nothing if the folder is missing.
            string user = Environment.ExpandEnvironmentVariables("%userprofile%");
            string documentsPath = System.IO.Path.Combine(user, "Documents");
            TreeListNode tnDocuments = fileTree.AppendNode(new object[] { "Documents" }, _rootNode, documentsPath);
            tnDocuments.ImageIndex = 18;
            tnDocuments.SelectImageIndex = 18;
            AddFakeChild(tnDocuments);

            // Local drives are all kept, and a network drive is kept only if "net use" reports it
            // as OK; each network drive starts one such process.
            var drives = DriveInfo.GetDrives();
            List<DriveInfo> nonEmbargoedDrives = new List<DriveInfo>();
            for (int i = 0; i < drives.Length; i++)
            {
                if (drives[i].DriveType == DriveType.Network)
                {
                    // Passes the letter and colon only, so "Z:\" becomes "Z:".
                    if (IsNetworkPathAvailable(drives[i].RootDirectory.FullName.Substring(0, 2)))
                    {
                        nonEmbargoedDrives.Add(drives[i]);
                    }
                }
                else
                {
                    nonEmbargoedDrives.Add(drives[i]);
                }
            }

            foreach (DriveInfo drive in nonEmbargoedDrives)
            {
                // Drives that are not ready, and any drive type other than fixed or network
                // (removable or optical, for example), get no node.
                if (drive.IsReady)
                {
                    if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Network)
                    {
                        string driveLabel;
                        // Drive.Name "C:\" becomes "C:", and the backslash is put back, so the
                        // shell receives "C:\".
                        string driveNameWithoutBackslash = drive.Name.Substring(0, drive.Name.Length - 1);
                        driveLabel = GetDriveLabel(driveNameWithoutBackslash + @"\");

                        TreeListNode tn = fileTree.AppendNode(new object[] { driveLabel }, _rootNode, drive.Name);
                        tn.ImageIndex = 17;
                        tn.SelectImageIndex = 17;
                        AddFakeChild(tn);
                    }
                }
            }
            fileTree.EndUnboundLoad();
            // Opening the root shows its children; its AfterExpand returns early, so they are not
            // rebuilt.
            _rootNode.Expand();
        }

        /// <summary>
        /// Asks the shell for a drive's display name, the same text Explorer shows for it. It
        /// returns null if the path cannot be parsed or no name comes back, and the caller then
        /// uses null as the node text.
        /// </summary>
        private string GetDriveLabel(string driveNameAsLetterColonBackslash)
        {
            IntPtr PIDL;
            var hr = SHParseDisplayName(driveNameAsLetterColonBackslash, IntPtr.Zero, out PIDL, 0, out uint ignore);
            if (hr == 0)
            {
                if (SHGetNameFromIDList(PIDL, SIGDN.NORMALDISPLAY, out string name) == 0)
                    if (name != null)
                        return name;
            }
            return null;
        }

        /// <summary>
        /// Fills a node from the folder in its Tag. When files are shown, .quavirex files come
        /// first; when modal projects are supported, .mdl files follow; both are sorted
        /// newest-created first. Non-hidden subfolders come last. Read errors, such as access
        /// denied, leave the node partly filled or empty, with no error shown.
        /// </summary>
        private void AddChildNodes(TreeListNode parent)
        {
            // Nodes without a string Tag (the root) and paths that do not exist as folders get no
            // children.
            string parentPath = parent.Tag as string;
            if (!Directory.Exists(parentPath))
                return;
            if (_displayFiles)
            {
                try
                {
                    var files = Directory.GetFiles(parentPath);
                    List<FileInfo> sortedFiles = new List<FileInfo>();

                    foreach (string file in files)
                    {
                        sortedFiles.Add(new FileInfo(file));
                    }

                    // Newest creation time comes first; OrderByDescending is stable, so files with
                    // equal times keep the order GetFiles returned.
                    var newOrder = sortedFiles.OrderByDescending(o => o.CreationTime).ToList();

                    foreach (FileInfo fi in newOrder)
                    {
                        if (fi.FullName.EndsWith(".quavirex", StringComparison.OrdinalIgnoreCase))
                        {
                            string fileName = Path.GetFileName(fi.Name);
                            TreeListNode tn = fileTree.AppendNode(new object[] { fileName }, parent);
                            tn.Tag = fi.FullName;
                            bool amplifiedFile = Recording.IsFilenameAmplified(fi.FullName);
                            // Reflex recordings get image 11 and all others get 5;
                            // EvaluateTreeSelection only treats a node as a file when it has one
                            // of these images.
                            int imageIndex = ImageAccess.ImageFileAccess.GetRecordingType(fi.FullName) == Common.enAcquisitionType.Reflex ? 11 : 5;
                            tn.ImageIndex = imageIndex;
                            tn.SelectImageIndex = imageIndex;
                        }
                    }
                }
                catch { }
            }
            // Runs whatever _displayFiles is set to, so .mdl files can appear even when recordings
            // are hidden. It reads the folder a second time and adds its nodes after any .quavirex
            // nodes.
            if (_supportModalProjects)
            {
                try
                {
                    var files = Directory.GetFiles(parentPath);
                    List<FileInfo> sortedFiles = new List<FileInfo>();

                    foreach (string file in files)
                    {
                        sortedFiles.Add(new FileInfo(file));
                    }

                    var newOrder = sortedFiles.OrderByDescending(o => o.CreationTime).ToList();

                    foreach (FileInfo fi in newOrder)
                    {
                        if (fi.FullName.EndsWith(".mdl", StringComparison.OrdinalIgnoreCase))
                        {
                            string fileName = Path.GetFileName(fi.Name);
                            TreeListNode tn = fileTree.AppendNode(new object[] { fileName }, parent);
                            tn.Tag = fi.FullName;
                            int imageIndex = 79;
                            tn.ImageIndex = imageIndex;
                            tn.SelectImageIndex = imageIndex;
                        }
                    }
                }
                catch { }
            }

            try
            {
                foreach (var folder in Directory.GetDirectories(parent.Tag as string))
                {
                    DirectoryInfo di = new DirectoryInfo(folder);
                    if ((di.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        string pathName = parent.Tag as string;
                        // Strips the parent path and its separator from the child path. For the
                        // parent "C:\" (length 3, ends in a backslash) and the child "C:\Data",
                        // the name starts at 3 and is "Data". For the parent "C:\Data" (length 7)
                        // and the child "C:\Data\Logs", the index goes to 8 and gives "Logs".
                        int startIndex = pathName.Length;
                        if (!pathName.EndsWith(@"\"))
                            startIndex++;
                        string nodeName = folder.Substring(startIndex);
                        TreeListNode tn = fileTree.AppendNode(new object[] { nodeName }, parent);
                        tn.Tag = folder;
                        tn.ImageIndex = 1;
                        tn.SelectImageIndex = 1;
                        // Each subfolder gets its own placeholder, so it can open in turn and is
                        // read only then.
                        AddFakeChild(tn);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a dummy child so the tree shows an expand arrow before the folder has been read.
        /// fileTree_AfterExpand clears it out when the node opens.
        /// </summary>
        private void AddFakeChild(TreeListNode parent)
        {
            TreeListNode tn = parent.Nodes.Add(new object[] { new object[] { FAKE }, parent });
            tn.Tag = FAKE; // invalid path so we know it is a fake child
            // Image 0 is not one of the file images, so a selected placeholder counts as a
            // non-file node in EvaluateTreeSelection.
            tn.ImageIndex = 0;
            tn.SelectImageIndex = 0;
        }

        private void FileTree_SelectionChanged(object sender, EventArgs e)
        {
            EvaluateTreeSelection();
        }

        private void FileTree_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            EvaluateTreeSelection();
        }

        private void FileTree_MouseClick(object sender, MouseEventArgs e)
        {
            EvaluateTreeSelection();
        }

        /// <summary>
        /// Turns the tree selection into domain items for _lisd. Nodes whose image marks them as
        /// recordings or modal projects count as files. Any other node ends the scan.
        /// </summary>
        private void EvaluateTreeSelection()
        {
            // Copies the selection so the loop works on a fixed list.
            List<TreeListNode> selectedNodes = fileTree.Selection.ToList();
            bool allClear = true;
            List<IItem> selectedItems = new List<IItem>();

            foreach (TreeListNode tn in selectedNodes)
            {
                // A node counts as a file only when it has a string Tag and a file image. Files
                // that do not resolve to an item are skipped without error. The first node that is
                // not a file sets allClear to false and stops the loop, so items found before it
                // are still collected.
                if(tn.Tag is string)
                {
                    if (tn.ImageIndex == 5 || tn.ImageIndex == 11 || tn.ImageIndex == 79) // quavirex or mdl extension exists and is filetype
                    {
                        string filePath = tn.Tag as string;

                        if (filePath.EndsWith(".quavirex", StringComparison.OrdinalIgnoreCase))
                        {
                            Recording item = Recording.FindRecordingFromPath(filePath);                            
                            if (item == null)
                                continue;
                            selectedItems.Add(item);
                            continue;
                        }

                        // .mdl nodes carry image 79, which is accepted above, so this branch
                        // handles modal project files.
                        if (filePath.EndsWith(".mdl", StringComparison.OrdinalIgnoreCase))
                        {
                            ModalProject item = ModalProject.FindModalProjectFromPath(filePath);
                            if (item == null)
                                continue;
                            selectedItems.Add(item);
                            continue;
                        }

                        continue;
                    }
                }

                allClear = false;
                break;
            }

            // Example: a file and a folder are selected. The file resolves to an item, the folder
            // ends the loop, and with two nodes the message appears and _lisd gets null. A single
            // folder gets past this check, and _lisd then receives an empty list.
            if (selectedNodes.Count > 1 && !allClear)
            {
                MessageBox.Show("Invalid selection.  Selection may only contain files.", "Selection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Like the call below, this runs only when _lisd is set.
                if (_lisd != null)
                    _lisd(null);
                return;
            }

            if (_lisd != null)
                _lisd(selectedItems);

            // This runs for any single node whose Tag is a string or null, so it can pass a folder
            // path, a file path, the placeholder text, or null for the root.
            if (_fsd != null && selectedNodes.Count == 1)
            {
                foreach (TreeListNode tn in selectedNodes)
                {
                    if (tn.Tag is string || tn.Tag == null)
                        _fsd(tn.Tag as string);
                }
            }
        }

        /// <summary>
        /// Returns the focused node's Tag path, which may be a folder or a file, or an empty string
        /// when the Tag is not a string, as on the root.
        /// </summary>
        public string GetSelectedItem()
        {
            TreeListNode tn = fileTree.FocusedNode;
            if (tn.Tag is string)
                return tn.Tag as string;

            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Deselect child nodes before the node collapses
        /// </summary>
        /// <param name="e"></param>
        private void fileTree_BeforeCollapse(object sender, DevExpress.XtraTreeList.BeforeCollapseEventArgs e)
        {
            // Selected rows that disappear from view would otherwise still be part of
            // fileTree.Selection and would be reported by EvaluateTreeSelection.
            ClearChildNodes(e.Node);
        }


        /// <summary>
        /// Recursively deselect all child nodes
        /// </summary>
        /// <param name="node"></param>
        private void ClearChildNodes(TreeListNode node)
        {
            // Walks all descendants depth first, not just the direct children, so rows nested
            // several levels down are cleared too.
            foreach (TreeListNode child in node.Nodes)
            {
                if (child.Selected)
                    child.Selected = false;
                ClearChildNodes(child);
            }
        }

        /// <summary>
        /// Reacts only when the pointer is over a node; a double click on empty space or the scroll
        /// bar does nothing.
        /// </summary>
        private void fileTree_DoubleClick(object sender, EventArgs e)
        {
            DevExpress.XtraTreeList.TreeList tree = sender as DevExpress.XtraTreeList.TreeList;
            // Finds what lies under the pointer, using the current mouse position converted to
            // tree coordinates.
            DevExpress.XtraTreeList.TreeListHitInfo tli = tree.CalcHitInfo(tree.PointToClient(Control.MousePosition));
            if (tli.Node != null)
            {
                // The selection is reported again before _dcsd runs, so the callbacks already hold
                // the double-clicked item when the double-click action starts.
                EvaluateTreeSelection();
                if (_dcsd != null)
                {
                    _dcsd();
                }
            }
        }

        /// <summary>
        /// Marks the focused node's parent as selected; the focus itself stays where it is.
        /// </summary>
        public void SelectParent()
        {
            TreeListNode tn = fileTree.FocusedNode;
            if (tn != null && tn.ParentNode != null)
            {
                tn.ParentNode.Selected = true;
            }
        }

        /// <summary>
        /// Matches the drive nodes under the root against the drives present now. Nodes for drives
        /// that are still there stay as they are. New ready fixed or network drives get appended,
        /// and nodes whose drive is gone are removed. Network drives are added here without the
        /// "net use" check that InitialPopulate makes.
        /// </summary>
        public void UpdateDrives()
        {
            DriveInfo[] currentDrives = DriveInfo.GetDrives();

            #region Find found drives
            List<string> foundDrives = new List<string>();

            foreach(TreeListNode node in _rootNode.Nodes)
            {
                // Drive roots such as "C:\" are three characters long, so a Tag shorter than 4
                // marks a drive node; the shortcut nodes carry longer paths.
                if(node.Tag!=null && ((string)node.Tag).Length < 4)
                {
                    foundDrives.Add((string)node.Tag);
                }
            }
            #endregion Find found drives

            #region Remove found drives from contention to be added back
            foreach (DriveInfo drive in currentDrives)
                if (drive.IsReady)
                    if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Network)
                    {
                        string foundThisDrive = string.Empty;

                        foreach(string driveName in foundDrives)
                        {
                            if(driveName == drive.Name)
                            {
                                foundThisDrive = driveName;
                                break;
                            }
                        }

                        if (!string.IsNullOrEmpty(foundThisDrive))
                        {
                            // A drive that is matched leaves the list, so whatever is left
                            // afterwards belongs to drives that have disappeared.
                            foundDrives.Remove(foundThisDrive);
                        }
                        else
                        {
                            string driveLabel;
                            string driveNameWithoutBackslash = drive.Name.Substring(0, drive.Name.Length - 1);
                            // New drives are labelled from VolumeLabel, for example "Local Disk
                            // (E:)" when it is empty or "Backup (E:)" when it is set, not by the
                            // shell name GetDriveLabel gives at startup.
                            if (string.IsNullOrEmpty(drive.VolumeLabel))
                            {
                                driveLabel = @"Local Disk (" + driveNameWithoutBackslash + ")";
                            }
                            else
                            {
                                driveLabel = drive.VolumeLabel + @" (" + driveNameWithoutBackslash + ")";
                            }
                            
                            TreeListNode tn = fileTree.AppendNode(new object[] { driveLabel }, _rootNode, drive.Name);
                            tn.ImageIndex = 17;
                            tn.SelectImageIndex = 17;
                            tn.Tag = drive.Name;
                            AddFakeChild(tn);                            
                        }
                    }
            #endregion Remove found drives from contention to be added back

            #region Get rid of remaining found drives
            // Removes the first root child whose Tag equals each stale drive name.
            foreach(string removeDriveName in foundDrives)
            {
                TreeListNode tline = null;
                
                foreach(TreeListNode node in _rootNode.Nodes)
                {
                    if(node.Tag!=null && (string)node.Tag == removeDriveName)
                    {
                        tline = node;
                        break;
                    }
                }
                
                if(tline!=null)
                    _rootNode.Nodes.Remove(tline);
            }
            #endregion Get rid of remaining found drives
        }

        /// <summary>
        /// Draws a focus rectangle around the focused node's cell and then the normal cell content.
        /// Setting Handled keeps the tree from painting that cell a second time.
        /// </summary>
        private void tree_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
        {
            if (e.Node.Focused)
            {
                // The rectangle is one pixel narrower than the cell, so its right edge stays
                // inside the cell bounds.
                System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(e.Bounds.X, e.Bounds.Y, (e.Bounds.Width - 1), e.Bounds.Height);
                e.Cache.Paint.DrawFocusRectangle(e.Graphics, bounds, e.Appearance.GetForeColor(), e.Appearance.GetBackColor());
            }
            fileTree.Painter.DefaultPaintHelper.DrawNodeCell(e);
            e.Handled = true;
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Decides whether a mapped drive is usable by reading the output of "net use". It returns
        /// false for an empty path, a path with no root, no matching line, or any failure while
        /// starting or reading the process.
        /// </summary>
        private static bool IsNetworkPathAvailable(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            // For "Z:", GetPathRoot gives "Z:", and that is the text searched for in each output
            // line.
            string root = Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(root))
                return false;
            try
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("net", "use");
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                // Redirecting output needs UseShellExecute off. With CreateNoWindow the command
                // runs without a console window, and ReadToEnd waits until it has finished.
                psi.UseShellExecute = false;
                string output;
                using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
                {
                    output = p.StandardOutput.ReadToEnd();
                }
                foreach (string line in output.Split('\n'))
                {
                    // A line must both start with "OK" and mention the root, so a mapping listed
                    // with any other status does not count.
                    if (line.Contains(root) && line.StartsWith("OK"))
                        return true;
                }
            }
            catch (Exception exc)
            {
                // Failures go to the trace output and are not shown to the user.
                System.Diagnostics.Trace.WriteLine("IsNetworkPathAvailable(" + path + ") threw an exception " + exc.Message);
                return false;
            }
            return false;
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Disposes the designer container if it was created, then lets the base class dispose the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup. BeforeCollapse, DoubleClick and CustomDrawNodeCell are wired here;
        /// expand and selection events are wired in the constructor, because they depend on its
        /// arguments.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileTree = new DevExpress.XtraTreeList.TreeList();
            ((System.ComponentModel.ISupportInitialize)(this.fileTree)).BeginInit();
            this.SuspendLayout();
            // 
            // fileTree
            // 
            this.fileTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileTree.Location = new System.Drawing.Point(0, 0);
            this.fileTree.Name = "fileTree";
            this.fileTree.OptionsBehavior.Editable = false;
            this.fileTree.OptionsBehavior.ShowEditorOnMouseUp = true;
            this.fileTree.OptionsSelection.KeepSelectedOnClick = false;
            this.fileTree.OptionsView.ShowColumns = false;
            this.fileTree.OptionsView.ShowHorzLines = false;
            this.fileTree.OptionsView.ShowIndicator = false;
            this.fileTree.OptionsView.ShowVertLines = false;
            this.fileTree.OptionsMenu.EnableColumnMenu = false;
            this.fileTree.OptionsMenu.EnableFooterMenu = false;
            this.fileTree.OptionsMenu.EnableNodeMenu = false;
            this.fileTree.Size = new System.Drawing.Size(401, 374);
            this.fileTree.TabIndex = 2;
            this.fileTree.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.None;
            this.fileTree.BeforeCollapse += new DevExpress.XtraTreeList.BeforeCollapseEventHandler(this.fileTree_BeforeCollapse);
            this.fileTree.DoubleClick += new System.EventHandler(this.fileTree_DoubleClick);
            this.fileTree.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.tree_CustomDrawNodeCell);
            // 
            // CustomFileBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fileTree);
            this.Name = "CustomFileBrowser";
            this.Size = new System.Drawing.Size(401, 374);
            ((System.ComponentModel.ISupportInitialize)(this.fileTree)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }

    /// <summary>
    /// Loads three icon sets, in 16, 32 and 64 pixel sizes, from PNG strips embedded in the
    /// assembly, once at construction.
    /// </summary>
    public class HierarchyImageProvider
    {
        /// <summary>
        /// Tiles of the context-menu strip (images_contextMenu) for the new-item buttons: the same
        /// ones the browse menus give New Folder, New Asset and New Modal Container.
        /// </summary>
        public enum enImage
        {
            Folder = 4,
            Asset = 5,
            ModalContainer = 6
        }

        private ImageList _images_16;
        private ImageList _images_32;
        private ImageList _images_64;

        public HierarchyImageProvider()
        {
            _images_16 = new ImageList();
            _images_16.ColorDepth = ColorDepth.Depth24Bit;
            _images_16.ImageSize = new System.Drawing.Size(16, 16);
            // AddStrip cuts the bitmap into tiles as wide as ImageSize, so a strip 160 pixels wide
            // becomes ten 16×16 images, numbered from the left starting at 0.
            System.Drawing.Bitmap src = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.hierarchyImages_16.png"));
            _images_16.Images.AddStrip(src);
            _images_32 = new ImageList();
            _images_32.ColorDepth = ColorDepth.Depth24Bit;
            _images_32.ImageSize = new System.Drawing.Size(32, 32);
            src = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_32.png"));
            _images_32.Images.AddStrip(src);
            _images_64 = new ImageList();
            _images_64.ColorDepth = ColorDepth.Depth24Bit;
            _images_64.ImageSize = new System.Drawing.Size(64, 64);
            src = new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.hierarchyImages_64.png"));
            _images_64.Images.AddStrip(src);
        }

        /// <summary>
        /// Returns the same ImageList on every call, so all callers share one instance and see any
        /// change made to it.
        /// </summary>
        public ImageList GetSmallImages()
        {
            return _images_16;
        }

        public ImageList GetMediumImages()
        {
            return _images_32;
        }

        public ImageList GetLargeImages()
        {
            return _images_64;
        }
    }
}
