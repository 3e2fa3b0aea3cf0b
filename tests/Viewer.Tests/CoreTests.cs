using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using ImageAccess;
using QUAVIREX.Common;
using RecordingViewer;
using Xunit;

namespace Viewer.Tests
{
    /// <summary>
    /// The main window's own jobs, each driven as its handler in RecordingViewer.FormEvents.cs drives
    /// it: the dialogs it shows, the form it hands the open recording to. Every test writes its
    /// recordings through ImageFileAccess into a temporary folder that is also the current
    /// directory (the exports write relative to it).
    /// </summary>
    public class CoreTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "viewer_" + Guid.NewGuid().ToString("N"));
        private readonly string _cwd = Environment.CurrentDirectory;

        public CoreTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.CurrentDirectory = _dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _cwd;
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        private static ImageFileAccess Open(string path, out RecordingProperties rp)
        {
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out rp));
            return ifa;
        }

        private static ushort[] Words(ImageFileAccess ifa, RecordingProperties rp, uint i)
        {
            Assert.Equal(0, ifa.ReadImage(i, rp, out DateTime t, out ushort[] words, false));
            return words;
        }

        [Theory]
        [InlineData(enImageFormat.EightBit)]
        [InlineData(enImageFormat.SixteenBit)]
        public void MainWindowOpensReadsStepsAndPlaysARecording(enImageFormat format)
        {
            const ushort w = 40, h = 30;
            string path = Ui.Write(_dir, "rec", w, h, 5, format);
            Ui.Run(() =>
            {
                var form = (Form)Activator.CreateInstance(Type.GetType("RecordingViewer.RecordingViewer, RecordingViewer"));
                form.Show();
                // Browse: what buttonBrowse_Click does once its file dialog returns the recording
                Ui.SetField(form, "_filename", path);
                Assert.True((bool)Ui.Call(form, "OpenFile"));
                Ui.Ctl<TextBox>(form, "textBoxImageToRead").Text = "1";
                Ui.Click(form, "buttonRead");
                Assert.Equal("5", Ui.Ctl<Label>(form, "labelNumImages").Text);
                Assert.Equal(format == enImageFormat.SixteenBit, Ui.Ctl<Button>(form, "buttonConvert").Enabled);
                var bmp = (Bitmap)Ui.Ctl<PictureBox>(form, "pictureBoxImage").Image;
                Assert.Equal(w, bmp.Width);
                Assert.Equal(Ui.Value(2 * w + 3, 0, w) >> 4, bmp.GetPixel(3, 2).R);

                Ui.Click(form, "buttonNext");
                Assert.Equal("2", Ui.Ctl<TextBox>(form, "textBoxImageToRead").Text);
                Ui.Click(form, "buttonPrev");
                Assert.Equal("1", Ui.Ctl<TextBox>(form, "textBoxImageToRead").Text);

                Ui.Click(form, "buttonPlay");
                Ui.PumpUntil(() => Ui.Ctl<TextBox>(form, "textBoxImageToRead").Text == "5", 10);
                Assert.Equal("5", Ui.Ctl<TextBox>(form, "textBoxImageToRead").Text);
                bmp = (Bitmap)Ui.Ctl<PictureBox>(form, "pictureBoxImage").Image;
                Assert.Equal(Ui.Value(2 * w + 3, 4, w) >> 4, bmp.GetPixel(3, 2).R);
                form.Close();
            });
        }

        [Fact]
        public void ExportTimesWritesTheFrameTimesAsCsv()
        {
            string path = Ui.Write(_dir, "rec", 8, 6, 4, enImageFormat.EightBit, new double[] { 0, 20, 45, 60 });
            Ui.Run(() =>
            {
                var ifa = Open(path, out RecordingProperties rp);
                new ExportTimes().PerformExport(ifa, rp, path);
                ifa.CloseImageFile();
            });
            string[] rows = File.ReadAllLines(Path.Combine(_dir, "Export", "rec.csv"));
            double[] expected = { 0, 20, 45, 60 };
            Assert.Equal(4, rows.Length);
            for (int i = 0; i < 4; i++)
            {
                string[] cells = rows[i].Split(',');
                Assert.Equal(i.ToString(), cells[0]);
                Assert.Equal(expected[i], double.Parse(cells[1]), 2);   // the recording keeps microseconds
            }
        }

        [Fact]
        public void ExportVideoIsLosslessAndTestVideoDecodesItBackIdentical()
        {
            const ushort w = 64, h = 48;
            string path = Ui.Write(_dir, "rec", w, h, 6, enImageFormat.SixteenBit);
            string result = null;
            Ui.Run(() =>
            {
                var ifa = Open(path, out RecordingProperties rp);
                // buttonExportVid_Click: the specification dialog, then the export
                var spec = new ExportVideoSpecification();
                Ui.When<ExportVideoSpecification>(f => true, f => { Ui.Ctl<TextBox>(f, "textBoxBitDepth").Text = "12"; Ui.Click(f, "buttonOK"); });
                Assert.Equal(DialogResult.OK, spec.ShowDialog());
                Ui.When<ExportVideo>(f => Ui.Ctl<Button>(f, "buttonCancel").Text == "OK", f => Ui.Click(f, "buttonCancel"));
                new ExportVideo().PerformExport(ifa, rp, path, spec.GetBitDepth(), spec.GetContrastAdjust());
                Assert.True(File.Exists(Path.Combine(_dir, "rec", "rec.mp4")));

                // buttonTestVideo_Click: accuracy test and a recording written from the decoded frames
                var testSpec = new TestVideoSpecification();
                Ui.When<TestVideoSpecification>(f => true, f =>
                {
                    Ui.Ctl<CheckBox>(f, "checkBoxAccuracyTest").Checked = true;
                    Ui.Ctl<CheckBox>(f, "checkBoxWriteQUAVIREX").Checked = true;
                    Ui.Click(f, "buttonOK");
                });
                Assert.Equal(DialogResult.OK, testSpec.ShowDialog());
                Ui.When<TestVideo>(f => Ui.Ctl<Button>(f, "buttonCancel").Text == "OK", f => { result = Ui.Ctl<Label>(f, "label1").Text; Ui.Click(f, "buttonCancel"); });
                new TestVideo().PerformExport(ifa, rp, path, testSpec.GetAccuracyTest(), testSpec.GetWriteQUAVIREX());
                ifa.CloseImageFile();
            });
            Assert.EndsWith("(Avg. Err. = 0)", result);

            var orig = Open(path, out RecordingProperties rpo);
            var decoded = Open(Path.Combine(_dir, "rec", "rec.quavirex"), out RecordingProperties rpd);
            Assert.Equal(6u, rpd.TotalNumImages);
            for (uint i = 0; i < 6; i++) Assert.Equal(Words(orig, rpo, i), Words(decoded, rpd, i));
            orig.CloseImageFile();
            decoded.CloseImageFile();
        }

        [Fact]
        public void ExportFramesWritesAmplifiedPngs()
        {
            const ushort w = 20, h = 10;
            string path = Ui.Write(_dir, "rec", w, h, 3, enImageFormat.EightBit);
            Ui.Run(() =>
            {
                var ifa = Open(path, out RecordingProperties rp);
                // buttonExport_Click
                var spec = new ExportFrameSpecification();
                Ui.When<ExportFrameSpecification>(f => true, f => { Ui.Ctl<TextBox>(f, "textBoxAmpFactor").Text = "1.5"; Ui.Click(f, "buttonOK"); });
                Assert.Equal(DialogResult.OK, spec.ShowDialog());
                new ExportFrames().PerformExport(ifa, rp, path, spec.GetAmpFactor(), spec.GetBitDepth());
                ifa.CloseImageFile();
            });
            Assert.Equal(3, Directory.GetFiles(Path.Combine(_dir, "rec"), "rec_*.png").Length);
            using (var png = new Bitmap(Path.Combine(_dir, "rec", "rec_00002.png")))
            {
                Assert.Equal(w, png.Width);
                int word = (Ui.Value(4 * w + 7, 2, w) >> 4) << 4;
                Assert.Equal(Math.Min(255, (int)Math.Round(word * 1.5) >> 4), png.GetPixel(7, 4).R);
            }
        }

        [Fact]
        public void ExportFolderWritesThePngOfEachMp4()
        {
            const ushort w = 32, h = 24;
            string path = Ui.Write(_dir, "clip", w, h, 3, enImageFormat.EightBit);
            Ui.Run(() =>
            {
                var ifa = Open(path, out RecordingProperties rp);
                Ui.When<ExportVideo>(f => Ui.Ctl<Button>(f, "buttonCancel").Text == "OK", f => Ui.Click(f, "buttonCancel"));
                new ExportVideo().PerformExport(ifa, rp, path, 8, false);
                ifa.CloseImageFile();
                Directory.CreateDirectory(Path.Combine(_dir, "videos", "day1"));
                File.Move(Path.Combine(_dir, "clip", "clip.mp4"), Path.Combine(_dir, "videos", "day1", "clip.mp4"));

                // buttonExportFolder_Click
                var spec = new ExportFolderSpecification();
                Ui.When<ExportFolderSpecification>(f => true, f =>
                {
                    Ui.Ctl<TextBox>(f, "textBoxFolder").Text = Path.Combine(_dir, "videos");
                    Ui.Ctl<CheckBox>(f, "checkBoxMP4").Checked = true;
                    Ui.Click(f, "buttonOK");
                });
                Assert.Equal(DialogResult.OK, spec.ShowDialog());
                new ExportFolder().PerformExport(spec.GetFolderName(), spec.GetMP4Export());
            });
            // The export folder is named after the imported one, relative to the current directory.
            using (var png = new Bitmap(Path.Combine(_dir, "videos", "clip.png")))
            {
                Assert.Equal(w, png.Width);
                Assert.Equal(h, png.Height);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ConvertWrites16BitAs8Or12Bit(bool twelve)
        {
            const ushort w = 10, h = 6;
            string path = Ui.Write(_dir, "rec", w, h, 3, enImageFormat.SixteenBit);
            DialogResult converted = DialogResult.None;
            Ui.Run(() =>
            {
                var ifa = Open(path, out RecordingProperties rp);
                // buttonConvert_Click
                var convDlg = new ConvertFormatDlg { InputFormat = rp.ImageFormat };
                Ui.When<ConvertFormatDlg>(f => true, f =>
                {
                    Ui.Ctl<RadioButton>(f, twelve ? "radioButton12Bit" : "radioButton8Bit").Checked = true;
                    Ui.Click(f, "buttonOK");
                });
                Assert.Equal(DialogResult.OK, convDlg.ShowDialog());
                var convert = new ConvertRecording();
                convert.Process(ifa, rp, path, convDlg.OutputFormat);
                converted = convert.DialogResult;
                ifa.CloseImageFile();
            });
            Assert.Equal(DialogResult.OK, converted);
            var outFile = Open(Path.Combine(_dir, twelve ? "rec_12-bit.quavirex" : "rec_8-bit.quavirex"), out RecordingProperties rpo);
            Assert.Equal(twelve ? enImageFormat.TwelveBit : enImageFormat.EightBit, rpo.ImageFormat);
            for (uint i = 0; i < 3; i++)
            {
                ushort[] expected = Enumerable.Range(0, w * h).Select(p => (ushort)(twelve ? Ui.Value(p, i, w) : Ui.Value(p, i, w) >> 4 << 4)).ToArray();
                Assert.Equal(expected, Words(outFile, rpo, i));
            }
            outFile.CloseImageFile();
        }

        [Fact]
        public void StitchMatchesTheHalvesOfOneRecordingAndTwoRecordings()
        {
            string one = Ui.Write(_dir, "one", 160, 120, 1, enImageFormat.EightBit);
            string left = Ui.Write(_dir, "left", 120, 120, 1, enImageFormat.EightBit);
            string right = Ui.Write(_dir, "right", 120, 120, 1, enImageFormat.EightBit, xOffset: 40);
            Ui.Run(() =>
            {
                var ifa = Open(one, out RecordingProperties rp);
                // buttonStitch_Click: the options, then the dialog of the chosen type
                var options = new StitchingOptions();
                Ui.When<StitchingOptions>(f => true, f => { Ui.Ctl<RadioButton>(f, "rbOneRecording").Checked = true; Ui.Click(f, "buttonOK"); });
                Assert.Equal(DialogResult.OK, options.ShowDialog());
                Assert.Equal(enStitchingType.OneRecording, options.GetStitchType());
                var stitching = new StitchingDlg();
                stitching.Setup(ifa, rp);
                stitching.Show();
                Ui.Click(stitching, "buttonProcess");
                Assert.NotNull(Ui.Ctl<PictureBox>(stitching, "pictureBoxComposite").Image);
                stitching.Close();
                ifa.CloseImageFile();

                var options2 = new StitchingOptions();
                Ui.When<StitchingOptions>(f => true, f => { Ui.Ctl<RadioButton>(f, "rbTwoRecordings").Checked = true; Ui.Click(f, "buttonOK"); });
                Assert.Equal(DialogResult.OK, options2.ShowDialog());
                Assert.Equal(enStitchingType.TwoRecordings, options2.GetStitchType());
                var multiple = new StitchMultiple();
                multiple.Show();
                // The two browse buttons: what they do once their file dialog returns a recording
                Assert.Equal(0, Ui.Field<ImageFileAccess>(multiple, "_imageFileAccess_1").OpenImageFile(left, out RecordingProperties rp1));
                Assert.Equal(0, Ui.Field<ImageFileAccess>(multiple, "_imageFileAccess_2").OpenImageFile(right, out RecordingProperties rp2));
                Ui.SetField(multiple, "_recProps_1", rp1);
                Ui.SetField(multiple, "_recProps_2", rp2);
                Ui.Click(multiple, "buttonProcess");
                var composite = Ui.Ctl<PictureBox>(multiple, "pictureBoxComposite").Image;
                Assert.NotNull(composite);
                Assert.True(composite.Width > 120, $"composite {composite.Width} wide");
                multiple.Close();
            });
        }

        [Fact]
        public void StitchOfAFlatRecordingShowsTheMatchesWithoutAComposite()
        {
            // One flat grey frame: no corners, so no homography can be found.
            string path = Path.Combine(_dir, "flat.quavirex");
            var writer = Ui.Create(path, Ui.Props(160, 120, enImageFormat.EightBit));
            Assert.Equal(0, writer.AddImage(new QUAVIREX_Image(Enumerable.Repeat((byte)128, 160 * 120).ToArray(), 0, Ui.T0), false));
            writer.UpdateAndCloseImageFile(1);
            Ui.Run(() =>
            {
                var ifa = Open(path, out RecordingProperties rp);
                var stitching = new StitchingDlg();
                stitching.Setup(ifa, rp);
                stitching.Show();
                Ui.Click(stitching, "buttonProcess");
                Assert.NotNull(Ui.Ctl<PictureBox>(stitching, "pictureBoxAnalysis").Image);
                Assert.Null(Ui.Ctl<PictureBox>(stitching, "pictureBoxComposite").Image);
                stitching.Close();
                ifa.CloseImageFile();
            });

            // A black frame has no content to crop the matches to either: that failure is shown.
            string black = Path.Combine(_dir, "black.quavirex");
            writer = Ui.Create(black, Ui.Props(160, 120, enImageFormat.EightBit));
            Assert.Equal(0, writer.AddImage(new QUAVIREX_Image(new byte[160 * 120], 0, Ui.T0), false));
            writer.UpdateAndCloseImageFile(1);
            var texts = Ui.Run(() =>
            {
                var ifa = Open(black, out RecordingProperties rp);
                var stitching = new StitchingDlg();
                stitching.Setup(ifa, rp);
                stitching.Show();
                Ui.Click(stitching, "buttonProcess");
                stitching.Close();
                ifa.CloseImageFile();
            });
            Assert.Single(texts);
        }

        [Fact]
        public void ScanTimesFindsADroppedFrame()
        {
            string path = Ui.Write(_dir, "rec", 8, 6, 6, enImageFormat.EightBit, new double[] { 0, 10, 20, 40, 50, 60 });
            string text = null;
            Ui.Run(() =>
            {
                var ifa = Open(path, out RecordingProperties rp);
                // buttonScanTimes_Click
                var stForm = new ScanTimesForm { StartPosition = FormStartPosition.CenterParent };
                stForm.SetParamters(rp, ifa, path);
                Ui.When<ScanTimesForm>(f => Ui.Ctl<Button>(f, "buttonPlots").Enabled, f =>
                {
                    text = Ui.Ctl<TextBox>(f, "textBoxResults").Text;
                    Ui.Click(f, "buttonPlots");
                    Assert.Single(Application.OpenForms.OfType<QUAVIREX.Shared.Controls.ScanFrametimesPlots>());
                    f.Close();
                });
                stForm.ShowDialog();
                ifa.CloseImageFile();
            });
            Assert.Contains("Max: 20.000 ms", text);
            Assert.Contains("Frame drops: 1", text);
        }

        [Fact]
        public void DisplayPixelListsThePixelInEveryFrame()
        {
            const ushort w = 12, h = 8;
            string path = Ui.Write(_dir, "rec", w, h, 4, enImageFormat.SixteenBit);
            Ui.Run(() =>
            {
                var ifa = Open(path, out RecordingProperties rp);
                var dlg = new PixelDisplay(ifa, rp);
                dlg.Show();
                Ui.Ctl<NumericUpDown>(dlg, "numericX").Value = 5;
                Ui.Ctl<NumericUpDown>(dlg, "numericY").Value = 3;
                Ui.Click(dlg, "buttonDisplay");
                var items = Ui.Ctl<ListBox>(dlg, "listBoxValues").Items.Cast<string>().ToArray();
                Assert.Equal(4, items.Length);
                for (uint i = 0; i < 4; i++)
                {
                    Assert.StartsWith($"{i}\t", items[i]);
                    Assert.EndsWith($" ms\t{Ui.Value(3 * w + 5, i, w)}", items[i]);
                }
                dlg.Close();
                ifa.CloseImageFile();
            });
        }

        [Fact]
        public void DownloadFetchesTheLatestVersionFromTheUpdateServer()
        {
            var settings = Type.GetType("RecordingViewer.Properties.Settings, RecordingViewer").GetProperty("Default").GetValue(null);
            string server = (string)settings.GetType().GetProperty("UpdateServer").GetValue(settings);
            Assert.StartsWith("http://127.0.0.1:", server);
            string downloaded = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Downloads", UpdateServer.UpdateServer.InstallerName);
            File.Delete(downloaded);
            Directory.CreateDirectory(Path.GetDirectoryName(downloaded));
            using (var stand_in = new UpdateServer.UpdateServer(new Uri(server).Port))
            {
                stand_in.Start();
                Ui.Run(() =>
                {
                    // buttonDownload_Click: the notice's three lines, then the download dialog
                    string[] lines = new HttpClient().GetStringAsync(server + "Software+Update+Test/latest+version+-+test.txt").Result.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    var dlg = new DownloadFileDlg();
                    dlg.SetProperties(lines[0], lines[1], lines[2]);
                    dlg.Show();
                    Assert.Equal(UpdateServer.UpdateServer.Version, Ui.Ctl<Label>(dlg, "labelLatestVersion").Text);
                    Ui.Click(dlg, "buttonDownload");
                    Ui.PumpUntil(() => Ui.Ctl<Label>(dlg, "labelDownloadedFile").Text == downloaded, 20);
                    Assert.Equal(downloaded, Ui.Ctl<Label>(dlg, "labelDownloadedFile").Text);
                    dlg.Close();
                });
                Assert.Equal(2, stand_in.Requests);
            }
            Assert.Equal(UpdateServer.UpdateServer.Installer, File.ReadAllBytes(downloaded));
            File.Delete(downloaded);
        }

        [Fact]
        public void EmailSendsTheFrameThroughTheMailServer()
        {
            using (var mail = new SmtpServer.SmtpServer(2525))
            {
                mail.Start();
                Ui.Run(() =>
                {
                    // buttonEmail_Click: the dialog gets the frame on show
                    var emailDlg = new SendEmailDlg(null);
                    emailDlg.SetContext(new Bitmap(16, 12));
                    emailDlg.Show();
                    Ui.Ctl<TextBox>(emailDlg, "textBoxTo").Text = "service@localhost";
                    Ui.Ctl<TextBox>(emailDlg, "textBoxBody").Text = "frame attached";
                    Ui.Click(emailDlg, "buttonSend");
                    Assert.Equal(DialogResult.OK, emailDlg.DialogResult);
                });
                var message = Assert.Single(mail.Messages);
                Assert.Equal(new[] { "service@localhost" }, message.To);
                Assert.Contains("Subject: QUAVIREX Viewer", message.Data);
                Assert.Contains("frame.png", message.Data);
            }
        }
    }
}
