/*
 * Shows a project's mode shapes as a two-level tree of frequency, damping and a Shown icon, and
 * reports user choices through two delegates. LoadProject stores the project and the aligned flag,
 * then Populate rebuilds the nodes, each tagged with its ModeShape. Row clicks pass that tag to
 * the selection delegate, and the button passes the selected one to the sync delegate.
 * SetModeShapeStatus flips Shown icons for mode shapes found among derived measurements'
 * calculated results. The tree's popup menu can copy or save a titled image of the control.
 */
namespace ModalAnalysis
{
	using DevExpress.Utils;
	using DevExpress.XtraTreeList;
	using DevExpress.XtraTreeList.Columns;
	using DevExpress.XtraTreeList.Nodes;
	using DevExpress.XtraTreeList.ViewInfo;
	using QUAVIREX.Modal.Calculations;
	using QUAVIREX.Modal.Structs;
	using LorraRex;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	public class ModeShapeTree : UserControl
	{
		private IContainer components;
		private QUAVIREX_log _logger;
		private System.Windows.Forms.Label label2;
		private Button buttonAddModeShape;
		private ContextMenuStrip _contextMenuModeShapes;
		private TreeList treeListModeShapes;

		/// <summary>
		/// Background for selected rows, applied in TreeListModeShapes_NodeCellStyle.
		/// </summary>
		private static Color SELECTED_COLOR = Color.FromArgb(177,214,240);
		/// <summary>
		/// Index of the Shown column created third in the constructor; its cells hold the discard
		/// or apply images.
		/// </summary>
		private static int COL_SHOWN = 2;

		private ModalProjectStruct _project;
		/// <summary>
		/// Picks the aligned lists: AlignedModeShapes in Populate and AltCalcContainer in
		/// SetModeShapeStatus.
		/// </summary>
		private bool _align;

		private ModeShapeSelectedDelegate _mssd;
		private SynchToModeShapeDelegate _stmsd;

		private AddModeShapeDlg _amsd;

		private ModeShape _rightClickedModeShape;
		private int _rightClickedRowIdx;
		private DevExpress.Utils.ToolTipController toolTipController1;

		public ModeShapeTree(QUAVIREX_log logger)
		{
			InitializeComponent();

			_logger = logger;
			_contextMenuModeShapes = new ContextMenuStrip();

			treeListModeShapes.BeginUpdate();

			// Create columns.
			TreeListColumn col0 = treeListModeShapes.Columns.Add();
			col0.OptionsColumn.AllowMove = false;
			col0.OptionsColumn.FixedWidth = true;
			col0.MinWidth = 50;
			col0.Width = 50;
			col0.Caption = "Frequency (Hz)";
			col0.VisibleIndex = 0;

			TreeListColumn col1 = treeListModeShapes.Columns.Add();
			col1.OptionsColumn.AllowMove = false;
			col1.MinWidth = 80;
			col1.Width = 80;
			col1.Caption = "Damping (%)";
			col1.VisibleIndex = 1;

			// Create a columns and assign repository item for the column.
			TreeListColumn col2 = treeListModeShapes.Columns.Add();
			col2.OptionsColumn.AllowMove = false;
			col2.Caption = "Shown";
			// The Shown column displays images, so it gets a picture editor instead of text.
			AssignRepositoryItem(col2);
			col2.VisibleIndex = 2;

			treeListModeShapes.EndUpdate();

			treeListModeShapes.PopupMenuShowing += TreeListModeShapes_PopupMenuShowing;
		}

		public void LoadProject(ModalProjectStruct project, bool align)
		{
			_project = project;
			_align = align;

			Populate();
		}

		/// <summary>
		/// Rebuilds the tree with one root node per mode shape whose Source is not Aligned, and a
		/// child per entry of its ListModeShapes. Root rows show "..." for damping. The Tag set on
		/// each node is what the click, tooltip, status and button code read back.
		/// </summary>
		public void Populate()
		{
			treeListModeShapes.BeginUpdate();

			// Clears the nodes only, the columns are kept
			treeListModeShapes.ClearNodes();

			foreach (ModeShape ms in _align ? _project.AlignedModeShapes : _project.ModeShapes)
			{
				if (ms.Source != ModeShapeSource.Aligned) // Don't display aligned mode shapes.
				{
					TreeListNode parentNode = treeListModeShapes.AppendNode(new object[] { ms.CenterFrequency.ToString("0.000"), "...", Properties.Resources.discard_alt }, null);
					if (parentNode != null)
					{
						parentNode.Tag = ms;
						foreach (ModeShape childMs in ms.ListModeShapes)
						{
							treeListModeShapes.AppendNode(new object[] { childMs.CenterFrequency.ToString("0.000"), childMs.DampingFactor.ToString("0.000"), Properties.Resources.discard_alt }, parentNode)
								.Tag = childMs;
						}
					}
				}
			}

			treeListModeShapes.EndUpdate();

			// If a node is selected after the rebuild, its mode shape goes to _mssd, which is
			// called without a null check, so the delegates must be set before LoadProject.
			if (treeListModeShapes.Selection.Count > 0)
			{
				TreeListNode firstNode = treeListModeShapes.Selection[0];
				if (firstNode.Tag != null && firstNode.Tag is ModeShape)
				{
					_mssd(firstNode.Tag as ModeShape);
				}
			}

			// The sync button is enabled only when at least one root node exists.
			buttonAddModeShape.Enabled = treeListModeShapes.Nodes.Count > 0;
		}

		public void SetModeShapeSelectedDelegate(ModeShapeSelectedDelegate mssd, SynchToModeShapeDelegate stmsd)
		{
			_mssd = mssd;
			_stmsd = stmsd;
		}

		/// <summary>
		/// Resets every Shown icon, then marks nodes matched by any derived measurement. The loop
		/// only ever adds marks, so one match among several measurements is enough.
		/// </summary>
		public void SetModeShapeStatus(List<DerivedMeasurement> listDerivedMeas)
		{
			ClearModeShapeStatus();

            // Go through the all internals modeshapes in the tree list
			foreach (TreeListNode parentNodes in treeListModeShapes.Nodes)
			{
				ModeShape internalModeShape = parentNodes.Tag as ModeShape;
				foreach (DerivedMeasurement dm in listDerivedMeas)
				{
					// Get a list of CalculatedModeShapes
					List<CalculatedModeShape> listCalcModeShapes = _align ? dm.AltCalcContainer.CalculatedModeShapes : dm.CalcContainer.CalculatedModeShapes;
					// A root matches when any calculated frequency, rounded to 3 decimals, lies
					// inclusively within its rounded Min..Max band. For example, Min 12.3004 and
					// Max 12.5 round to 12.300 and 12.500, so a calculated 12.3001 (12.300) marks
					// the row.
					if (listCalcModeShapes.Any(x => Math.Round(x.frequency,3) >= Math.Round(internalModeShape.MinFrequency,3) && Math.Round(x.frequency,3) <= Math.Round(internalModeShape.MaxFrequency,3)))
					{
                        parentNodes.SetValue(COL_SHOWN, Properties.Resources.apply_alt);
					}

                    foreach(TreeListNode childNode in parentNodes.Nodes)
                    {
                        ModeShape subShape = childNode.Tag as ModeShape;
                        // Children need an exact, unrounded frequency equal to their
                        // CenterFrequency.
                        if (listCalcModeShapes.Any(x => x.frequency == subShape.CenterFrequency))
                        {
                            childNode.SetValue(COL_SHOWN, Properties.Resources.apply_alt);
                        }
                    }
				}
			}
		}

		/// <summary>
		/// Sets every root and child Shown cell back to the discard image.
		/// </summary>
		public void ClearModeShapeStatus()
		{
			foreach (TreeListNode parentNode in treeListModeShapes.Nodes)
			{
				parentNode.SetValue(COL_SHOWN, Properties.Resources.discard_alt);

                // Subnodes
                foreach(var subNode in parentNode.Nodes)
                {
                    (subNode as TreeListNode).SetValue(COL_SHOWN, Properties.Resources.discard_alt);
                }
			}
		}

		private void AssignRepositoryItem(TreeListColumn newColumn)
		{
			// Create an item to be used as a cell editor.
			DevExpress.XtraEditors.Repository.RepositoryItem riEdit = treeListModeShapes.RepositoryItems.Add("PictureEdit");
			newColumn.ColumnEdit = riEdit;
		}

		/// <summary>
		/// The height is 80 plus one row height for each parent, plus its children when the
		/// parent is expanded. For example, with 20 px rows, one expanded parent with 3 children
		/// gives 80 + 20 + 60 = 160.
		/// </summary>
		private Bitmap GetTableImage()
		{
			// Row height comes from the first root node's on-screen bounds, so the tree needs at
			// least one node; with none, Nodes[0] throws and the catch in OnCopyImage or
			// OnSaveImage ends the command without an image.
			int commonHeight = GetCommonHeight();
			int imageHeight = 80;

			// Calculate visible nodes
			foreach (TreeListNode parentNode in treeListModeShapes.Nodes)
			{
				imageHeight += commonHeight;
				if (parentNode.HasChildren)
				{
					if (parentNode.Expanded)
					{
						imageHeight += commonHeight * parentNode.Nodes.Count;
					}
				}
			}

			var tableBitmap = new Bitmap(treeListModeShapes.ClientSize.Width, imageHeight);
			var rect = new Rectangle(0, 0, treeListModeShapes.ClientSize.Width, imageHeight);
            
			// DrawToBitmap is called on the whole user control, not just the tree, so the label
			// and whatever else falls inside the rectangle from the control's top-left corner is
			// captured, at the tree's client width.
			DrawToBitmap(tableBitmap, rect);
			return tableBitmap;
		}

		private int GetCommonHeight()
		{
            var result = treeListModeShapes.ViewInfo.RowsInfo[treeListModeShapes.Nodes[0]].Bounds.Height;
            return result;            
		}

		/// <summary>
		/// Only first-column cells whose node holds an OpenLayers mode shape get a tooltip: half
		/// the Min..Max width, so Min 10.0 and Max 10.5 show "+/- 0.2500".
		/// </summary>
		private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			if (e.SelectedControl is TreeList)
			{
				TreeListHitInfo hitInfo = ((TreeList)e.SelectedControl).CalcHitInfo(e.ControlMousePosition);
				if (hitInfo.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell)
				{
					TreeListCellToolTipInfo info = new TreeListCellToolTipInfo(hitInfo.Node, hitInfo.Column, null);
					if (hitInfo.Column.AbsoluteIndex == 0)
					{
						ModeShape ms = info.Node.Tag as ModeShape;
						if (ms != null)
						{
							string toolTipText = string.Empty;

							// Math.Abs keeps the half width positive even if Max is below Min.
							double halfInMHz = Math.Abs(((ms.MaxFrequency - ms.MinFrequency) / 2));

							if (ms.Source == ModeShapeSource.OpenLayers)
							{
								toolTipText = "+/- " + halfInMHz.ToString("0.0000");
								e.Info = new ToolTipControlInfo(info, toolTipText);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Clicking any cell of a row passes that node's ModeShape, root or child, to _mssd.
		/// </summary>
		private void TreeListModeShapes_RowCellClick(object sender, RowCellClickEventArgs e)
		{
			ModeShape ms = e.Node.Tag as ModeShape;
			if (ms != null)
			{
				_mssd(ms);
			}
		}

		private void ModeShapeDisplay_Resize(object sender, EventArgs e)
		{
			// The tree fills the width and leaves 60 px below it for the button, which is centred
			// 5 px under the tree; the label is centred at the top.
			treeListModeShapes.Size = new Size(ClientSize.Width, ClientSize.Height - 60);

			int xLoc = (Width - buttonAddModeShape.Width) / 2;
			buttonAddModeShape.Location = new Point(xLoc, treeListModeShapes.Location.Y + treeListModeShapes.Height + 5);

			xLoc = (Width - label2.Width) / 2;
			label2.Location = new Point(xLoc, 5);
		}
		/// <summary>
		/// Synch the derived measurements to the selected mode shape
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonAddModeShape_Click(object sender, EventArgs e)
		{
			// The first selected node's ModeShape goes to _stmsd; nothing happens when the sync
			// delegate was never set.
			if (treeListModeShapes.Nodes.Count > 0)
			{
				ModeShape selectedMs = treeListModeShapes.Selection.First().Tag as ModeShape;
				if (selectedMs != null && _stmsd != null)
				{
					_stmsd(selectedMs);
				}
			}
		}

		/// <summary>
		/// Selected rows get SELECTED_COLOR; a focused row that is not selected is painted white,
		/// so focus alone shows no highlight.
		/// </summary>
		private void TreeListModeShapes_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
		{
			if (e.Node.IsSelected)
			{
				e.Appearance.BackColor = SELECTED_COLOR;
			}
			if (e.Node.IsSelected == false && e.Node.Focused)
			{
				e.Appearance.BackColor = Color.White;
			}
		}

		/// <summary>
		/// Runs for every popup the tree shows and appends the two image commands to it.
		/// </summary>
		private void TreeListModeShapes_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
		{
			e.Menu.Items.Add
			(
				new DevExpress.Utils.Menu.DXMenuItem("Copy Image", new EventHandler(OnCopyImage))
			);
			e.Menu.Items.Add
			(
				new DevExpress.Utils.Menu.DXMenuItem("Save Image", new EventHandler(OnSaveImage))
			);
		}

		/// <summary>
		/// Copies the tree image to the clipboard, titled with the project file name without
		/// extension ("NA" with no project) and "Mode Shapes". Any exception is caught and dropped,
		/// so a failure shows nothing to the user.
		/// </summary>
		private void OnCopyImage(Object sender, EventArgs e)
		{
			try
			{
				string strType = "Mode Shapes";

				string strProject = "NA";

				if (_project != null)
				{
					strProject = System.IO.Path.GetFileNameWithoutExtension(_project.FileName) ?? "";
				}
				Clipboard.SetImage(SaveImageHelper.AddTitleToImage(this.GetTableImage(), strProject, strType));
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Builds the same titled image and hands it to Stability_Analysis.SavePlot with the name
		/// "&lt;project&gt; - Mode Shapes"; exceptions are dropped as in OnCopyImage.
		/// </summary>
		private void OnSaveImage(Object sender, EventArgs e)
		{
			try
			{
				string strType = "Mode Shapes";

				string strProject = "NA";

				if (_project != null)
				{
					strProject = System.IO.Path.GetFileNameWithoutExtension(_project.FileName) ?? "";
				}
				var fileName = strProject + " - " + strType;
				Bitmap image = SaveImageHelper.AddTitleToImage(this.GetTableImage(), strProject, strType);
				Stability_Analysis.SavePlot(this, image, fileName);
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonAddModeShape = new System.Windows.Forms.Button();
			this.treeListModeShapes = new DevExpress.XtraTreeList.TreeList();
			this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
			((System.ComponentModel.ISupportInitialize)(this.treeListModeShapes)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(8, 9);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(108, 20);
			this.label2.TabIndex = 9;
			this.label2.Text = "Mode Shapes";
			// 
			// buttonAddModeShape
			// 
			this.buttonAddModeShape.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.buttonAddModeShape.Location = new System.Drawing.Point(78, 469);
			this.buttonAddModeShape.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.buttonAddModeShape.Name = "buttonAddModeShape";
			this.buttonAddModeShape.Size = new System.Drawing.Size(112, 35);
			this.buttonAddModeShape.TabIndex = 18;
			this.buttonAddModeShape.Text = "Synch Derived Measurements to Selection";
			this.buttonAddModeShape.UseVisualStyleBackColor = false;
			this.buttonAddModeShape.Click += new System.EventHandler(this.buttonAddModeShape_Click);
			// 
			// treeListModeShapes
			// 
			this.treeListModeShapes.FixedLineWidth = 3;
			this.treeListModeShapes.HorzScrollStep = 4;
			this.treeListModeShapes.Location = new System.Drawing.Point(0, 34);
			this.treeListModeShapes.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.treeListModeShapes.MinWidth = 30;
			this.treeListModeShapes.Name = "treeListModeShapes";
			this.treeListModeShapes.OptionsBehavior.Editable = false;
			this.treeListModeShapes.OptionsBehavior.ReadOnly = true;
			this.treeListModeShapes.OptionsCustomization.AllowColumnMoving = false;
			this.treeListModeShapes.OptionsFilter.AllowFilterEditor = false;
			this.treeListModeShapes.OptionsCustomization.AllowFilter = false;
			this.treeListModeShapes.OptionsFind.AllowFindPanel = false;
			this.treeListModeShapes.OptionsMenu.ShowAutoFilterRowItem = false;
			this.treeListModeShapes.OptionsMenu.ShowConditionalFormattingItem = false;
			this.treeListModeShapes.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.RowFocus;
			this.treeListModeShapes.OptionsView.ShowIndicator = false;
			this.treeListModeShapes.Size = new System.Drawing.Size(264, 426);
			this.treeListModeShapes.TabIndex = 19;
			this.treeListModeShapes.TreeLevelWidth = 27;
			this.treeListModeShapes.ToolTipController = this.toolTipController1;
			this.treeListModeShapes.RowCellClick += TreeListModeShapes_RowCellClick;
			this.treeListModeShapes.NodeCellStyle += TreeListModeShapes_NodeCellStyle;
			// 
			// toolTipController1
			// 
			this.toolTipController1.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;
			// 
			// ModeShapeTree
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Controls.Add(this.treeListModeShapes);
			this.Controls.Add(this.buttonAddModeShape);
			this.Controls.Add(this.label2);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "ModeShapeTree";
			this.Size = new System.Drawing.Size(264, 509);
			this.Resize += new System.EventHandler(this.ModeShapeDisplay_Resize);
			((System.ComponentModel.ISupportInitialize)(this.treeListModeShapes)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
    }
}
