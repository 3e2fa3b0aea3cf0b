using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using Hierarchy;
using LorraRex;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using Xunit;

namespace DevExpress.Tests
{
    /// <summary>
    /// The four DevExpress jobs, each through a form or control of 026 on the stand-in
    /// (stubs/DevExpress), under Xvfb: an editor form, a chart, a grid, a context menu.
    /// </summary>
    public class DevExpressJobsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "dx_tests_" + Guid.NewGuid().ToString("N"));

        static DevExpressJobsTests()
        {
            // the default database lies under %userprofile%: a profile of this run's own
            Environment.SetEnvironmentVariable("userprofile", Path.Combine(Path.GetTempPath(), "dx_profile_" + Guid.NewGuid().ToString("N")));
        }

        public DevExpressJobsTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { try { Directory.Delete(_dir, true); } catch (IOException) { } }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static IEnumerable<Control> Descendants(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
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

        [Fact]
        public void AnnotationDialog_SpinEditsSetTheLineWidth_AndShowTheAnnotationsOwn()
        {
            using (var form = new Form { Size = new Size(640, 480) })
            {
                var ic = new ImageControl(new QUAVIREX_log(Path.Combine(_dir, "test.log"), false), null, null, "test") { Dock = DockStyle.Fill, AllowAnnotations = true };
                form.Controls.Add(ic);
                form.Show();
                ic.SetImage(0, DateTime.UtcNow, new byte[64 * 48], 64, 48, enFrameOrientation.Normal);
                AnnotationContainer ac = ic.AnnotationContainer;
                var rect = new RectangleAnnotation { AnchorImage = new PointF(10, 10), SizeImage = new PointF(30, 20), LineWidthImage = 2 };
                ac.AddAnnotation(rect, true);

                using (var dlg = new AnnotationPropertiesDialog(null, ac, new AppSettingsShared()))
                {
                    dlg.ActiveAnnotation = rect;
                    dlg.Show();
                    var spin = Field<SpinEdit>(dlg, "nudLineWidth");
                    Assert.Equal(2m, spin.Value);                        // the dialog shows the annotation's width

                    // the user types a width, then presses the designer's right-hand spin button
                    TextBox box = Find<TextBox>(spin);
                    box.Text = "5";
                    Assert.Equal(5f, rect.LineWidthImage);
                    Control plus = Descendants(spin).Single(c => c.Tag is DevExpress.XtraEditors.Controls.EditorButton eb
                        && eb.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.SpinRight);
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plus, new object[] { EventArgs.Empty });
                    Assert.Equal(6f, rect.LineWidthImage);
                }
            }
        }

        [Fact]
        public void ThresholdEditor_DrawsTheHistogramBarsInsideAndOutsideTheThreshold()
        {
            var tc = new ThresholdContainer();
            tc.UpdateMapping(100 * 16, 4095, ThresholdSetMode.Basic);    // bins 100..255 are inside
            var pixels = new byte[40 + 2000];
            for (int i = 40; i < pixels.Length; i++) pixels[i] = (byte)(i % 2 == 0 ? 50 : 200);

            using (var editor = new ThresholdEditor(tc, new ImageProvider(), null, 0, null))
            {
                editor.SetData(pixels);
                editor.Show();
                Application.DoEvents();
                ChartControl chart = Find<ChartControl>(editor);
                using (var bmp = new Bitmap(chart.Width, chart.Height))
                {
                    chart.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                    // the palette colours the bins outside the range orange, those inside green
                    Func<Color, IEnumerable<int>> columns = c => Enumerable.Range(0, bmp.Width)
                        .Where(x => Enumerable.Range(0, bmp.Height).Any(y => bmp.GetPixel(x, y).ToArgb() == c.ToArgb()));
                    int[] orange = columns(Color.FromArgb(255, 75, 5)).ToArray();
                    int[] green = columns(Color.FromArgb(75, 255, 75)).ToArray();
                    Assert.NotEmpty(orange);
                    Assert.NotEmpty(green);
                    // each is one bar, at its bin's place on the 0..255 axis
                    double at50 = orange.Average() / bmp.Width, at200 = green.Average() / bmp.Width;
                    Assert.InRange(at50, 50 / 255.0 - 0.05, 50 / 255.0 + 0.05);
                    Assert.InRange(at200, 200 / 255.0 - 0.05, 200 / 255.0 + 0.05);
                    Assert.True(orange.Max() - orange.Min() < bmp.Width / 20 && green.Max() - green.Min() < bmp.Width / 20);
                }
            }
        }

        [Fact]
        public void TopFreqSelectionList_GridShowsARowPerGivenFrequency()
        {
            float[] spec = new float[200];
            for (int i = 0; i < spec.Length; i++) spec[i] = 0.01f;
            spec[50] = 3f;
            spec[124] = 1.5f;
            using (var form = new Form { Size = new Size(700, 400) })
            using (var list = new TopFreqSelectionList(null, null) { Dock = DockStyle.Fill })
            {
                form.Controls.Add(list);
                form.Show();
                list.Populate(spec, new[] { 12.5f, 31f }, new[] { 3f, 1.5f }, new[] { 100f, 100f }, 0.25f,
                    Path.Combine(_dir, "tones.quavirex"), enFreqUnits.Hz, enMotMapSpecType.Average);
                Application.DoEvents();

                GridControl grid = Find<GridControl>(list);
                DataGridViewColumn baseCol = grid.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == "Base Frequency");
                Assert.DoesNotContain(grid.Columns.Cast<DataGridViewColumn>(), c => c.Visible && c.HeaderText == "Id");
                string[] shown = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[baseCol.Index].FormattedValue as string).ToArray();
                Assert.Equal(new[] { "12.50 Hz", "31.00 Hz" }, shown.OrderBy(s => s.Length).ThenBy(s => s));
            }
        }

        [Fact]
        public void HierarchyBrowseDialog_ContextMenuItemRunsTheDialogsAction()
        {
            int db = HierarchyAccess.EXPORT_DB_KEY;
            HierarchyAccess.SetupDefaultDBConnectionString();
            HierarchyAccess.AddExportConnectionString(Path.Combine(_dir, "hierarchy.db"));
            Assert.True(HierarchyAccess.CreateDatabase(new BackgroundWorker { WorkerReportsProgress = true }, db, new Version(3, 9, 1, 0)));
            Folder root = Root.GetRoot(db);
            var settings = new AppSettingsShared();

            using (var dlg = new HierarchyBrowseDialog(root, null, settings))
            {
                dlg.Show();
                Application.DoEvents();

                // the user right-clicks the top node and picks "New Folder" from its menu
                TreeNode node = Find<TreeView>(Find<HierarchyTree>(dlg)).Nodes[0];
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(node.TreeView,
                    new object[] { new MouseEventArgs(MouseButtons.Right, 1, node.Bounds.X + 4, node.Bounds.Y + node.Bounds.Height / 2, 0) });
                Application.DoEvents();
                ContextMenuStrip menu = OpenContextMenus().Single();
                menu.Items.OfType<ToolStripItem>().Single(i => (i.Tag as DXMenuItem)?.Tag is enItemActionType a && a == enItemActionType.NewFolder).PerformClick();
            }

            Assert.Contains("New " + settings.FolderKeyword, Root.GetRoot(db).GetChildren().OfType<Folder>().Select(f => f.Name));
        }

        /// <summary>The context menus on screen: Mono's window table (Hwnd.windows) holds every window it made.</summary>
        private static IEnumerable<ContextMenuStrip> OpenContextMenus()
        {
            var windows = (Hashtable)typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd")
                .GetField("windows", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            lock (windows.SyncRoot)
                return windows.Keys.Cast<IntPtr>().Select(Control.FromHandle).OfType<ContextMenuStrip>().Where(m => m.Visible).Distinct().ToList();
        }
    }
}
