using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Hierarchy;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using Xunit;

namespace SharedControls.Tests
{
    /// <summary>
    /// The hierarchy and database UI and the ribbon of 026, each test on its own temporary
    /// database opened through the export connection, as tests/Hierarchy.Tests does.
    /// </summary>
    public class HierarchyTests : IDisposable
    {
        private static readonly Version Current = new Version(3, 9, 1, 0);
        private readonly int _db = HierarchyAccess.EXPORT_DB_KEY;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "hierarchy_tests_" + Guid.NewGuid().ToString("N"));

        static HierarchyTests()
        {
            // The default database (the backup's source) lies under %userprofile%: a profile of
            // this run's own, set before the connection strings are first built.
            Environment.SetEnvironmentVariable("userprofile", Path.Combine(Path.GetTempPath(), "hierarchy_profile_" + Guid.NewGuid().ToString("N")));
        }

        public HierarchyTests()
        {
            Directory.CreateDirectory(_dir);
            HierarchyAccess.SetupDefaultDBConnectionString();
            HierarchyAccess.AddExportConnectionString(Path.Combine(_dir, "hierarchy.db"));
            Assert.True(HierarchyAccess.CreateDatabase(new BackgroundWorker { WorkerReportsProgress = true }, _db, Current));
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t) return t;
                T inner = Find<T>(c);
                if (inner != null) return inner;
            }
            return null;
        }

        private static TreeListNode Child(TreeListNode node, string name)
        {
            return node.Nodes.FirstOrDefault(n => (n.Tag as IItem)?.Name == name);
        }

        [Fact]
        public void HierarchyTree_ShowsTheDatabase_AndAddRenameDeleteChangeIt()
        {
            Folder root = Root.GetRoot(_db);
            Folder plant = Folder.CreateFolder(root, "Plant", "");
            Asset pump = Asset.CreateAsset(plant, "Pump", "");
            Job survey = Job.CreateJob(pump, "Survey", "");
            Recording run = survey.AddRecording(Path.Combine(_dir, "run.img"), enRecordingSource.Unknown);

            // The host does what the tree asks for, as the browse dialogs do: a new folder under
            // the selected item (then renamed in place), and a delete of the selected item.
            HierarchyTree tree = null;
            ActionRequestedDelegate ard = (action, context, state) =>
            {
                IItem sel = tree.GetSelectedItem();
                if (action == enItemActionType.NewFolder)
                {
                    IItem folder = Folder.CreateFolder(sel, "New Folder", string.Empty);
                    sel.Children = null;
                    tree.RefreshNode(sel, false, true);
                    tree.SelectChildNode(folder);
                    tree.RenameCurrentItem();
                }
                else if (action == enItemActionType.Delete)
                {
                    sel.Delete(enRemoveType.LinksOnly, null);
                    tree.RemoveItem(sel.Id);
                }
            };
            // the licensing stand-in refuses every licence: the tree works with the licensed menu
            // options switched off
            tree = new HierarchyTree((item, parent) => { }, ard, null, new HierarchyImageProvider().GetSmallImages(), null, true, true, true, false, null,
                new QUAVIREX.Licensing.MotionAmplificationLicenseManager(null));

            using (Form host = new Form())
            {
                host.Controls.Add(tree);
                host.Show();
                tree.InitialPopulate(root);
                tree.SelectChildNode(plant);
                tree.SelectChildNode(pump);
                tree.SelectChildNode(survey);

                TreeList list = Find<TreeList>(tree);
                TreeListNode surveyNode = Child(Child(Child(list.Nodes[0], "Plant"), "Pump"), "Survey");
                Assert.NotNull(surveyNode);
                Assert.NotNull(Child(surveyNode, run.Name));

                // add under Plant, then type the new name into the in-place editor
                tree.InitialPopulate(root);
                tree.SelectChildNode(plant);
                Assert.Equal("Plant", tree.GetSelectedItem().Name);
                ard(enItemActionType.NewFolder, null, enActionState.None);
                list.ActiveEditor.Text = "Hall";
                list.CloseEditor();
                Assert.Equal("Hall", tree.GetSelectedItem().Name);

                // delete the new folder with the Delete key
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(list, new object[] { new KeyEventArgs(Keys.Delete) });
                Assert.Null(Child(Child(list.Nodes[0], "Plant"), "Hall"));
            }

            // the database saw the rename (stored before the delete) and the delete
            Folder storedPlant = Root.GetRoot(_db).GetChildren().OfType<Folder>().Single(f => f.Name == "Plant");
            Assert.Equal(new[] { "Pump" }, storedPlant.GetChildren().Select(c => c.Name));
        }

        [Fact]
        public void HierarchyBrowseDialog_ReturnsThePickedMeasurementLocation()
        {
            Folder root = Root.GetRoot(_db);
            Asset pump = Asset.CreateAsset(root, "Pump", "");
            MeasurementLocation motor = MeasurementLocation.CreateMeasurementLocation(pump, "Motor", "");
            MeasurementLocation fan = MeasurementLocation.CreateMeasurementLocation(pump, "Fan", "");

            using (HierarchyBrowseDialog dlg = new HierarchyBrowseDialog(root, null, new AppSettingsShared()))
            {
                dlg.Shown += (s, e) =>
                {
                    // the user opens the asset, picks "Fan" and presses OK
                    HierarchyTree tree = Find<HierarchyTree>(dlg);
                    tree.SelectChildNode(pump);
                    tree.SelectChildNode(fan);
                    dlg.Controls.Find("buttonOK", true).OfType<Button>().Single().PerformClick();
                };
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Assert.Equal(fan.Id, dlg.GetSelectedItem().Id);
            }
        }

        [Fact]
        public void BackupDatabaseDlg_WritesACopyThatOpensWithTheSameContent()
        {
            HierarchyAccess.GetDefaultDatabaseName(out string dbFile);
            Directory.CreateDirectory(Path.GetDirectoryName(dbFile));
            if (!File.Exists(dbFile))
                Assert.True(HierarchyAccess.CreateDatabase(new BackgroundWorker { WorkerReportsProgress = true }, HierarchyAccess.DEFAULT_DB_KEY, Current));
            string name = "Plant " + Guid.NewGuid().ToString("N");
            Folder.CreateFolder(Root.GetRoot(HierarchyAccess.DEFAULT_DB_KEY), name, "");

            string backupFolder = Path.Combine(Path.GetDirectoryName(dbFile), "Backup");
            Directory.CreateDirectory(backupFolder);

            BackupDatabaseDlg dlg = null;
            dlg = new BackupDatabaseDlg(() =>
            {
                BackupDatabaseHelper.OnBackupDatabase(1);
                dlg.BeginInvoke(new Action(() => dlg.CloseWithResult(DialogResult.OK)));
            });
            Assert.Equal(DialogResult.OK, dlg.ShowDialog());
            dlg.Dispose();

            string copy = Directory.GetFiles(backupFolder).Single();
            HierarchyAccess.AddExportConnectionString(copy);
            Assert.Contains(name, Root.GetRoot(_db).GetChildren().Select(c => c.Name));
        }

        [Fact]
        public void NewJobDlg_NameBecomesAJobInTheDatabase()
        {
            Asset pump = Asset.CreateAsset(Root.GetRoot(_db), "Pump", "");
            AppSettingsShared settings = new AppSettingsShared();

            using (NewJobDlg dlg = new NewJobDlg("Survey", settings))
            {
                Assert.Equal("Create " + settings.JobKeyword, dlg.Text);
                dlg.Shown += (s, e) =>
                {
                    Find<TextBox>(dlg).Text = "Spring survey";
                    dlg.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
                };
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Job.CreateJob(pump, dlg.GetNewName(), string.Empty);
            }

            Asset stored = Root.GetRoot(_db).GetChildren().OfType<Asset>().Single();
            Assert.Equal(new[] { "Spring survey" }, stored.GetChildren().OfType<Job>().Select(j => j.Name));
        }

        [Fact]
        public void DataGridDisplay_ListsAJobsRecordingsWithTheirProperties()
        {
            Job survey = Job.CreateJob(Asset.CreateAsset(Root.GetRoot(_db), "Pump", ""), "Survey", "");
            Recording first = survey.AddRecording(Path.Combine(_dir, "first.img"), enRecordingSource.Unknown);
            Recording second = survey.AddRecording(Path.Combine(_dir, "second.img"), enRecordingSource.Unknown);

            using (Form host = new Form())
            {
                DataGridDisplay grid = new DataGridDisplay(null, null, null, new HierarchyImageProvider().GetSmallImages(), null, null, false);
                host.Controls.Add(grid);
                host.Show();
                grid.Populate(survey.GetChildren(), false);

                GridView view = (GridView)Find<GridControl>(grid).MainView;
                DataRow[] rows = Enumerable.Range(0, view.RowCount).Select(i => ((DataRowView)view.GetRow(i)).Row).ToArray();
                Assert.Equal(new[] { first.Name, second.Name }, rows.Select(r => (string)r["Name"]).OrderBy(n => n));
                DataRow row = rows.Single(r => (Guid)r["Id"] == second.Id);
                Assert.Equal(second.Description, row["Description"]);
                Assert.Equal(second.ImageIndex, row["Type"]);
                Assert.Equal(string.Empty, row["Size"]);    // the recording's files are missing
            }
        }

        [Fact]
        public void Ribbon_ItemClickRaisesTheActionHandler()
        {
            enItemActionType? raised = null;
            Ribbon ribbon = new Ribbon((action, context, state) => raised = action, null, null);

            using (Form host = new Form())
            {
                host.Controls.Add(ribbon);
                host.Show();
                ribbon.PopulateExplorer(HierarchyBrowse_ActionsProvider.GetSupportedActions(Root.GetRoot(_db)));

                ToolStripItem newFolder = Find<RibbonControl>(ribbon).Controls.OfType<ToolStrip>()
                    .SelectMany(t => t.Items.OfType<ToolStripItem>())
                    .SelectMany(i => i is ToolStripDropDownItem d ? d.DropDownItems.OfType<ToolStripItem>().Prepend(i) : new[] { i })
                    .First(i => (i.Tag as DevExpress.XtraBars.BarItem)?.Tag is enItemActionType a && a == enItemActionType.NewFolder);
                newFolder.PerformClick();
            }

            Assert.Equal(enItemActionType.NewFolder, raised);
        }

        [Fact]
        public void Ribbon_TriggerClickReportsTheNewTriggerStateAndKeepsTheCameraView()
        {
            enActionState? trigger = null;
            Ribbon ribbon = new Ribbon((action, context, state) => { if (action == enItemActionType.Trigger_Enable) trigger = state; }, null, null);

            using (Form host = new Form())
            {
                host.Controls.Add(ribbon);
                host.Show();
                ribbon.PopulateMotionMonitor(new[] { enItemActionType.Camera_Configure, enItemActionType.Camera_Review, enItemActionType.Trigger_Enable }
                    .Select(a => new ActionItem(a, enActionControlType.Ribbon)).ToList());
                ribbon.SetCameraView(enCameraView.Review);

                ToolStripItem[] items = Find<RibbonControl>(ribbon).Controls.OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripItem>()).ToArray();
                DevExpress.XtraBars.BarButtonItem Item(enItemActionType a) => items.Select(i => i.Tag as DevExpress.XtraBars.BarButtonItem).First(b => b?.Tag is enItemActionType t && t == a);
                items.First(i => i.Tag == Item(enItemActionType.Trigger_Enable)).PerformClick();

                // the user switched the trigger on; the camera view stays on Review
                Assert.Equal(enActionState.True, trigger);
                Assert.True(Item(enItemActionType.Trigger_Enable).Down);
                Assert.True(Item(enItemActionType.Camera_Review).Down);
            }
        }
    }
}
