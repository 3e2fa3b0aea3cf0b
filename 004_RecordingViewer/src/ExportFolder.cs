/*
 * Modal progress window that exports frames from every matching recording file under a chosen
 * folder tree into PNG images. PerformExport picks the output folder and mode, starts a
 * BackgroundWorker and then blocks in ShowDialog. On the worker thread, RecurseVideoCount first
 * counts matching files, then RecurseVideoFolder walks the same tree: it hands each .quavirex file
 * to ProcessImages, which writes one PNG per frame through ConvertPng, and each .mp4 file to
 * ExportMP4Image on a dedicated STA thread. Progress reaches the bar through ReportProgress,
 * Cancel sets the cancellation flag that the loops poll, and RunWorkerCompleted sets DialogResult
 * to end the dialog.
 */
#nullable disable
#pragma warning disable CA1416
using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ImageAccess;

using System.Drawing;
using System.Linq;

namespace RecordingViewer
{
    public class ExportFolder : Form
    {
        // A private holder of individual items required as the single STA thread takes only one parameter.
        private class MP4threadParameters
        {
            public MP4threadParameters(string folderPath, string fileName, string exportFolder)
            {
                FolderPath = folderPath;
                FileName = fileName;
                ExportFolderPath = exportFolder;
            }

            public string FolderPath { get; }
            public string FileName { get; }
            public string ExportFolderPath { get; }
        }
        /// <summary>
        /// Created and wired once in the constructor; its DoWork handler is ProcessVideoFiles,
        /// which runs off the UI thread.
        /// </summary>
        private BackgroundWorker _processThread;

        /// <summary>
        /// Root of the folder tree that the count pass and the export pass both walk.
        /// </summary>
        private string _importFolder;
        /// <summary>
        /// Output directory for every exported image, derived in PerformExport from the import
        /// folder's name.
        /// </summary>
        private string _exportFolder;
        private ushort[] _medianFrame;

