using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace RalreNor.Tests
{
    /// <summary>Runs a window on its own UI thread and reaches into it as a user would.</summary>
    static class Ui
    {
        /// <summary>
        /// The one UI thread of the run. Mono posts every await continuation of a window to the
        /// thread that first made a WindowsFormsSynchronizationContext, so all test windows live here.
        /// </summary>
        static readonly Control Thread = StartThread();

        static Control StartThread()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            var thread = new System.Threading.Thread(() =>
            {
                new WindowsFormsSynchronizationContext();
                control = new Control();
                control.CreateControl();
                IntPtr handle = control.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        }

        /// <summary>Opens the main window as the program or a calling program makes it.</summary>
        public static formDiscover Open(bool independentApp = true)
        {
            var shown = new ManualResetEventSlim();
            formDiscover form = Run(Thread, () =>
            {
                var created = new formDiscover(Color.Silver, independentApp);
                created.Tag = "test";
                created.Shown += (s, e) => shown.Set();
                created.Show();
                return created;
            });
            if (!shown.Wait(20000))
                throw new TimeoutException("the window did not open");
            return form;
        }

        public static T Run<T>(Control control, Func<T> action)
        {
            return (T)control.Invoke(action);
        }

        public static void Run(Control control, Action action)
        {
            control.Invoke(action);
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        public static T Field<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (condition())
                    return true;
                System.Threading.Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>Waits for a message box, answers it with the named button and returns its text.</summary>
        public static string Answer(string button, int milliseconds = 10000)
        {
            Form box = null;
            if (!WaitUntil(() => (box = OpenMessageBox()) != null, milliseconds))
                return null;
            string text = Field<string>(box, "msgbox_text");
            Run(box, () => Field<Button[]>(box, "buttons").First(b => b != null && b.Text.Replace("&", "") == button).PerformClick());
            // The box leaves the open forms once its modal loop has ended.
            WaitUntil(() => box.IsDisposed || Run(Thread, () => !Application.OpenForms.Cast<Form>().Contains(box)));
            return text;
        }

        static Form OpenMessageBox()
        {
            try
            {
                return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible && f.IsHandleCreated);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>The grid's devices in row order.</summary>
        public static MELDAREL_Device_Timed[] Rows(formDiscover form)
        {
            var grid = Find<DataGridView>(form, "DGVDeviceList");
            return Run(form, () => grid.Rows.Cast<DataGridViewRow>().Select(r => (MELDAREL_Device_Timed)r.DataBoundItem).ToArray());
        }

        public static DataGridViewRow Row(formDiscover form, string serial)
        {
            var grid = Find<DataGridView>(form, "DGVDeviceList");
            return Run(form, () => grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => ((MELDAREL_Device_Timed)r.DataBoundItem).SerialNumber == serial));
        }

        public static void Select(formDiscover form, string serial)
        {
            DataGridViewRow row = null;
            WaitUntil(() => (row = Row(form, serial)) != null);
            Run(form, () =>
            {
                Find<DataGridView>(form, "DGVDeviceList").ClearSelection();
                row.Selected = true;
            });
        }

        /// <summary>Whether the main window's Config Device dialog is open and ready for input.</summary>
        public static bool DialogShown(formDiscover form)
        {
            return form.selectedDeviceForm != null && form.selectedDeviceForm.Visible && form.selectedDeviceForm.IsHandleCreated;
        }

        public static void Click(Form form, string button)
        {
            var control = Find<Button>(form, button);
            form.BeginInvoke((Action)(() => control.PerformClick()));
        }

        /// <summary>Closes every window a test left open, dialogs first.</summary>
        public static void CloseAll()
        {
            Func<Form[]> open = () => Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).Reverse().ToArray();
            Thread.BeginInvoke((Action)(() =>
            {
                foreach (Form form in open())
                    form.Close();
            }));
            WaitUntil(() => Run(Thread, () => open().Length == 0), 5000);
        }

        public static void Close(Form form)
        {
            // A window may show as visible before its handle exists.
            WaitUntil(() => form.IsHandleCreated || form.IsDisposed);
            if (!form.IsDisposed)
                Run(form, () => form.Close());
        }
    }
}
