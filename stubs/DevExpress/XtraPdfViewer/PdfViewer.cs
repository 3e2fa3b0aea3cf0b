// Stand-in for DevExpress.XtraPdfViewer.PdfViewer: a scrolling user control that shows the pages of a PDF file, rendered to
// images by Ghostscript ("gs") when it is installed, at ZoomFactor percent (FitToVisible fits the page width); without
// Ghostscript it shows the file's name. DevExpress.XtraPdfViewer.Forms is a namespace named by a using.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraPdfViewer
{
    public enum PdfZoomMode { Custom, ActualSize, PageLevel, FitToWidth, FitToVisible }
    public enum PdfNavigationPanePageVisibility { Default, None, Attachments, Bookmarks, Thumbnails }

    public class PdfViewer : UserControl
    {
        private readonly List<Image> _pages = new List<Image>();
        private string _file;
        private PdfZoomMode _zoomMode = PdfZoomMode.Custom;
        private float _zoomFactor = 100f;

        public PdfViewer()
        {
            AutoScroll = true;
            BackColor = Color.Gray;
            DoubleBuffered = true;
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public PdfNavigationPanePageVisibility NavigationPanePageVisibility { get; set; } = PdfNavigationPanePageVisibility.Default;
        public bool ReadOnly { get; set; }

        public PdfZoomMode ZoomMode { get { return _zoomMode; } set { _zoomMode = value; UpdateScroll(); } }
        public float ZoomFactor { get { return _zoomFactor; } set { _zoomFactor = value; _zoomMode = PdfZoomMode.Custom; UpdateScroll(); } }

        /// <summary>Opens the PDF file and shows its pages.</summary>
        public void LoadDocument(string filePath)
        {
            foreach (Image i in _pages) i.Dispose();
            _pages.Clear();
            _file = filePath;
            string dir = Path.Combine(Path.GetTempPath(), "pdfviewer_" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(dir);
                var psi = new ProcessStartInfo("gs", $"-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=png16m -r96 -sOutputFile=\"{Path.Combine(dir, "p%04d.png")}\" \"{filePath}\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (Process p = Process.Start(psi))
                {
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit(30000);
                }
                string[] files = Directory.GetFiles(dir, "p*.png");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                    using (var img = Image.FromFile(f)) _pages.Add(new Bitmap(img));
            }
            catch (Exception)
            {
                // No renderer: the viewer shows the file name only.
            }
            finally
            {
                try { if (Directory.Exists(dir)) Directory.Delete(dir, true); } catch (IOException) { }
            }
            UpdateScroll();
        }

        private float Scale(Image page)
        {
            if (_zoomMode == PdfZoomMode.FitToVisible || _zoomMode == PdfZoomMode.FitToWidth || _zoomMode == PdfZoomMode.PageLevel)
                return Math.Max(0.05f, (ClientSize.Width - 20f) / page.Width);
            if (_zoomMode == PdfZoomMode.ActualSize) return 1f;
            return _zoomFactor / 100f;
        }

        private void UpdateScroll()
        {
            int h = 10, w = 0;
            foreach (Image p in _pages)
            {
                float s = Scale(p);
                h += (int)(p.Height * s) + 10;
                w = Math.Max(w, (int)(p.Width * s) + 20);
            }
            AutoScrollMinSize = new Size(w, h);
            Invalidate();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            UpdateScroll();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Font font = Appearance.FontOr(Font);
            if (_pages.Count == 0)
            {
                if (_file != null)
                    TextRenderer.DrawText(e.Graphics, Path.GetFileName(_file), font, ClientRectangle, Color.White,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                return;
            }
            int y = 10 + AutoScrollPosition.Y;
            foreach (Image p in _pages)
            {
                float s = Scale(p);
                int w = (int)(p.Width * s), h = (int)(p.Height * s);
                int x = Math.Max(10, (ClientSize.Width - w) / 2) + AutoScrollPosition.X;
                e.Graphics.DrawImage(p, new Rectangle(x, y, w, h));
                y += h + 10;
            }
        }
    }
}

namespace DevExpress.XtraPdfViewer.Forms { internal static class NamespaceAnchor { } }