        /// <summary>
        /// Chooses both the file pattern (*.mp4 or *.quavirex) and the export path taken for each
        /// file.
        /// </summary>
        private bool _exportMP4;  // export QUAVIREX file, or MP4 file?

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBarPreparing;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Runs action on a new thread whose apartment is set to single-threaded before it starts.
        /// The returned task completes with null on success or faults with the thrown exception, so
        /// a caller's Wait rethrows that failure wrapped in an AggregateException.
        /// </summary>
        private static Task StartSTATask(Action action)
        {
            var tcs = new TaskCompletionSource<object>();
            Thread thread = new(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            // The apartment state has to be set before Start, because it cannot be changed once
            // the thread is running.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }


        public ExportFolder()
        {
            InitializeComponent();
            // Both flags below must be set, or CancelAsync and ReportProgress throw
            // InvalidOperationException.
            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += ProgressUpdate;
            _processThread.DoWork += ProcessVideoFiles;
            _processThread.RunWorkerCompleted += processImages_RunWorkerCompleted;
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        public void PerformExport(string folderName, bool exportMP4)
        {
            _exportMP4 = exportMP4;
            _importFolder = folderName;
            // The output folder is the last segment of the import path, relative to the current
            // working directory, with any extension-like suffix dropped: "C:\data\run.1" gives
            // "run".
            _exportFolder = Path.GetFileNameWithoutExtension(_importFolder);
            // A drive root such as "D:\" has no last segment, so the output folder becomes
            // "root_D".
            if (_exportFolder == "") _exportFolder = "root_" + folderName[0];

            if (!Directory.Exists(_exportFolder))
                Directory.CreateDirectory(_exportFolder);

            // The worker starts before the dialog is shown. ShowDialog then blocks the caller
            // until processImages_RunWorkerCompleted sets DialogResult.
            _processThread.RunWorkerAsync();

            // Suspends until progress changed to 100% AND no Cancellation is pending
            this.ShowDialog();
        }


        /// <summary>
        /// Reads every frame of one open recording and writes each frame as its own PNG named after
        /// projectName. frameCnt points at the caller's running total, so counts add up across
        /// files and folders. updateProgress is true only for files in the top folder.
        /// </summary>
        private unsafe void ProcessImages(object sender, DoWorkEventArgs e, ImageFileAccess imageFileAccess,
            RecordingProperties recProps, string projectName, int* frameCnt, bool updateProgress)
        {
            DateTime timestampTrigger = new();
            DateTime timestampComplete = new();
            ushort[] imageR = [];
            byte[] empty1 = [];
            byte[] empty2 = [];

            BackgroundWorker worker = sender as BackgroundWorker;

            int processedCnt = 0;
            int percentageComplete = 0;

            // Must give ample time for the Open() handshake as EnableMemoryMap() on the MP4 device can take some time...
            imageFileAccess.SetMutextTimeout(30000);

            // Cancellation is checked before each frame, so Cancel takes effect after at most one
            // more image.
            for (uint imageNum = 0; imageNum < recProps.TotalNumImages; imageNum++)
            {
                DateTime timestamp;
                ushort[] imageL = null;


                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                try
                {
                    // For stereo recordings the whole pair is read, but only the left image
                    // (imageL) is exported.
                    if (recProps.IsStereo)
                    {
                        imageFileAccess.ReadImagePair(imageNum, recProps, out timestampTrigger, out timestampComplete,
                            out imageL, out imageR, false, out empty1, out empty2, false, false);
                    }
                    else
                    {
                        imageFileAccess.ReadImage(imageNum, recProps, out timestamp, out imageL, false);
                    }


                    // Check for collisions and return the target name
                    string fileName = Path.Combine(_exportFolder, projectName + ".png");
                    // All frames of a file share one base name, so the first frame becomes
                    // name.png and later frames become name_1.png, name_2.png and so on.
                    fileName = GetUniqueFileName(fileName);

                    // ConvertPng shifts imageL's values in place before encoding.
                    ConvertPng(imageL, fileName, recProps);
                }
                catch (Exception exc)
                {
                    // A failure shows the exception and stops only this file; the frame total
                    // below is still advanced by TotalNumImages.
                    MessageBox.Show("error converting file" + "\n" + exc);
                    break;
                }

                Interlocked.Increment(ref processedCnt);

                // Frame 3 of 10 gives 30. A report is sent only when the whole-number percentage
                // changes, so a long file sends at most 100 reports.
                int newValue = (int)((processedCnt / (float)recProps.TotalNumImages) * 100);
                if ((newValue != percentageComplete) && (updateProgress == true))
                {
                    percentageComplete = newValue;
                    worker.ReportProgress(percentageComplete);
                }
            }
            *frameCnt = *frameCnt + (int)recProps.TotalNumImages;


            // Undoes the 30-second mutex timeout that was set before the loop.
            imageFileAccess.RestoreMutexTimeout();
        }
        /// <summary>
        /// Adds to *fileCnt the number of files matching the pattern in folderPath and,
        /// recursively, in all its subfolders. The return value is always 0 and is ignored. If
        /// listing a folder's files throws, that folder and everything below it are left out of the
        /// count.
        /// </summary>
        private unsafe int RecurseVideoCount(string folderPath, int* fileCnt, string extension)
        {
            DirectoryInfo di = new DirectoryInfo(folderPath);

            try
            {
                FileInfo[] fileList = di.GetFiles(extension);
                *fileCnt = *fileCnt + fileList.Count<FileInfo>();
            }

            catch (Exception exc)
            {
                return 0;
            }

            //set local variable to all sub-directory and order by CreationTime ascending
            var subDirInfo = di.EnumerateDirectories().OrderBy(d => d.CreationTime).ToArray();

            foreach (var dirInfo in subDirInfo)
            {
                _ = RecurseVideoCount(dirInfo.FullName, fileCnt, extension);
            }

            return 0;
        }

        // Function to export any MP4 files, executing in a single thread (required by MP4 library which uses a STA).
        private static void ExportMP4Image(Object obj)
        {
            // Handles only files whose extension is .mp4 in any letter case. It reads a single
            // frame and saves it as a PNG named after the source file in the export folder; unlike
            // ProcessImages, this name is not passed through GetUniqueFileName.
            MP4threadParameters parms = (MP4threadParameters)obj;

            string filePath = Path.Combine(parms.FolderPath, parms.FileName);


            string csvName = Path.GetFileNameWithoutExtension(parms.FileName);
            if (string.Equals(Path.GetExtension(filePath), ".mp4", StringComparison.OrdinalIgnoreCase))
            {
                MP4_Import MP4importer = new();
                MP4importer.InitializeImport(filePath, out int height, out int width, out long tsTrigger, out long tsComplete, out bool isColor);
                // If the import reports no positive size, no image is written, but the input is
                // still released below.
                if ((height > 0) && (width > 0))
                {
                    // Only try to read one frame
                    Bitmap bmp = new(height, width);
                    long tsCurrent = 0;
                    MP4importer.ReadFrame(out tsCurrent, ref bmp);

                    string downSampFileName = Path.Combine(parms.ExportFolderPath, csvName + ".png");
                    try
                    {
                        bmp.Save(downSampFileName, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    catch (Exception exc)
                    {
                        // A save failure is shown to the user and does not stop the export of
                        // later files.
                        MessageBox.Show("Error saving image file\n" + exc);
                    }
                }
                MP4importer.ReleaseVideoInput();
                MP4importer = null;
            }
        }
        /// <summary>
        /// Exports the matching files in folderPath, then recurses into its subfolders ordered by
        /// creation time, oldest first. It returns 1 only when cancellation has been seen, and each
        /// level passes that value up so that every level sets e.Cancel and stops. A file that
        /// fails to open is closed and skipped, with status reset to 0.
        /// </summary>
        private unsafe byte RecurseVideoFolder(object sender, DoWorkEventArgs e, string folderPath, int* frameCnt, int* currFileCnt, int fileCnt,
            bool updateProgress, string matchExtension)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            byte status = 0;

            DirectoryInfo di = new DirectoryInfo(folderPath);
            FileInfo[] fileList;

            // Order files by datetime
            try
            {
                fileList = di.GetFiles(matchExtension);
            }
            catch (Exception)
            {
                // If the folder cannot be listed, neither its files nor its subfolders are
                // visited.
                return status;
            }
            Array.Sort(fileList, (x, y) => StringComparer.OrdinalIgnoreCase.Compare(x.CreationTime, y.CreationTime));

            foreach (FileInfo fi in fileList)
            {
                string file = fi.Name;

                // Skip filtered recording files; MP4 files are always exported
                if (!Regex.IsMatch(file, "filtered") || _exportMP4)
                {
                    string filePath = Path.Combine(folderPath, file);
                    string csvName = Path.GetFileNameWithoutExtension(file);
                    if (_exportMP4)
                    {
                        // MP4 has to run in STA mode as per the library definition,
                        // so run the import on a dedicated STA thread.
                        MP4threadParameters parms = new MP4threadParameters(folderPath, file, _exportFolder);
                        using Task? t = StartSTATask(() => ExportMP4Image(parms));
                        // Waiting here exports MP4 files one at a time and holds the worker until
                        // the STA thread finishes. An exception from that thread is rethrown by
                        // Wait and ends the worker with an error.
                        t?.Wait();
                    }
                    else
                    {
                        // Import QUAVIREX file
                        ImageFileAccess imageFileAccess = new ImageFileAccess();
                        status = imageFileAccess.OpenImageFile(filePath, out RecordingProperties recProps);
                        if (status != 0)
                        {
                            // Status is reset so that a file which fails to open does not abort
                            // the walk through the remaining files and folders.
                            imageFileAccess.CloseImageFile();
                            status = 0;

                            continue;
                        }

                        ProcessImages(sender, e, imageFileAccess, recProps, csvName, frameCnt, updateProgress);
                        imageFileAccess.CloseImageFile();
                    }

                    (*currFileCnt)++;
                    // Overall progress is files done over the total from RecurseVideoCount, so 5
                    // of 20 files reports 25. This runs at every depth, unlike the per-frame
                    // reports in ProcessImages, and both kinds of report write to the same bar.
                    worker.ReportProgress((int)(100 * ((double)(*currFileCnt) / fileCnt)));
                }
            }

            //set local variable to all sub-directory and order by CreationTime ascending
            DirectoryInfo[] subDirInfos = di.EnumerateDirectories().OrderBy(d => d.CreationTime).ToArray();

            foreach (var dirInfo in subDirInfos)
            {
                string filePath = dirInfo.FullName;

                // Subfolders are walked with updateProgress false, so per-frame reports come only
                // from files in the top folder.
                if (RecurseVideoFolder(sender, e, filePath, frameCnt, currFileCnt, fileCnt, false, matchExtension) != 0)
                {
                    e.Cancel = true;

                    return (byte)1;
                }

                // Cancellation is also checked between subfolders, so a pending Cancel stops the
                // walk before the next subfolder starts.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;

                    return 1;
                }
            }

            return status;
        }

        /// <summary>
        /// DoWork handler, running on the worker thread. The counters are locals whose addresses
        /// are passed down, so every level of the recursion shares one frame total, one files-done
        /// counter and the file total counted first.
        /// </summary>
        private unsafe void ProcessVideoFiles(object? sender, DoWorkEventArgs e)
        {
            int frameCnt = 0;
            int fileCnt = 0;
            int currFileCnt = 0;

            string matchExtension;

            if (_exportMP4)
                matchExtension = "*.mp4";
            else
                matchExtension = "*.quavirex";

            // Count the number of expected files
            RecurseVideoCount(_importFolder, &fileCnt, matchExtension);
            // A nonzero result means cancellation was seen; setting e.Cancel makes
            // RunWorkerCompleted report Cancelled.
            if (RecurseVideoFolder(sender, e, _importFolder, &frameCnt, &currFileCnt, fileCnt, true, matchExtension) != 0)
            {
                e.Cancel = true;
            }
        }

        void ProgressUpdate(object? sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Receives whole percentages from 0 to 100 through ReportProgress, which fits the
            // bar's default range.
            progressBarPreparing.Value = e.ProgressPercentage;
        }
        private void processImages_RunWorkerCompleted(object? sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Setting DialogResult on the modal form closes it, and ShowDialog in PerformExport
            // returns that value: OK on normal completion, Cancel on an error or a cancellation.
            if (e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in ExportFolder.processImages_RunWorkerCompleted");
                return;
            }
            else
            {
                if (e.Cancelled)
                    DialogResult = DialogResult.Cancel;
                else
                    DialogResult = DialogResult.OK;
            }
            this.Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Only requests cancellation; the worker stops at its next check of
            // CancellationPending, before the next frame or subfolder.
            _processThread.CancelAsync();
        }

        /// <summary>
        /// Writes the frame as an LZW-compressed 16-bit grayscale TIFF. It shifts every value left
        /// by 4 bits in place, so the caller's array is changed: 4095 becomes 65520, while 4096
        /// becomes 65536, which wraps to 0 in a ushort.
        /// </summary>
        public void ConvertTiff(ushort[] data, string dst, RecordingProperties recProps)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (ushort)(data[i] << 4);
            }
            var source = ConvertImage(data, recProps);
            TIFF_Save(source, dst);
        }

        /// <summary>
        /// Same in-place 4-bit shift as ConvertTiff, but the result is encoded as a non-interlaced
        /// PNG.
        /// </summary>
        public void ConvertPng(ushort[] data, string dst, RecordingProperties recProps)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (ushort)(data[i] << 4);
            }
            var source = ConvertImage(data, recProps);
            PNG_Save(source, dst);
        }

