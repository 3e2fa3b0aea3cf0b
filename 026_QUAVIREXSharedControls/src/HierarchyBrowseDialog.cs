/*
 * Lets the user pick an item in a hierarchy tree for a new recording, and accepts OK only when the
 * choice implements IRecordingParent. The embedded HierarchyTree reports selections to
 * OnItemSelected, which sets _selectedItem and enables the create buttons allowed for that item
 * type. The buttons, the context menu and F2 all go through OnActionRequested, which acts on
 * _selectedItem and raises HierarchyItemCreated or HierarchyItemChanged. The tree is filled lazily
 * by LoadHierarchy on Load or SetSelectedItem, guarded by _hierarchyLoaded. In enhanced mode a
 * split view also shows thumbnails of the selected parent's files; otherwise the split container
 * is removed and panelTree is placed by hand on every resize.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Emgu.CV;
using QUAVIREX.Segmentation;
using Hierarchy;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using System.Linq;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Modal dialog for a user to browse the item hierarchy
    /// </summary>
    public partial class HierarchyBrowseDialog : XtraForm
    {
        /// <summary>
        /// Image list for the browse tree
        /// </summary>
        private ImageList _imageList;
        /// <summary>
        /// Tree - large layout
        /// </summary>
        private HierarchyTree _tree;
        /// <summary>
        /// Supplies the small images the tree uses for its nodes.
        /// </summary>
        private HierarchyImageProvider _hip;

        /// <summary>
        /// Set by OnItemSelected when the tree reports a selection, and again on RenameCompleted;
        /// null until then, and OnActionRequested does nothing while it is null.
        /// </summary>
        private IItem _selectedItem;
        /// <summary>
        /// Its DatabaseID picks the root that fills the tree, and UpdateTree searches for items
        /// under it.
        /// </summary>
        private IItem _company;
        /// <summary>
        /// Item to refresh and show after the first population; may be null.
        /// </summary>
        private IItem _currentItem;
        /// <summary>
        /// Supplies the keywords used in tooltips, messages and default names for new items;
        /// OnSharedPrefsChanged can replace it.
        /// </summary>
        private AppSettingsShared _appSettingsShared;

        /// <summary>
        /// Set by LoadHierarchy and cleared by RebuildHierarchy, so Load and SetSelectedItem fill
        /// the tree only when it is false.
        /// </summary>
        private bool _hierarchyLoaded;

        /// <summary>
        /// context menu provider
        /// </summary>
        private HierarchyBrowse_ContextMenuProvider _cmp;


        /// <summary>
        /// setting to toggle to show either the Tree or 
        /// the available measurement locations when the selected project is a job.
        /// Default to false.
        /// </summary>
        private bool _enhancedMode = false;

        /// <summary>
        /// Created only in enhanced mode and filled in step with imageSlider1.Images, so a slider
        /// index is also an index into this list; null in standard mode.
        /// </summary>
        private List<AvailableFileItem> _listAvailFiles;
        private bool _modalMode;

        #region  events 
        /// <summary>
        /// Raised with the Id of each folder, asset, measurement location or job created through
        /// OnActionRequested.
        /// </summary>
        public event HierarchyItemCreatedDelegate HierarchyItemCreated;
        /// <summary>
        /// Event raised when something changes in the DAL
        /// Depending upon the Id of this event, sender can update itself
        /// by re querying the database
        /// </summary>
        public event HierarchyChangedDelegate HierarchyItemChanged;

        #endregion

        #region Modal Mode UI
        /// <summary>
        /// Chooses which nodes the tree includes and whether the New Job button is shown; the
        /// setter uses _tree, so it must not run before the tree is built.
        /// </summary>
        public bool ModalMode
        {
            get
            {
                return _modalMode;
            }
            set
            {
                _modalMode = value;
                // Both branches set IncludeModalProjects to false; only IncludeModalNodes and the
                // job button differ.
                if (value == true)
                {
                    _tree.IncludeModalNodes = true;
                    _tree.IncludeModalProjects = false;
                    this.buttonNewJob.Visible = false;
                    this.buttonNewJob.Enabled = false;
                }
                else
                {
                    _tree.IncludeModalNodes = false;
                    _tree.IncludeModalProjects = false;
                    this.buttonNewJob.Visible = true;
                    this.buttonNewJob.Enabled = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gap in pixels used by every manual layout method below.
        /// </summary>
        private int _margin = 8;

        /// <summary>
        /// Constructor.  
        /// </summary>
        /// <param name="currentItem">The currently selected meas loc, or null.  Opens with show default no items selected</param>
        public HierarchyBrowseDialog(IItem company, IItem currentItem, AppSettingsShared appSettingsShared, Icon icon = null
            ,bool enhancedMode = false, bool modalMode = false)
        {
            // Must be set before the layout branch below and before the closing resize call, which
            // both read it.
            _enhancedMode = enhancedMode;

            // Creates the designer controls; everything below uses them.
            InitializeComponent();

            // Original UI, with panel placement
            if (!_enhancedMode)
            {
                // For standard mode, remove unneeded controls
                Controls.Remove(splitContainerControl1);
                // Adding panelTree to the form moves it out of the removed split panel; Dock None
                // leaves its placement to PositionPanelTree_StandardMode.
                Controls.Add(panelTree);
                panelTree.Dock = DockStyle.None;
                // Starting size; touch mode below replaces it with 800 by 500.
                this.Size = new Size(400, 500);
            }
            else
            {
                // Only enhanced mode needs the file list that backs the image slider.
                _listAvailFiles = new List<AvailableFileItem>();
                this.Size = new Size(700, 500);
            }

            // Larger font under touch UI (14.25 against 9.75); later applied to the instruction
            // label and the OK and Cancel buttons.
            Font f = WindowsFormsSettings.TouchUIMode == DevExpress.LookAndFeel.TouchUIMode.True ?
                new Font("Segoe UI", 14.25f) : new Font("Segoe UI", 9.75f);

            if (icon != null)
            {
                this.Icon = icon;
            }

            // image list
            _imageList = new ImageList();
            // AddStrip cuts the strip into 16 by 16 images, which are later picked by index for
            // the buttons.
            _imageList.ColorDepth = ColorDepth.Depth24Bit;
            _imageList.ImageSize = new Size(16, 16);
            _imageList.Images.AddStrip(global::QUAVIREX.Shared.Controls.Properties.Resources.images_contextMenu);

            _company = company;
            _currentItem = currentItem;
            _appSettingsShared = appSettingsShared;

            _hip = new HierarchyImageProvider();

            // The tree calls back through these two delegates; context menu clicks arrive at
            // OnContextMenuItemClick.
            ItemSelectedDelegate isd = new ItemSelectedDelegate(this.OnItemSelected);
            ActionRequestedDelegate ard = new ActionRequestedDelegate(OnActionRequested);
            _cmp = new HierarchyBrowse_ContextMenuProvider(new EventHandler(OnContextMenuItemClick));

            _tree = new HierarchyTree(isd, ard, null, _hip.GetSmallImages(), _cmp, false, true, false, false, null, null, false);
            _tree.SetAppSettingsShared(_appSettingsShared);
            _tree.Dock = DockStyle.Fill;
            // A double-click can close the dialog directly, see OnDoubleClickSelection.
            _tree.SetDoubleClickSelectionDelegate(OnDoubleClickSelection);

            // Set only after _tree exists, because the setter configures the tree.
            ModalMode = modalMode;

            panelTree.Controls.Add(_tree);

            this.buttonNewFolder.Image = _imageList.Images[4];
            this.buttonNewAsset.Image = _imageList.Images[5];
            // In modal mode the measurement location button uses the same image index as the
            // folder button.
            this.buttonNewMeasLoc.Image = ModalMode == false ? _imageList.Images[32] : _imageList.Images[4];
            this.buttonNewJob.Image = _imageList.Images[6];

            // UpdateText sets the same four tooltips again after the keywords change.
            this.toolTipMeasLoc.SetToolTip(this.buttonNewFolder, "New " + _appSettingsShared.FolderKeyword);
            this.toolTipMeasLoc.SetToolTip(this.buttonNewAsset, "New " + _appSettingsShared.AssetKeyword);
            this.toolTipMeasLoc.SetToolTip(this.buttonNewMeasLoc, "New " + _appSettingsShared.MeasLocKeyword);
            this.toolTipMeasLoc.SetToolTip(this.buttonNewJob, "New " + _appSettingsShared.JobKeyword);
            labelInstruction.Font = f;
            buttonOK.Font = f;
            buttonCancel.Font = f;

            // UI updates for touch mode
            if (WindowsFormsSettings.TouchUIMode == DevExpress.LookAndFeel.TouchUIMode.True)
            {
                // Touch mode enlarges the form and buttons for finger input.
                this.Size = new Size(800, 500);
                this.buttonNewFolder.Size = new Size(55, 44);
                this.buttonNewAsset.Size = new Size(55, 44);
                this.buttonNewMeasLoc.Size = new Size(55, 44);
                this.buttonNewJob.Size = new Size(55, 44);
                buttonOK.Size = new Size(149, 50);
                buttonCancel.Size = new Size(149, 50);
            }

            // Places OK and Cancel for the starting size once; the handler does not read its event
            // argument, so null is passed.
            HierarchyBrowseDialog_Resize(this, null);
        }



        #region event handlers
        /// <summary>
        /// With no subscribers the null-conditional call does nothing.
        /// </summary>
        public void NotifyHierarchyItemCreated(Guid context)
        {
            HierarchyItemCreated?.Invoke(context);
        }

        /// <summary>
        /// Raises the event HierarchyChanged if there are registered
        /// listeners.  
        /// </summary>
        /// <param name="context"></param>
        public void NotifyHierarchyChanged(Guid context)
        {
            HierarchyItemChanged?.Invoke(context);
        }


        /// <summary>
        /// Escape closes without setting DialogResult, so the FormClosing check does not block it
        /// unless DialogResult is already OK.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg,
                                    System.Windows.Forms.Keys keyData)
        {

            // Close the dialog when the escape key is pressed.
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            // F2 starts an in-place rename of the selection and is consumed even when nothing is
            // selected; OnActionRequested does not read the ContextItem argument.
            if (keyData == Keys.F2)
            {
                if (_selectedItem != null)
                {
                    OnActionRequested(enItemActionType.RenameRequested, _selectedItem as ContextItem);
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Skips loading when SetSelectedItem has already filled the tree before the form was
        /// shown.
        /// </summary>
        private void HierarchyBrowseDialog_Load(object sender, EventArgs e)
        {
            if (!_hierarchyLoaded)
            {
                LoadHierarchy();
            }
        }

        /// <summary>
        /// Fills the tree from the company's database root, then refreshes the starting item and
        /// its node; sets the flag so later calls to Load and SetSelectedItem skip this work.
        /// </summary>
        private void LoadHierarchy()
        {
            IItem root = Root.GetRoot(_company.DatabaseID);
            _tree.InitialPopulate(root);
            if (_currentItem != null)
            {
                _currentItem.Refresh();
                _tree.RefreshNode(_currentItem, true, false);
            }

            _hierarchyLoaded = true;
        }


        /// <summary>
        /// Ensure that a valid Meas Loc is selected 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeasLocBrowseDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;

            if (_selectedItem == null || (!(_selectedItem is IRecordingParent)))
            {
                string message = "Please select a " + _appSettingsShared.MeasLocKeyword + " location or a " + _appSettingsShared.JobKeyword + ".";
                string caption = "Select " + _appSettingsShared.MeasLocKeyword + " or " + _appSettingsShared.JobKeyword;
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }



        #endregion


        #region Public API
        /// <summary>
        /// Can be called before the dialog is shown, because it loads the hierarchy first; it does
        /// not set _selectedItem itself, which changes only when the tree reports the selection.
        /// </summary>
        public void SetSelectedItem(IItem selectedItem)
        {
            if (!_hierarchyLoaded)
            {
                LoadHierarchy();
            }

            _tree.RefreshNode(selectedItem, true, false);
        }
        /// <summary>
        /// Refreshes the item before returning it; returns null if nothing was ever selected.
        /// </summary>
        public IItem GetSelectedItem()
        {
            if (_selectedItem != null)
            {
                _selectedItem.Refresh();
            }
            return _selectedItem;
        }
        #endregion

        
        /// <summary>
        /// Enables the create buttons by type: company and folder allow folder and asset, asset
        /// allows measurement location and job, anything else allows none. Visibility is unchanged,
        /// so in modal mode the job button stays hidden even when enabled.
        /// </summary>
        private void OnItemSelected(IItem selectedItem, IItem parent)
        {                                              
            _selectedItem = selectedItem;

            switch (_selectedItem.Type)
            {
                case enItemType.itCompany:
                    this.buttonNewFolder.Enabled = true;
                    this.buttonNewAsset.Enabled = true;
                    this.buttonNewMeasLoc.Enabled = false;
                    this.buttonNewJob.Enabled = false;
                    break;

                case enItemType.itFolder:
                    this.buttonNewFolder.Enabled = true;
                    this.buttonNewAsset.Enabled = true;
                    this.buttonNewMeasLoc.Enabled = false;
                    this.buttonNewJob.Enabled = false;
                    break;
                case enItemType.itAsset:
                    this.buttonNewFolder.Enabled = false;
                    this.buttonNewAsset.Enabled = false;
                    this.buttonNewMeasLoc.Enabled = true;
                    this.buttonNewJob.Enabled = true;
                    break;
                case enItemType.itMeasurementLocation:
                    this.buttonNewFolder.Enabled = false;
                    this.buttonNewAsset.Enabled = false;
                    this.buttonNewMeasLoc.Enabled = false;
                    this.buttonNewJob.Enabled = false;
                    break;

                default:
                    this.buttonNewFolder.Enabled = false;
                    this.buttonNewAsset.Enabled = false;
                    this.buttonNewMeasLoc.Enabled = false;
                    this.buttonNewJob.Enabled = false;
                    break;
            }

            // update the image details panel
            if (_enhancedMode)
            {
                PopulateImageSlider();
            }
        }

        /// <summary>
        /// Does not reload now; the tree is filled again on the next Load or SetSelectedItem.
        /// </summary>
        public void RebuildHierarchy()
        { 
            _hierarchyLoaded = false;
        }

        /// <summary>
        /// Refresh the hierarchy
        /// </summary>
        public void HierarchyChanged()
        {
            LoadHierarchy();
        }


        private void OnDoubleClickSelection()
        {
            // Only a measurement location closes the dialog on double-click; the close still
            // passes through the FormClosing check.
            if (_selectedItem.Type == enItemType.itMeasurementLocation)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Receive the context menu items select event and determine if they are rename, add or remove, and delegate accordingly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnContextMenuItemClick(object sender, EventArgs e)
        {
            // Menu items without a Tag are ignored; a tagged item's action is applied to
            // _selectedItem, not to a passed item.
            DXMenuItem mi = sender as DXMenuItem;
            if (mi.Tag != null)
            {
                // Extract the action from the tag
                enItemActionType action = (enItemActionType)mi.Tag;

                OnActionRequested(action, null);
            }
        }

        /// <summary>
        /// INTERNAL METHOD.  THIS METHOD IS FOR USE WITHOUT THE CONTEXT MENU, AND SHOULD NOT BE USED IF NOT NECESSARY!!
        /// </summary>
        /// <param name="action"></param>
        /// <param name="currentItem"></param>
        /// <param name="state"></param>
        public void OnActionRequested(enItemActionType action, ContextItem currentItem, enActionState state = enActionState.None)
        {
            if (_selectedItem == null)
            {
                return;
            }

            try
            {
                if (action == enItemActionType.RenameRequested)
                {
                    _tree.RenameCurrentItem();
                }
                else if (action == enItemActionType.RenameCompleted)
                {
                    // The rename was done inside the tree, so the selection is read back from it
                    // before Update and the change notification.
                    _selectedItem = _tree.GetSelectedItem();
                    _selectedItem.Update();
                    NotifyHierarchyChanged(_selectedItem.Id);
                }
                else if (action == enItemActionType.Delete)
                {
                    // Should not be possible through this dialog context menu
                }
                else if (action == enItemActionType.NewFolder)
                {
                    // Create under the selection, reload its node, select the new child and start
                    // renaming it so the user can replace the default name, then notify listeners.
                    IItem selItem = _selectedItem;
                    IItem newFolder = Folder.CreateFolder(selItem, "New " + _appSettingsShared.FolderKeyword, string.Empty);
                    // Clearing Children makes the parent reload its children, so the refresh can
                    // find the new node.
                    selItem.Children = null;
                    _tree.RefreshNode(selItem, false, true);
                    _tree.SelectChildNode(newFolder);
                    _tree.RenameCurrentItem();
                    NotifyHierarchyItemCreated(newFolder.Id);
                }
                else if (action == enItemActionType.NewAsset)
                {
                    IItem selItem = _selectedItem;
                    IItem newAsset = Asset.CreateAsset(selItem, "New " + _appSettingsShared.AssetKeyword, string.Empty);
                    _tree.RefreshNode(selItem, false, true);
                    _tree.SelectChildNode(newAsset);
                    _tree.RenameCurrentItem();
                    NotifyHierarchyItemCreated(newAsset.Id);

                }
                else if (action == enItemActionType.NewMeasLoc)
                {
                    IItem selItem = _selectedItem;
                    IItem newMeasLoc = MeasurementLocation.CreateMeasurementLocation(selItem, "New " + _appSettingsShared.MeasLocKeyword, string.Empty);
                    selItem.Children = null;
                    _tree.RefreshNode(selItem, false, true);
                    _tree.SelectChildNode(newMeasLoc);
                    _tree.RenameCurrentItem();
                    NotifyHierarchyItemCreated(newMeasLoc.Id);
                }
                else if (action == enItemActionType.NewJob)
                {
                    IItem selItem = _selectedItem;
                    IItem newJob = Job.CreateJob(selItem, "New " + _appSettingsShared.JobKeyword, string.Empty);
                    selItem.Children = null;
                    _tree.RefreshNode(selItem, false, true);
                    _tree.SelectChildNode(newJob);
                    _tree.RenameCurrentItem();
                    NotifyHierarchyItemCreated(newJob.Id);
                }

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("OnActionRequested threw an exception " + ex.Message + " " + ex.StackTrace);
            }
        }

        #region Actions
        private void buttonNewFolder_Click(object sender, EventArgs e)
        {
            OnActionRequested(enItemActionType.NewFolder, null);
        }
        private void buttonNewAsset_Click(object sender, EventArgs e)
        {
            OnActionRequested(enItemActionType.NewAsset, null);
        }
        private void buttonNewMeasLoc_Click(object sender, EventArgs e)
        {
            OnActionRequested(enItemActionType.NewMeasLoc, null);
        }
        private void buttonNewJob_Click(object sender, EventArgs e)
        {
            OnActionRequested(enItemActionType.NewJob, null);
        }

        #endregion

        #region Refresh Tree Updates
        /// <summary>
        /// Tries the id as a measurement location, then an asset, then a folder, each within
        /// _company, and refreshes the parent's node; an id not found by any of the three lookups,
        /// or whose parent is null, is removed from the tree.
        /// </summary>
        public void UpdateTree(Guid itemId)
        {
            IItem parentItem = null;
            MeasurementLocation ml = MeasurementLocation.FindFromId(itemId, _company);
            if (ml != null)
            {
                parentItem = ml.Parent;
            }
            else
            {
                Asset childAsset = Asset.FindFromId(itemId, _company);
                if (childAsset != null)
                {
                    parentItem = childAsset.Parent;
                }
                else
                {
                    Folder childFolder = Folder.FindFromId(itemId, _company);
                    if (childFolder != null)
                    {
                        parentItem = childFolder.Parent;
                    }
                }
            }

            if (parentItem == null)
            {
                _tree.RemoveItem(itemId);
            }
            else
            {
                _tree.RefreshNode(parentItem, false, true);
            }
        }

        #endregion

        /// <summary>
        /// Clears and refills both the slider and _listAvailFiles in the same order so their
        /// indexes match; only IRecordingParent selections add thumbnails, and the header names a
        /// job or a measurement location.
        /// </summary>
        public void PopulateImageSlider()
        {
            // Clear out the image slider and files list
            _listAvailFiles.Clear();
            imageSlider1.Images.Clear();

            if (_selectedItem is IRecordingParent)
            {
                // Add Available Measurement Locations thumbnails to image slider
                foreach (var item in AvailableFileItem.GetAvailableFileItems(_selectedItem))
                {
                    imageSlider1.Images.Add(item.Thumbnail);
                    _listAvailFiles.Add(item);
                }

                labelImgSlider.Text = (_selectedItem is Job)
                    ? _appSettingsShared.JobKeyword + " Contents..."
                    : _appSettingsShared.MeasLocKeyword + " Contents...";

                // Called directly so the caption and layout follow the new list even if the slider
                // raises no event.
                ImageSlider_ImageChanged(this, null);

                PanelContent_Resize(this, null);
            }
        }

        #region Layout Controls
        /// <summary>
        /// Shows the name of the file at the slider's current index, or clears the caption when the
        /// list is empty, then centres the caption.
        /// </summary>
        private void ImageSlider_ImageChanged(object sender, ImageChangedEventArgs e)
        {
            if (_listAvailFiles.Count == 0)
            {
                labelContent.Text = string.Empty;
            }
            else
            {
                int index = imageSlider1.CurrentImageIndex;
                var file = _listAvailFiles[index];

                labelContent.Text = file.AvailableFileLink.Name;
            }

            AlignContentLabel();
        }
        #endregion

        #region Sizing Logic

        /// <summary>
        /// Pins OK and Cancel to the bottom right; with a 586 wide client area OK goes to x 397 and
        /// Cancel to x 487, both 35 above the bottom.
        /// </summary>
        private void HierarchyBrowseDialog_Resize(object sender, EventArgs e)
        {
            buttonOK.Location = new Point(this.ClientSize.Width - 189, this.ClientSize.Height - 35);
            buttonCancel.Location = new Point(this.ClientSize.Width - 99, this.ClientSize.Height - 35);

            if (!_enhancedMode)
            {
                PositionPanelTree_StandardMode();
            }
        }

        /// <summary>
        /// Repeats the standard-mode placement once the form is on screen.
        /// </summary>
        private void HierarchyBrowseDialog_Shown(object sender, EventArgs e)
        {
            if (!_enhancedMode)
            {
                PositionPanelTree_StandardMode();
            }
        }

        /// <summary>
        /// Based on the original method
        /// </summary>
        private void PositionPanelTree_StandardMode()
        {
            panelTree.Location = new Point(_margin, tablePanel1.Bottom + _margin);
            panelTree.Size = new Size(this.ClientSize.Width - _margin * 2,
                this.ClientSize.Height - tablePanel1.Height - stackPanelBottom.Height - _margin);
        }

        /// <summary>
        /// Insets the tree by the margin on the left, right and top of the split panel, with no
        /// margin at the bottom.
        /// </summary>
        private void SplitPanel1_Resize(object sender, EventArgs e)
        {
            panelTree.Location = new Point(_margin, _margin);
            panelTree.Size = new Size(splitContainerControl1.Panel1.ClientSize.Width - _margin * 2,
                splitContainerControl1.Panel1.ClientSize.Height - _margin);
        }

        /// <summary>
        /// Width keeps the slider's current left offset on both sides and height leaves 100 pixels,
        /// then the slider is centred. For a 311 by 436 panel with x 17 the slider becomes 277 by
        /// 336 at (17, 50), the header sits 18 above it at y 32, and the caption goes below.
        /// </summary>
        private void PanelContent_Resize(object sender, EventArgs e)
        {
            imageSlider1.Size = new Size(
                panelContent.Width - (imageSlider1.Location.X * 2)
                , panelContent.Height - 100);

            imageSlider1.Location = new Point(
                panelContent.Width / 2 - imageSlider1.Width / 2,
                panelContent.Height / 2 - imageSlider1.Height / 2);


            labelImgSlider.Location = new Point(imageSlider1.Location.X, imageSlider1.Location.Y - 18);
            AlignContentLabel();
        }

        /// <summary>
        /// Centres the caption under the slider, one margin below its bottom edge.
        /// </summary>
        private void AlignContentLabel()
        {
            labelContent.Location = new Point(
                imageSlider1.Width / 2 - labelContent.Width / 2 + imageSlider1.Location.X,
                imageSlider1.Bottom + _margin);
        }
        #endregion


        #region PUBLIC API
        /// <summary>
        /// Replaces the default collection and measurement location text in the given title and
        /// instructions with the current keywords, then refreshes the context menu items and the
        /// button tooltips to match.
        /// </summary>
        public void UpdateText(string title, string instructions)
        {
            this.Text = title
                .Replace(AppSettingsShared.DEFAULT_COLLECTION_TEXT, _appSettingsShared.JobKeyword)
                .Replace(AppSettingsShared.DEFAULT_MEASLOC_TEXT, _appSettingsShared.MeasLocKeyword);

            this.labelInstruction.Text = instructions
                .Replace(AppSettingsShared.DEFAULT_COLLECTION_TEXT, _appSettingsShared.JobKeyword)
                .Replace(AppSettingsShared.DEFAULT_MEASLOC_TEXT, _appSettingsShared.MeasLocKeyword);

            // Update the tree context menu actions and navigates
            _cmp.UpdateItemsBasedOnKeywords(_appSettingsShared);


            this.toolTipMeasLoc.SetToolTip(this.buttonNewFolder, "New " + _appSettingsShared.FolderKeyword);
            this.toolTipMeasLoc.SetToolTip(this.buttonNewAsset, "New " + _appSettingsShared.AssetKeyword);
            this.toolTipMeasLoc.SetToolTip(this.buttonNewMeasLoc, "New " + _appSettingsShared.MeasLocKeyword);
            this.toolTipMeasLoc.SetToolTip(this.buttonNewJob, "New " + _appSettingsShared.JobKeyword);
        }

        /// <summary>
        /// Only swaps the reference: tooltips and labels change when UpdateText runs, and the tree
        /// is not given the new settings here.
        /// </summary>
        public void OnSharedPrefsChanged(AppSettingsShared ass)
        {
            _appSettingsShared = ass;
        }

        #endregion

    }
}
