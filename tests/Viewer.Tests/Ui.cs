using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ImageAccess;
using QUAVIREX.Common;
using Xunit;

namespace Viewer.Tests
{
    /// <summary>
    /// Runs a test body on the one UI thread with the Windows Forms synchronization context (as the
    /// viewer's UI thread), answers the modal forms it shows (message boxes with OK, others from a
    /// timer inside their loop or as the test's answer says), reaches the forms' designer controls
    /// and fields by name, and writes the small recordings the tests open.
    /// </summary>
    internal static class Ui
    {
        public static readonly DateTime T0 = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);

        private static Control _ui;

        /// <summary>The texts of the message boxes answered in the current Run.</summary>
        public static List<string> Messages { get; private set; } = new List<string>();

        /// <summary>
        /// One UI thread for all tests (Mono's Windows Forms keeps one; its sync context posts to the
        /// thread that made it), running a message loop; each body runs inside it, as a handler of the viewer does.
        /// </summary>
        public static void Start()
        {
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                _ui = new Control();
                _ui.CreateControl();
                var unused = _ui.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
        }

        /// <summary>
        /// Runs body on the UI thread and, until it returns, answers each modal form that shows:
        /// message boxes with OK (their texts go to Messages, which it returns), others as answer
        /// says (null leaves the form alone). Fails after the given seconds. The modal forms seen
        /// that have closed are disposed on the UI thread when body returns: Mono disposes neither
        /// a message box nor a dialog after ShowDialog, and keeps the window that was active as
        /// its owner, so its finalizer would lay out that window off the UI thread, after the
        /// window's font may be gone (an ArgumentException from Font.Height that ends the run).
        /// </summary>
        public static List<string> Run(Action body, Func<Form, DialogResult?> answer = null, int seconds = 60)
        {
            var texts = Messages = new List<string>();
            var handled = new HashSet<Form>();
            var seen = new HashSet<Form>();
            Exception error = null;
            var done = new ManualResetEventSlim();
            _ui.BeginInvoke(new Action(() =>
            {
                try { body(); }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            }));
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            IAsyncResult poll = null;
            while (!done.Wait(100))
            {
                if (DateTime.Now > deadline)
                {
                    Assert.Fail("UI thread timed out; message boxes: " + string.Join(" | ", texts) + "; forms: " +
                        string.Join(" | ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " '" + f.Text + "'")));
                }
                if (poll != null && !poll.IsCompleted)
                {
                    continue;   // the UI thread is busy (not pumping)
                }
                poll = _ui.BeginInvoke(new Action(() =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!f.Visible || !f.Modal || handled.Contains(f))
                        {
                            continue;
                        }
                        // A form shown again (Flicker reuses its dialog) is handled again.
                        handled.Add(f);
                        seen.Add(f);
                        f.VisibleChanged += (s, e) => { if (!((Form)s).Visible) handled.Remove((Form)s); };
                        var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string;
                        DialogResult? result = text != null ? DialogResult.OK : answer?.Invoke(f);
                        if (text != null)
                        {
                            texts.Add(text);
                        }
                        if (result != null)
                        {
                            f.DialogResult = result.Value;
                        }
                    }
                }));
            }
            _ui.Invoke(new Action(() =>
            {
                foreach (Form f in seen.Where(f => !f.Visible && !f.IsDisposed))
                    f.Dispose();
            }));
            if (error != null)
            {
                throw new Exception("UI thread failed; message boxes: " + string.Join(" | ", texts), error);
            }
            return texts;
        }

        public static T Invoke<T>(Func<T> f) => (T)_ui.Invoke(f);

        public static void Invoke(Action a) => _ui.Invoke(a);

        /// <summary>Pumps the UI thread's messages until done holds or the seconds pass; returns done.</summary>
        public static bool PumpUntil(Func<bool> done, int seconds)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>
        /// Once a visible form of type T is open and cond holds for it, act runs on it (from a
        /// timer, so inside a modal loop); other forms left open do not hide it.
        /// </summary>
        public static void When<T>(Func<T, bool> cond, Action<T> act) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && cond(f));
                if (form != null)
                {
                    timer.Stop();
                    act(form);
                }
            };
            timer.Start();
        }

        public static TControl Ctl<TControl>(Control form, string name) where TControl : Control
            => (TControl)form.Controls.Find(name, true).Single();

        public static void Click(Control form, string name) => Ctl<Button>(form, name).PerformClick();

        /// <summary>A field of obj, declared in its class or a base class.</summary>
        public static T Field<T>(object obj, string name)
        {
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (fi != null) return (T)fi.GetValue(obj);
            }
            throw new MissingFieldException(obj.GetType().Name, name);
        }

        public static void SetField(object obj, string name, object value)
            => obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(obj, value);

        public static object Call(object obj, string name, params object[] args)
            => obj.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(obj, args);

        public static RecordingProperties Props(ushort w, ushort h, enImageFormat format, double framerate = 50d)
        {
            return new RecordingProperties(w, h, 0, 0, framerate, framerate / 2, 0d, 1d, 0d, format, "", "", "", 0, "test", "", "", "1234",
                25.0, 2.0, enDistanceUnits.INVALID, 0, enLightingType.UNKNOWN, enAcquisitionMode.NORMAL, enAcquisitionType.UNKNOWN,
                "viewer test", 60d, 0, enFrameOrientation.NONE, enFrameOrientation.NONE, 100d, enAnalogGain.UNKNOWN,
                enBinning.UNKNOWN, enAcquisitionDevice.UNKNOWN);
        }

        /// <summary>
        /// Runs a DBAccess call that takes a structure by value (a recording's header, a reference
        /// frame's) after a collection. Mono's P/Invoke wrapper copies such a structure after the
        /// thread has left managed code, and a collection that another thread starts at that moment
        /// aborts the run ("Cannot transition thread ... from STATE_BLOCKING with STATE_POLL",
        /// dotnet/macios#7742); with the finalizers run and the nursery empty, none starts then.
        /// </summary>
        public static T Quiet<T>(Func<T> call)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return call();
        }

        /// <summary>A new recording (its header written by Quiet).</summary>
        public static ImageFileAccess Create(string path, RecordingProperties rp)
        {
            var ifa = new ImageFileAccess();
            Assert.True(Quiet(() => ifa.InitializeImageFile(path, rp)));
            return ifa;
        }

        /// <summary>
        /// The 12-bit value of pixel p in frame i, as the tests write it: 8-bit recordings keep its
        /// upper eight bits.
        /// </summary>
        public static ushort Value(int p, uint i, int w) => (ushort)((((p % w) * 37 + (p / w) * 101 + (int)i * 64) * 2654435761L >> 7) & 0xFFF);

        /// <summary>
        /// Writes n frames (20 ms apart at 50 fps, or at the given times in ms) and closes the recording.
        /// </summary>
        public static string Write(string dir, string name, ushort w, ushort h, int n, enImageFormat format, double[] timesMs = null, int xOffset = 0)
        {
            string path = Path.Combine(dir, name + ".quavirex");
            var ifa = Create(path, Props(w, h, format));
            for (uint i = 0; i < n; i++)
            {
                DateTime when = T0.AddMilliseconds(timesMs != null ? timesMs[i] : 20 * i);
                QUAVIREX_Image img;
                if (format == enImageFormat.SixteenBit)
                {
                    var words = new ushort[w * h];
                    for (int p = 0; p < words.Length; p++) words[p] = Value(p / w * (w + xOffset) + p % w + xOffset, i, w + xOffset);
                    img = new QUAVIREX_Image(words, i, when);
                }
                else
                {
                    var bytes = new byte[w * h];
                    for (int p = 0; p < bytes.Length; p++) bytes[p] = (byte)(Value(p / w * (w + xOffset) + p % w + xOffset, i, w + xOffset) >> 4);
                    img = new QUAVIREX_Image(bytes, i, when);
                }
                Assert.Equal(0, ifa.AddImage(img, false));
            }
            ifa.UpdateAndCloseImageFile((uint)n);
            return path;
        }
    }
}
