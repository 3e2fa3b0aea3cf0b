/*
 * A modal dialog that hosts a HierarchyTree so the user can pick a ModalContainer, or a
 * ModalProject when includeProjects is set, and can create folders, assets and modal containers
 * along the way. The constructor builds the tree and wires its selection, action, context-menu and
 * double-click callbacks back into this form. Load populates the tree once, guarded by
 * _hierarchyLoaded. OnItemSelected tracks the current item and turns the creation buttons on or
 * off. Every creation and rename goes through OnActionRequested, which raises HierarchyItemCreated
 * or HierarchyItemChanged, and FormClosing refuses an OK result unless the right item type is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Hierarchy;
using QUAVIREX.Licensing;

namespace QUAVIREX.Shared.Controls
{
    public class ModalHierarchyBrowseDialog : DevExpress.XtraEditors.XtraForm
    {
        #region Public Events

        /// <summary>
        /// Raised with the Id of each folder, asset or modal container created from this dialog.
        /// </summary>
        public event HierarchyItemCreatedDelegate HierarchyItemCreated;

        /// <summary>
        /// Raised with the item's Id after a rename has been written back.
        /// </summary>
        public event HierarchyChangedDelegate HierarchyItemChanged;

        #endregion

        #region Public Methods

        public void NotifyHierarchyItemCreated(Guid context)
        {
            HierarchyItemCreated?.Invoke(context);
        }

        public void NotifyHierarchyChanged(Guid context)
        {
            HierarchyItemChanged?.Invoke(context);
        }
        #endregion

        #region Constructors

        public ModalHierarchyBrowseDialog(IItem company, IItem currentItem, AppSettingsShared appSettingsShared, bool includeProjects)
        {
            InitializeComponent();
            _includeProjects = includeProjects;

            //Underlying tree requires a Panel as its parent
            Controls.Add(panelTree);
            // Docking is switched off so that PositionPanelTree_StandardMode can place the panel
            // by hand between tablePanel1 and stackPanelBottom.
            panelTree.Dock = DockStyle.None;
            // This is the non-touch size; touch mode widens it to 800x500 further down.
            this.Size = new Size(400, 500);

            Font uiFont;
            // The larger font is used in touch mode, and the same font is then applied to the
            // label and the OK and Cancel buttons.
            if (DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode == DevExpress.LookAndFeel.TouchUIMode.True)
                uiFont = new Font("Segoe UI", 14.25f);
            else
                uiFont = new Font("Segoe UI", 9.75f);

            _imageList = new ImageList();
            _imageList.ColorDepth = ColorDepth.Depth24Bit;
            _imageList.ImageSize = new Size(16, 16);
            // AddStrip cuts the strip into 16-pixel-wide images; the button icons below index into
            // it with HierarchyImageProvider.enImage values.
            _imageList.Images.AddStrip(Properties.Resources.images_contextMenu);

            _company = company;
            _currentItem = currentItem;
            _appSettingsShared = appSettingsShared;

            _hip = new HierarchyImageProvider();
            // These delegates send tree selection and tree actions back into OnItemSelected and
            // OnActionRequested, so keyboard, context-menu and button paths all end in the same
            // handlers.
            ItemSelectedDelegate isd = new ItemSelectedDelegate(OnItemSelected);
            ActionRequestedDelegate ard = new ActionRequestedDelegate(OnActionRequested);

            // Context menu items invoke OnContextMenuItemClick, which reads the requested action
            // from the menu item's Tag.
            _cmp = new ModalHierarchyBrowse_ContextMenuProvider(OnContextMenuItemClick);

            //Create the Tree control with all modal functions.
            _tree = new HierarchyTree(isd, ard, null, _hip.GetSmallImages(), _cmp, false, false, false, false, null, null);
            _tree.SetAppSettingsShared(_appSettingsShared);
            _tree.Dock = System.Windows.Forms.DockStyle.Fill;
            // A double-click accepts the dialog only when a ModalProject is selected.
            _tree.SetDoubleClickSelectionDelegate(OnDoubleClickSelection);

            _tree.IncludeModalNodes = true;
            // Projects appear in the tree only when the dialog was opened to choose a project,
            // which matches the check in FormClosing.
            _tree.IncludeModalProjects = includeProjects;
            _tree.IncludeJobs = false;

            panelTree.Controls.Add(_tree);

            //Initialize Buttons
            buttonNewFolder.Image = _imageList.Images[(int)HierarchyImageProvider.enImage.Folder];
            buttonNewAsset.Image = _imageList.Images[(int)HierarchyImageProvider.enImage.Asset];
            buttonNewModalContainer.Image = _imageList.Images[(int)HierarchyImageProvider.enImage.ModalContainer];
            // The tooltips take their keywords from the settings passed in here;
            // OnSharedPrefsChanged later replaces the stored settings but does not reset these
            // tooltips.
            toolTipMeasLoc.SetToolTip(buttonNewFolder, "New " + _appSettingsShared.FolderKeyword);
            toolTipMeasLoc.SetToolTip(buttonNewAsset, "New " + _appSettingsShared.AssetKeyword);
            toolTipMeasLoc.SetToolTip(buttonNewModalContainer, "New " + _appSettingsShared.MeasLocKeyword);

            //Labels
            labelInstruction.Font = uiFont;

            //Buttons
            buttonOK.Font = uiFont;
            buttonCancel.Font = uiFont;

            // Adjust for Touch
            if (DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode == DevExpress.LookAndFeel.TouchUIMode.True)
            {
                this.Size = new Size(800, 500);
                buttonNewFolder.Size = new System.Drawing.Size(55, 44);
                buttonNewAsset.Size = new System.Drawing.Size(55, 44);
                buttonNewModalContainer.Size = new System.Drawing.Size(55, 44);
                buttonOK.Size = new System.Drawing.Size(149, 50);
                buttonCancel.Size = new System.Drawing.Size(149, 50);
            }

            // Called directly so that the buttons and the tree panel fit the size chosen above
            // before any real Resize event fires.
            HierarchyBrowseDialog_Resize(this, null);
        }

        /// <summary>
        /// Escape closes without setting a result, so FormClosing skips validation. F2 starts a
        /// rename of the selected item. Returning true marks the key as handled so the tree does
        /// not also receive it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            else if (keyData == Keys.F2)
            {
                if (_selectedItem != null)
                    OnActionRequested(enItemActionType.RenameRequested, _selectedItem as ContextItem, enActionState.None);
                return true;
            }
            else return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Private Event Functions

        //At whatever time the Load function is triggered,
        //we're going to load the underlying hierarchy to appear right as we open up.
        private void HierarchyBrowseDialog_Load(object sender, EventArgs e)
        {
            // The flag check avoids a second populate when SetSelectedItem has already loaded the
            // tree before the form was shown.
            if (!_hierarchyLoaded)
            {
                LoadHierarchy();
            }
        }

        /// <summary>
        /// Rebuilds the tree from the root of the company's database, then refreshes the node of
        /// the item the dialog was opened with, reloading that item from the store first. It sets
        /// _hierarchyLoaded only after all of this has finished.
        /// </summary>
        private void LoadHierarchy()
        {
            IItem root = Root.GetRoot(_company.DatabaseID);

            _tree.InitialPopulate(root, false, enItemType.UNKNOWN);

            if (_currentItem != null)
            {
                _currentItem.Refresh();
                _tree.RefreshNode(_currentItem, true, false);
            }

            _hierarchyLoaded = true;
        }

        //Handles closing the parent Modal Browse box.
        private void MeasLocBrowseDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Validation is skipped on application exit so that no message box blocks shutdown.
            if (e.CloseReason == CloseReason.ApplicationExitCall) return;

            // Only an OK close is validated; Cancel and Escape always close.
            if (DialogResult != DialogResult.OK)
                return;

            // Setting e.Cancel keeps the dialog open after the error message, so OK cannot finish
            // until a ModalContainer is selected, or a ModalProject when projects are included.
            if (_includeProjects == false)
            {
                if (_selectedItem == null || !(_selectedItem is ModalContainer))
                {
                    string text = "Please select a Modal Container.";
                    string caption = "Select Modal Container";

                    MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (_selectedItem == null || !(_selectedItem is ModalProject))
                {
                    string text = "Please select a Modal Project.";
                    string caption = "Select Modal Project";

                    MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Makes sure the tree is loaded, then refreshes the given item's node. _selectedItem
        /// itself changes only when the tree reports a selection through OnItemSelected.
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
        /// Reloads the chosen item from the store before returning it, and returns null if nothing
        /// was ever selected.
        /// </summary>
        public IItem GetSelectedItem()
        {
            if (_selectedItem != null)
                _selectedItem.Refresh();

            return _selectedItem;
        }

        // On item selected in the hierarchy
        private void OnItemSelected(IItem selectedItem, IItem parent)
        {
            _selectedItem = selectedItem;
            switch (_selectedItem.Type)
            {
                case enItemType.UNKNOWN:
                    buttonNewFolder.Enabled = true;
                    buttonNewAsset.Enabled = true;
                    buttonNewModalContainer.Enabled = false;
                    break;
                case enItemType.FOLDER:
                    buttonNewFolder.Enabled = true;
                    buttonNewAsset.Enabled = true;
                    buttonNewModalContainer.Enabled = false;
                    break;
                case enItemType.ASSET:
                    buttonNewFolder.Enabled = false;
                    buttonNewAsset.Enabled = false;
                    buttonNewModalContainer.Enabled = true;
                    break;
                case enItemType.ModalProject:
                    buttonNewFolder.Enabled = false;
                    buttonNewAsset.Enabled = false;
                    buttonNewModalContainer.Enabled = false;
                    break;
                default:
                    buttonNewFolder.Enabled = false;
                    buttonNewAsset.Enabled = false;
                    buttonNewModalContainer.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Only clears the flag; the tree is repopulated on the next Load or SetSelectedItem call.
        /// </summary>
        public void RebuildHierarchy()
        {
            _hierarchyLoaded = false;
        }

        /// <summary>
        /// Repopulates at once, whatever the state of the flag.
        /// </summary>
        public void HierarchyChanged()
        {
            LoadHierarchy();
        }

        private void OnDoubleClickSelection()
        {
            if (_selectedItem.Type == enItemType.ModalProject)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        //Handles deleting items from the Tree.
        private bool OnConfirmDelete(IItem item)
        {
            string msg;

            if (item.Type == enItemType.MeasurementLocation || item.Type == enItemType.MLOCATION_FILE)
                msg = string.Format("TODO", item.Name);
            else
                return true;

            return MessageBox.Show(msg, "TODO", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        // Handles the context menu commands.
        private void OnContextMenuItemClick(object sender, EventArgs e)
        {
            DevExpress.Utils.Menu.DXMenuItem mi = sender as DevExpress.Utils.Menu.DXMenuItem;
            // The Tag must hold an enItemActionType value, because the cast that follows is
            // unchecked.
            if (mi.Tag != null)
            {
                enItemActionType action = (enItemActionType)mi.Tag;
                OnActionRequested(action, null);
            }
        }

        // On context menu action requested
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
                    // We need to update our in memory version of the current item whose name has changed.
                    _selectedItem = _tree.GetSelectedItem();
                    _selectedItem.Update(); // Push the new name to the database.
                    NotifyHierarchyChanged(_selectedItem.Id);
                }
                else if (action == enItemActionType.Delete)
                {
                    return;
                }
                else if (action == enItemActionType.NewFolder)
                {
                    // Get the parent
                    IItem parent = _selectedItem;

                    IItem folder = Folder.CreateFolder(parent, "New " + _appSettingsShared.FolderKeyword, string.Empty);
                    parent.Children = null; // Reset the parent's children list

                    // The parent is refreshed first so that the new child node exists before
                    // SelectChildNode and RenameCurrentItem act on it.
                    _tree.RefreshNode(parent, false, true);
                    _tree.SelectChildNode(folder);
                    _tree.RenameCurrentItem();
                    NotifyHierarchyItemCreated(folder.Id);
                }
                else if (action == enItemActionType.NewAsset)
                {
                    // Get the parent
                    IItem parent = _selectedItem;

                    IItem asset = Asset.CreateAsset(parent, "New " + _appSettingsShared.AssetKeyword, string.Empty);
                    _tree.RefreshNode(parent, false, true);
                    _tree.SelectChildNode(asset);
                    _tree.RenameCurrentItem();

                    NotifyHierarchyItemCreated(asset.Id);
                }
                else if (action == enItemActionType.NewModalNode)
                {
                    IItem parent = _selectedItem;

                    IItem meassLoc = ModalContainer.CreateModalContainer(parent, "New Modal Container", string.Empty);
                    parent.Children = null;

                    _tree.RefreshNode(parent, false, true);
                    _tree.SelectChildNode(meassLoc);
                    _tree.RenameCurrentItem();

                    NotifyHierarchyItemCreated(meassLoc.Id);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("OnActionRequested threw an exception " + ex.Message + " " + ex.StackTrace);
            }
        }

        private void buttonNewFolder_Click(object sender, EventArgs e)
        {
            this.OnActionRequested(enItemActionType.NewFolder, null);
        }

        private void buttonNewAsset_Click(object sender, EventArgs e)
        {
            this.OnActionRequested(enItemActionType.NewAsset, null);
        }

        private void buttonNewModalCont_Click(object sender, EventArgs e)
        {
            this.OnActionRequested(enItemActionType.NewModalNode, null);
        }

        public void UpdateTree(Guid itemId)
        {
            IItem parent = null;
            // The Id is looked up as a measurement location, then as an asset, then as a folder,
            // and the first match supplies the parent.
            MeasurementLocation ml = (MeasurementLocation)MeasurementLocation.FindFromId(itemId, _company);
            if (ml != null)
            {
                parent = ml.Parent;
            }
            else
            {
                Asset asset = Asset.FindFromId(itemId, _company);
                if (asset != null)
                {
                    parent = asset.Parent;
                }
                else
                {
                    Folder folder = Folder.FindFromId(itemId, _company);
                    if (folder != null)
                    {
                        parent = folder.Parent;
                    }
                }
            }

            // If no parent is found, because the item no longer exists or has no parent, its node
            // is removed instead of refreshing a parent.
            if (parent == null)
            {
                _tree.RemoveItem(itemId);
                return;
            }

            _tree.RefreshNode(parent, false, true);
        }

        private void HierarchyBrowseDialog_Resize(object sender, EventArgs e)
        {
            // The buttons are kept 189 and 99 pixels from the right edge and 35 pixels above the
            // bottom. With the designer client size of 586x521, OK lands at (397,486) and Cancel
            // at (487,486).
            this.buttonOK.Location = new Point(ClientSize.Width - 189, ClientSize.Height - 35);
            this.buttonCancel.Location = new Point(ClientSize.Width - 99, ClientSize.Height - 35);

            PositionPanelTree_StandardMode();
        }

        /// <summary>
        /// Repositions again once the form is shown, because the auto-sized tablePanel1 and
        /// stackPanelBottom may only have their final heights by then.
        /// </summary>
        private void HierarchyBrowseDialog_Shown(object sender, EventArgs e)
        {
            PositionPanelTree_StandardMode();
        }


        private void PositionPanelTree_StandardMode()
        {
            // The panel fills the space between the top and bottom panels with an 8-pixel margin.
            // With a 586x521 client, a 52-pixel tablePanel1 and a 33-pixel stackPanelBottom, it
            // sits at (8,60) and measures 570x428, so its bottom edge meets the bottom panel at
            // 488.
            panelTree.Location = new Point(_margin, tablePanel1.Bottom + _margin);
            panelTree.Size = new Size(ClientSize.Width - _margin * 2, ClientSize.Height - tablePanel1.Height - stackPanelBottom.Height - _margin);
        }

        /// <summary>
        /// Only the stored settings change; the tooltips and the tree keep what they were given at
        /// construction.
        /// </summary>
        public void OnSharedPrefsChanged(AppSettingsShared ass)
        {
            _appSettingsShared = ass;
        }
        #endregion

        #region Private Vars

        private System.Windows.Forms.ImageList _imageList;

        //CONTROLS
        private HierarchyTree _tree;
        private HierarchyImageProvider _hip;

        private IItem _selectedItem;
        private IItem _company;
        private IItem _currentItem;

        private AppSettingsShared _appSettingsShared;

        /// <summary>
        /// Set by LoadHierarchy and cleared by RebuildHierarchy; it decides whether Load and
        /// SetSelectedItem need to populate the tree.
        /// </summary>
        private bool _hierarchyLoaded;

        /// <summary>
        /// Gap in pixels used around the tree panel by PositionPanelTree_StandardMode.
        /// </summary>
        private int _margin = 8;

        private ModalHierarchyBrowse_ContextMenuProvider _cmp;

        private List<AvailableFileItem> _listAvailFiles;

        /// <summary>
        /// Chooses both whether projects appear in the tree and which item type FormClosing
        /// requires on OK.
        /// </summary>
        private bool _includeProjects;

        #endregion

        #region Designer


        private Button buttonCancel;
        private Button buttonOK;
        private Button buttonNewFolder;
        private Button buttonNewAsset;
        private Button buttonNewModalContainer;
        private Label labelInstruction;
        private ToolTip toolTipMeasLoc;
        private DevExpress.Utils.Layout.StackPanel stackPanelBottom;
        private DevExpress.Utils.Layout.TablePanel tablePanel1;
        private DevExpress.Utils.Layout.StackPanel stackPanelButtons;
        private Panel panelTree;
        private IContainer components;
        #endregion

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Fill docking and sizes set here for panelTree are overridden by the constructor and
        /// by PositionPanelTree_StandardMode.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelInstruction = new System.Windows.Forms.Label();
            this.buttonNewFolder = new System.Windows.Forms.Button();
            this.buttonNewAsset = new System.Windows.Forms.Button();
            this.buttonNewModalContainer = new System.Windows.Forms.Button();
            this.toolTipMeasLoc = new System.Windows.Forms.ToolTip(this.components);
            this.stackPanelBottom = new DevExpress.Utils.Layout.StackPanel();
            this.tablePanel1 = new DevExpress.Utils.Layout.TablePanel();
            this.stackPanelButtons = new DevExpress.Utils.Layout.StackPanel();
            this.panelTree = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelBottom)).BeginInit();
            this.stackPanelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).BeginInit();
            this.tablePanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelButtons)).BeginInit();
            this.stackPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(496, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(87, 27);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(403, 3);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(87, 27);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // labelInstruction
            // 
            this.labelInstruction.AutoSize = true;
            this.tablePanel1.SetColumn(this.labelInstruction, 0);
            this.tablePanel1.SetColumnSpan(this.labelInstruction, 2);
            this.labelInstruction.Location = new System.Drawing.Point(3, 6);
            this.labelInstruction.Name = "labelInstruction";
            this.tablePanel1.SetRow(this.labelInstruction, 0);
            this.labelInstruction.Size = new System.Drawing.Size(271, 13);
            this.labelInstruction.TabIndex = 4;
            this.labelInstruction.Text = "Please select a modal collection for the current project:";
            // 
            // buttonNewFolder
            // 
            this.buttonNewFolder.Location = new System.Drawing.Point(3, -3);
            this.buttonNewFolder.Name = "buttonNewFolder";
            this.buttonNewFolder.Size = new System.Drawing.Size(32, 27);
            this.buttonNewFolder.TabIndex = 16;
            this.buttonNewFolder.UseVisualStyleBackColor = false;
            this.buttonNewFolder.Click += new System.EventHandler(this.buttonNewFolder_Click);
            // 
            // buttonNewAsset
            // 
            this.buttonNewAsset.Location = new System.Drawing.Point(41, -3);
            this.buttonNewAsset.Name = "buttonNewAsset";
            this.buttonNewAsset.Size = new System.Drawing.Size(32, 27);
            this.buttonNewAsset.TabIndex = 17;
            this.buttonNewAsset.UseVisualStyleBackColor = false;
            this.buttonNewAsset.Click += new System.EventHandler(this.buttonNewAsset_Click);
            // 
            // buttonNewModalContainer
            // 
            this.buttonNewModalContainer.Location = new System.Drawing.Point(79, -3);
            this.buttonNewModalContainer.Name = "buttonNewModalContainer";
            this.buttonNewModalContainer.Size = new System.Drawing.Size(32, 27);
            this.buttonNewModalContainer.TabIndex = 18;
            this.buttonNewModalContainer.UseVisualStyleBackColor = false;
            this.buttonNewModalContainer.Click += new System.EventHandler(this.buttonNewModalCont_Click);
            // 
            // stackPanelBottom
            // 
            this.stackPanelBottom.AutoSize = true;
            this.stackPanelBottom.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.stackPanelBottom.Controls.Add(this.buttonCancel);
            this.stackPanelBottom.Controls.Add(this.buttonOK);
            this.stackPanelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.stackPanelBottom.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.RightToLeft;
            this.stackPanelBottom.Location = new System.Drawing.Point(0, 488);
            this.stackPanelBottom.Name = "stackPanelBottom";
            this.stackPanelBottom.Size = new System.Drawing.Size(586, 33);
            this.stackPanelBottom.TabIndex = 19;
            // 
            // tablePanel1
            // 
            this.tablePanel1.AutoSize = true;
            this.tablePanel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 5F)});
            this.tablePanel1.Controls.Add(this.stackPanelButtons);
            this.tablePanel1.Controls.Add(this.labelInstruction);
            this.tablePanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tablePanel1.Location = new System.Drawing.Point(0, 0);
            this.tablePanel1.Name = "tablePanel1";
            this.tablePanel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 26F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 26F)});
            this.tablePanel1.Size = new System.Drawing.Size(586, 52);
            this.tablePanel1.TabIndex = 20;
            // 
            // stackPanelButtons
            // 
            this.stackPanelButtons.AutoSize = true;
            this.tablePanel1.SetColumn(this.stackPanelButtons, 0);
            this.stackPanelButtons.Controls.Add(this.buttonNewFolder);
            this.stackPanelButtons.Controls.Add(this.buttonNewAsset);
            this.stackPanelButtons.Controls.Add(this.buttonNewModalContainer);
            this.stackPanelButtons.Location = new System.Drawing.Point(3, 29);
            this.stackPanelButtons.Name = "stackPanelButtons";
            this.tablePanel1.SetRow(this.stackPanelButtons, 1);
            this.stackPanelButtons.Size = new System.Drawing.Size(114, 20);
            this.stackPanelButtons.TabIndex = 21;
            // 
            // panelTree
            // 
            this.panelTree.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTree.Location = new System.Drawing.Point(0, 52);
            this.panelTree.Name = "panelTree";
            this.panelTree.Size = new System.Drawing.Size(586, 436);
            this.panelTree.TabIndex = 21;
            // 
            // ModalHierarchyBrowseDialog
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 521);
            this.Controls.Add(this.panelTree);
            this.Controls.Add(this.tablePanel1);
            this.Controls.Add(this.stackPanelBottom);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(347, 340);
            this.Name = "HierarchyBrowseDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Modal Collection Selection";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MeasLocBrowseDialog_FormClosing);
            this.Load += new System.EventHandler(this.HierarchyBrowseDialog_Load);
            this.Shown += new System.EventHandler(this.HierarchyBrowseDialog_Shown);
            this.Resize += new System.EventHandler(this.HierarchyBrowseDialog_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelBottom)).EndInit();
            this.stackPanelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).EndInit();
            this.tablePanel1.ResumeLayout(false);
            this.tablePanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelButtons)).EndInit();
            this.stackPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