        /// <summary>
        /// Wraps the samples as a Width by Height Gray16 bitmap. The stride is bytes per row at 2
        /// bytes per pixel, so a 640-pixel-wide frame has a stride of 1280. data must hold at least
        /// Width times Height values.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapSource ConvertImage(ushort[] data, RecordingProperties recProps)
        {
            var format = System.Windows.Media.PixelFormats.Gray16;
            int stride = (int)(recProps.Width * 2);
            var palette = System.Windows.Media.Imaging.BitmapPalettes.Gray16;
            const double dpiX = 96;
            const double dpiY = 96;
            return System.Windows.Media.Imaging.BitmapSource.Create((int)recProps.Width, (int)recProps.Height, dpiX, dpiY, format, palette, data, stride);

        }

        private void TIFF_Save(System.Windows.Media.Imaging.BitmapSource bmpSource, string sFileName)
        {
            // FileMode.Create replaces any existing file at that path.
            using (FileStream stream = new FileStream(sFileName, FileMode.Create))
            {
                System.Windows.Media.Imaging.TiffBitmapEncoder encoder = new System.Windows.Media.Imaging.TiffBitmapEncoder();
                encoder.Compression = System.Windows.Media.Imaging.TiffCompressOption.Lzw;
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmpSource));
                encoder.Save(stream);
            }
        }
        private void PNG_Save(System.Windows.Media.Imaging.BitmapSource bmpSource, string sFileName)
        {
            // FileMode.Create replaces any existing file; ProcessImages avoids that by choosing a
            // free name first.
            using (FileStream stream = new FileStream(sFileName, FileMode.Create))
            {
                System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Interlace = System.Windows.Media.Imaging.PngInterlaceOption.Off;
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmpSource));
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Returns filePath unchanged if no file exists there. Otherwise it appends _1, _2 and so
        /// on before the extension until a name is free: with a.png and a_1.png present, the result
        /// is a_2.png.
        /// </summary>
        private string GetUniqueFileName(string filePath)
        {
            if (!File.Exists(filePath))
                return filePath;

            // If the file already exists, generate a unique name
            string directory = Path.GetDirectoryName(filePath);
            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);
            int count = 1;

            string newPath;
            do
            {
                newPath = Path.Combine(directory, $"{fileNameWithoutExt}_{count}{extension}");
                count++;
            } while (File.Exists(newPath));

            return newPath;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBarPreparing = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Exporting PNGs from QUAVIREX files in Folder...";
            // 
            // progressBarPreparing
            // 
            this.progressBarPreparing.Location = new System.Drawing.Point(67, 65);
            this.progressBarPreparing.Name = "progressBarPreparing";
            this.progressBarPreparing.Size = new System.Drawing.Size(181, 23);
            this.progressBarPreparing.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(120, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ExportFolder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(314, 145);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBarPreparing);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportFolder";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Exporting Folder";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
