using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HIDSP15.Tests
{
    /// <summary>
    /// The program started as its start does, whose UI thread runs the forms under test, and reflection on their private
    /// members.
    /// </summary>
    internal static class Ui
    {
        private static readonly Control Marshaller = StartThread();

        /// <summary>
        /// The main window that the program's start opened.
        /// </summary>
        public static Form MainWindow
        {
            get { return (Form)Marshaller; }
        }

        public static T Run<T>(Func<T> function)
        {
            return (T)Marshaller.Invoke(function);
        }

        public static void Run(Action action)
        {
            Marshaller.Invoke(action);
        }

        /// <summary>
        /// Runs the action on the UI thread without waiting for it, for handlers that open a box.
        /// </summary>
        public static void Post(Action action)
        {
            Marshaller.BeginInvoke(action);
        }

        public static void WaitFor(Func<bool> condition, int seconds, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Whether a form of this title is open; fails where the UI thread stays busy a minute.
        /// </summary>
        public static bool IsOpen(string title)
        {
            IAsyncResult call = Marshaller.BeginInvoke(new Func<bool>(() => Win32Api.FindWindow(null, title) != IntPtr.Zero));
            Assert.True(call.AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(1)), "timed out waiting for the UI thread");
            return (bool)Marshaller.EndInvoke(call);
        }

        public static T Get<T>(object target, string name)
        {
            return (T)Field(target, name).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            Field(target, name).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] arguments)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, arguments);
        }

        private static FieldInfo Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        /// <summary>
        /// Starts the program as its start does, on a thread of its own, and returns its main
        /// window once that is shown.
        /// </summary>
        private static Control StartThread()
        {
            Thread thread = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            DateTime end = DateTime.Now.AddSeconds(30);
            while (Application.OpenForms.Count == 0 || !Application.OpenForms[0].IsHandleCreated || !Application.OpenForms[0].Visible)
            {
                Assert.True(DateTime.Now < end, "timed out waiting for the main window");
                Thread.Sleep(100);
            }
            return Application.OpenForms[0];
        }
    }
}
