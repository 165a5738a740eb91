using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace RalreNor.Tests
{
    /// <summary>Runs a window on its own UI thread and reaches into it as a user would.</summary>
    static class Ui
    {
        public static T Start<T>(Func<T> create) where T : Form
        {
            T form = null;
            var shown = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                form = create();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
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
                Thread.Sleep(50);
            }
            return condition();
        }

        public static void Close(Form form)
        {
            if (!form.IsDisposed)
                Run(form, () => form.Close());
        }
    }
}
