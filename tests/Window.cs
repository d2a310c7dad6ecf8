/*
 * Hosts the game's form on an STA thread of its own and collects exceptions from that thread in
 * Errors. Tests hand work to that thread through Do and Get, poll for results with WaitFor, and
 * read or set internal fields by reflection. ExitLast keeps the test that closes the window at the
 * end. Parallel runs are turned off for the whole assembly because the tests share one window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace rubik.Tests
{
    /// <summary>
    /// The program's window, run as Program.Main runs it on a thread of its own; the mouse
    /// methods raise the Form's own mouse events.
    /// </summary>
    public class TestWindow : Form1
    {
        /// <summary>
        /// These call the protected handlers directly, so they must run on the UI thread, which Do
        /// arranges.
        /// </summary>
        public void Hover(int x, int y, MouseButtons button = MouseButtons.None) { OnMouseMove(new MouseEventArgs(button, 0, x, y, 0)); }
        public void Down(int x, int y, MouseButtons button = MouseButtons.Left) { OnMouseDown(new MouseEventArgs(button, 1, x, y, 0)); }
        public void Up(int x, int y, MouseButtons button = MouseButtons.Left) { OnMouseUp(new MouseEventArgs(button, 1, x, y, 0)); }
    }

    /// <summary>
    /// All WindowTests share one instance as their class fixture, so the window and the cube carry
    /// state from one test to the next.
    /// </summary>
    public sealed class Window : IDisposable
    {
        public TestWindow Form;
        public readonly List<Exception> Errors = new List<Exception>();
        public readonly Thread Ui;

        public Window()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            Ui = new Thread(() =>
            {
                // With exceptions caught, a failing event handler lands in Errors instead of
                // ending the UI thread.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += (s, e) => Errors.Add(e.Exception);
                Form = new TestWindow();
                Form.Shown += delegate { shown.Set(); };
                Application.Run(Form);
            });
            Ui.SetApartmentState(ApartmentState.STA);
            Ui.Start();
            // Waits at most 30 seconds for the first Shown event before the tests reach Form.
            shown.WaitOne(30000);
        }

        /// <summary>
        /// Invoke blocks until the action has run on the UI thread, and it rethrows any exception
        /// from the action to the caller.
        /// </summary>
        public void Do(Action action) { Form.Invoke(action); }
        public T Get<T>(Func<T> value) { return (T)Form.Invoke(value); }

        /// <summary>Moves the pointer there and lets the window paint, as the render loop does.</summary>
        public void MoveTo(int x, int y, MouseButtons button = MouseButtons.None)
        {
            Do(() => { Form.Hover(x, y, button); DeviceManager.ForcePaint(); });
        }
        public void Click(int x, int y)
        {
            MoveTo(x, y);
            Do(() => { Form.Down(x, y); Form.Up(x, y); DeviceManager.ForcePaint(); });
        }

        internal MainCamera Main { get { return (MainCamera)DeviceManager.GetCamera(0); } }

        /// <summary>
        /// The condition runs on the calling thread every 20 ms, and an Assert failure ends the
        /// test once the deadline passes.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            // GetField searches only the runtime type, so a private field declared on a base class
            // is not found this way.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
        }
        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).SetValue(owner, value);
        }

        public void Dispose()
        {
            // This is skipped once the exit test has ended the thread, because Invoke needs a live
            // window.
            if (Ui.IsAlive)
                Do(Form.Close);
        }
    }

    /// <summary>Runs the window's tests in order of their names, with Exit, which ends the window, last.</summary>
    public class ExitLast : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            // False sorts before true, so only names starting with Exit go last, and the rest run
            // in name order.
            return testCases.OrderBy(t => t.TestMethod.Method.Name.StartsWith("Exit")).ThenBy(t => t.TestMethod.Method.Name);
        }
    }
}
