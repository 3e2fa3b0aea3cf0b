using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GigEConfigurator;
using Xunit;

namespace FlyCapture2.Tests
{
    // Runs the configurator's main window on its own UI thread and works it through its controls;
    // message boxes and dialogs are found among the open forms and answered.
    internal sealed class Form1Driver : IDisposable
    {
        // One UI thread with a message loop serves every window of the test run.
        private static readonly Control s_ui = StartUiThread();
        private readonly Form1 m_form;

        internal Form1Driver()
        {
            SimulatedBus.Use();
            m_form = (Form1)s_ui.Invoke(new Func<Form1>(() =>
            {
                Form1 form = new Form1();
                form.Show();
                return form;
            }));
            WaitIdle();
        }

        private static Control StartUiThread()
        {
            Control marshal = null;
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Thread ui = new Thread(() =>
            {
                // The test runner's context would flow into this thread: the window's own goes in.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                marshal = new Control();
                marshal.CreateControl();
                ready.Set();
                Application.Run();
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ready.Wait();
            return marshal;
        }

        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        internal T Get<T>(Func<T> read)
        {
            return (T)m_form.Invoke(read);
        }

        internal void Set(Action write)
        {
            m_form.Invoke(write);
        }

        // Starts an action that may open a modal box, without waiting for it.
        internal void Click(Func<Button> button)
        {
            m_form.BeginInvoke(new Action(() => button().PerformClick()));
        }

        internal TreeView Tree
        {
            get { return Field<TreeView>(m_form, "treeViewDeviceList"); }
        }

        internal Control Panel
        {
            get
            {
                Control.ControlCollection controls = Field<SplitContainer>(m_form, "splitContainer1").Panel2.Controls;
                return controls.Count > 0 ? controls[0] : null;
            }
        }

        internal void WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now.AddSeconds(30);
            while (!Get(condition))
            {
                Assert.True(DateTime.Now < deadline, "timed out waiting on the window");
                Thread.Sleep(100);
            }
        }

        internal void WaitIdle()
        {
            WaitFor(() => Field<Button>(m_form, "btn_Refresh").Text == "Refresh" &&
                          !Field<BackgroundWorker>(m_form, "m_treeViewworker").IsBusy &&
                          !Field<BackgroundWorker>(m_form, "m_PanelWorker").IsBusy);
        }

        internal MELREMEXDeviceControl SelectCamera(int index)
        {
            WaitIdle();
            Set(() => Tree.SelectedNode = Tree.Nodes[1].Nodes[index]);
            WaitIdle();
            WaitFor(() => Panel is MELREMEXDeviceControl);
            return Get(() => (MELREMEXDeviceControl)Panel);
        }

        // Waits for the open form with this caption; returns it once found.
        internal Form WaitForForm(string caption)
        {
            Form found = null;
            WaitFor(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == caption)) != null);
            return found;
        }

        // Answers a message box and returns its text once the box is hidden: until then its modal loop
        // still runs the test's calls, before the code that showed it goes on.
        internal string Answer(string caption, DialogResult answer)
        {
            Form box = WaitForForm(caption);
            string text = Get(() => box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) as string);
            Set(() => box.DialogResult = answer);
            WaitFor(() => !box.Visible);
            return text;
        }

        public void Dispose()
        {
            Set(() => m_form.Close());
        }
    }
}
