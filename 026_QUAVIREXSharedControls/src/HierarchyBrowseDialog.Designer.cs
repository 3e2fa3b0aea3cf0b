using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class HierarchyBrowseDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelInstruction = new System.Windows.Forms.Label();
            this.buttonNewFolder = new System.Windows.Forms.Button();
            this.buttonNewAsset = new System.Windows.Forms.Button();
            this.buttonNewMeasLoc = new System.Windows.Forms.Button();
            this.buttonNewJob = new System.Windows.Forms.Button();
            this.toolTipMeasLoc = new System.Windows.Forms.ToolTip(this.components);
            this.stackPanelBottom = new DevExpress.Utils.Layout.StackPanel();
            this.tablePanel1 = new DevExpress.Utils.Layout.TablePanel();
            this.stackPanelButtons = new DevExpress.Utils.Layout.StackPanel();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.panelTree = new System.Windows.Forms.Panel();
            this.panelContent = new System.Windows.Forms.Panel();
            this.labelContent = new System.Windows.Forms.Label();
            this.labelImgSlider = new System.Windows.Forms.Label();
            this.imageSlider1 = new DevExpress.XtraEditors.Controls.ImageSlider();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelBottom)).BeginInit();
            this.stackPanelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).BeginInit();
            this.tablePanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelButtons)).BeginInit();
            this.stackPanelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).BeginInit();
            this.splitContainerControl1.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).BeginInit();
            this.splitContainerControl1.Panel2.SuspendLayout();
            this.splitContainerControl1.SuspendLayout();
            this.panelContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageSlider1)).BeginInit();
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
            this.labelInstruction.Size = new System.Drawing.Size(464, 13);
            this.labelInstruction.TabIndex = 4;
            this.labelInstruction.Text = "Please select the collection or measurement location to which you would like to a" +
    "dd a recording:";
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
            // buttonNewMeasLoc
            // 
            this.buttonNewMeasLoc.Location = new System.Drawing.Point(79, -3);
            this.buttonNewMeasLoc.Name = "buttonNewMeasLoc";
            this.buttonNewMeasLoc.Size = new System.Drawing.Size(32, 27);
            this.buttonNewMeasLoc.TabIndex = 18;
            this.buttonNewMeasLoc.UseVisualStyleBackColor = false;
            this.buttonNewMeasLoc.Click += new System.EventHandler(this.buttonNewMeasLoc_Click);
            // 
            // buttonNewJob
            // 
            this.buttonNewJob.Location = new System.Drawing.Point(117, -3);
            this.buttonNewJob.Name = "buttonNewJob";
            this.buttonNewJob.Size = new System.Drawing.Size(32, 27);
            this.buttonNewJob.TabIndex = 18;
            this.buttonNewJob.UseVisualStyleBackColor = false;
            this.buttonNewJob.Click += new System.EventHandler(this.buttonNewJob_Click);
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
            this.stackPanelButtons.Controls.Add(this.buttonNewMeasLoc);
            this.stackPanelButtons.Controls.Add(this.buttonNewJob);
            this.stackPanelButtons.Location = new System.Drawing.Point(3, 29);
            this.stackPanelButtons.Name = "stackPanelButtons";
            this.tablePanel1.SetRow(this.stackPanelButtons, 1);
            this.stackPanelButtons.Size = new System.Drawing.Size(152, 20);
            this.stackPanelButtons.TabIndex = 21;
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Appearance.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContainerControl1.Appearance.Options.UseBackColor = true;
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 52);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.panelTree);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            this.splitContainerControl1.Panel1.Resize += new System.EventHandler(this.SplitPanel1_Resize);
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.panelContent);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(586, 436);
            this.splitContainerControl1.SplitterPosition = 265;
            this.splitContainerControl1.TabIndex = 21;
            // 
            // panelTree
            // 
            this.panelTree.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelTree.Location = new System.Drawing.Point(0, 0);
            this.panelTree.Name = "panelTree";
            this.panelTree.Size = new System.Drawing.Size(265, 436);
            this.panelTree.TabIndex = 0;
            // 
            // panelContent
            // 
            this.panelContent.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelContent.Controls.Add(this.labelContent);
            this.panelContent.Controls.Add(this.labelImgSlider);
            this.panelContent.Controls.Add(this.imageSlider1);
            this.panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContent.Location = new System.Drawing.Point(0, 0);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new System.Drawing.Size(311, 436);
            this.panelContent.TabIndex = 0;
            this.panelContent.Resize += new System.EventHandler(this.PanelContent_Resize);
            // 
            // labelContent
            // 
            this.labelContent.AutoSize = true;
            this.labelContent.Location = new System.Drawing.Point(136, 356);
            this.labelContent.Name = "labelContent";
            this.labelContent.Size = new System.Drawing.Size(35, 13);
            this.labelContent.TabIndex = 2;
            this.labelContent.Text = "label1";
            // 
            // labelImgSlider
            // 
            this.labelImgSlider.AutoSize = true;
            this.labelImgSlider.Location = new System.Drawing.Point(14, 64);
            this.labelImgSlider.Name = "labelImgSlider";
            this.labelImgSlider.Size = new System.Drawing.Size(112, 13);
            this.labelImgSlider.TabIndex = 1;
            this.labelImgSlider.Text = "Collection Contents...";
            // 
            // imageSlider1
            // 
            this.imageSlider1.LayoutMode = DevExpress.Utils.Drawing.ImageLayoutMode.BestFit;
            this.imageSlider1.Location = new System.Drawing.Point(17, 90);
            this.imageSlider1.Name = "imageSlider1";
            this.imageSlider1.Size = new System.Drawing.Size(282, 250);
            this.imageSlider1.TabIndex = 0;
            this.imageSlider1.Text = "imageSlider1";
            this.imageSlider1.ImageChanged += new System.EventHandler<DevExpress.XtraEditors.Controls.ImageChangedEventArgs>(this.ImageSlider_ImageChanged);
            // 
            // HierarchyBrowseDialog
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 521);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.tablePanel1);
            this.Controls.Add(this.stackPanelBottom);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(347, 340);
            this.Name = "HierarchyBrowseDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Collection or Measurement Location For New Recording";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MeasLocBrowseDialog_FormClosing);
            this.Shown += new System.EventHandler(this.HierarchyBrowseDialog_Shown);
            this.Load += new System.EventHandler(this.HierarchyBrowseDialog_Load);
            this.Resize += new System.EventHandler(this.HierarchyBrowseDialog_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelBottom)).EndInit();
            this.stackPanelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).EndInit();
            this.tablePanel1.ResumeLayout(false);
            this.tablePanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelButtons)).EndInit();
            this.stackPanelButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).EndInit();
            this.splitContainerControl1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).EndInit();
            this.splitContainerControl1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageSlider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelInstruction;
        private System.Windows.Forms.Button buttonNewFolder;
        private System.Windows.Forms.Button buttonNewAsset;
        private System.Windows.Forms.Button buttonNewMeasLoc;
        private System.Windows.Forms.Button buttonNewJob;
        private System.Windows.Forms.ToolTip toolTipMeasLoc;
        private DevExpress.Utils.Layout.TablePanel tablePanel1;
        private DevExpress.Utils.Layout.StackPanel stackPanelButtons;
        private DevExpress.Utils.Layout.StackPanel stackPanelBottom;

        private SplitContainerControl splitContainerControl1;

        private Panel panelTree;
        private Panel panelContent;

        private Label labelContent;
        private Label labelImgSlider;
        private DevExpress.XtraEditors.Controls.ImageSlider imageSlider1;
    }
}
