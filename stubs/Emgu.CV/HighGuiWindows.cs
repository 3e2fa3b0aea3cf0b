// Own helper of the Emgu.CV stand-in: the named windows of CvInvoke.Imshow and WaitKey as Windows Forms forms (one
// form per name, its PictureBox holding the last image shown), in place of OpenCV's GTK 3 windows, which cannot be
// made beside Mono's Windows Forms in one process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Emgu.CV
{
    internal static class HighGuiWindows
    {
        private static readonly Dictionary<string, Form> Windows = new Dictionary<string, Form>();
        private static int _key = -1;

        /// <summary>The program's first form when the caller is not on its thread, else null.</summary>
        private static Form OtherThreadsForm()
        {
            Form first = Application.OpenForms.Cast<Form>().FirstOrDefault();
            return first != null && first.InvokeRequired ? first : null;
        }

        /// <summary>Shows image in the window called name (made on first use), on the thread of the program's forms.</summary>
        internal static void Show(string name, Bitmap image)
        {
            Form ui = OtherThreadsForm();
            if (ui != null)
            {
                ui.Invoke(new Action(() => Show(name, image)));
                return;
            }
            if (!Windows.TryGetValue(name, out Form form) || form.IsDisposed)
            {
                form = new Form { Text = name, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, KeyPreview = true };
                form.Controls.Add(new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize });
                form.KeyPress += (s, e) => _key = e.KeyChar;
                Windows[name] = form;
            }
            var box = (PictureBox)form.Controls[0];
            box.Image?.Dispose();
            box.Image = new Bitmap(image);     // a 32-bit copy: libgdiplus leaves a 24-bit bitmap blank on screen
            image.Dispose();
            form.Show();
        }

        /// <summary>
        /// Runs the windows' events for delay ms, or while one is open until a key when delay is 0 or less; returns the
        /// key pressed in a window, or -1.
        /// </summary>
        internal static int WaitKey(int delay)
        {
            if (OtherThreadsForm() != null)
            {
                Thread.Sleep(Math.Max(delay, 1));
                return -1;
            }
            _key = -1;
            var watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            while (_key < 0 && (delay > 0 ? watch.ElapsedMilliseconds < delay : Windows.Values.Any(f => f.Visible)));
            return _key;
        }
    }
}
