using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using mjcheck4;
using Xunit;

namespace mjcheck4.Tests
{
    /// <summary>
    /// Each test works in a fresh working folder holding a JVNinfo.db made from src/JVNinfo.sql,
    /// with the MyJVN stand-in of stubs/ running in this process on 127.0.0.1.
    /// </summary>
    public static class TestEnv
    {
        private static MyJvnStub.Server stub;
        private static readonly BlockingCollection<Action> uiQueue = new BlockingCollection<Action>();
        private static System.Threading.Thread uiThread;

        /// <summary>
        /// Runs a test body on the one thread that all the tests' forms live on: Mono's Windows
        /// Forms does not take forms made on many threads.
        /// </summary>
        public static void Ui(Action body)
        {
            lock (uiQueue)
            {
                if (uiThread == null)
                {
                    uiThread = new System.Threading.Thread(() =>
                    {
                        foreach (Action action in uiQueue.GetConsumingEnumerable())
                        {
                            action();
                        }
                    }) { IsBackground = true };
                    uiThread.SetApartmentState(System.Threading.ApartmentState.STA);
                    uiThread.Start();
                }
            }
            Exception error = null;
            using (var done = new System.Threading.ManualResetEventSlim())
            {
                uiQueue.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        // No form of one test stays open into the next.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            form.Dispose();
                        }
                        done.Set();
                    }
                });
                // A dialog or wait that never ends fails the test instead of stalling the run.
                Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "the UI thread did not finish the test");
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static MyJvnStub.Server Stub
        {
            get
            {
                if (stub == null)
                {
                    TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                    free.Start();
                    int port = ((IPEndPoint)free.LocalEndpoint).Port;
                    free.Stop();
                    stub = new MyJvnStub.Server(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "myjvn.xml"));
                    stub.Start();
                    Environment.SetEnvironmentVariable(RetrieveInfo.JvnUrlSetting, $"http://127.0.0.1:{port}");
                }
                return stub;
            }
        }

        /// <summary>Makes a fresh working folder with a new database and makes it current.</summary>
        public static string NewWorkFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "mjcheck4-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (SQLiteConnection cn = new SQLiteConnection("Data Source = " + Path.Combine(folder, "JVNinfo.db")))
            {
                cn.Open();
                using (SQLiteCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JVNinfo.sql"));
                    cmd.ExecuteNonQuery();
                }
            }
            Environment.CurrentDirectory = folder;
            return folder;
        }

        /// <summary>The program as it starts, in a fresh working folder, pointed at the stand-in.</summary>
        public static MainForm NewMainForm()
        {
            _ = Stub;
            NewWorkFolder();
            MainForm form = new MainForm();
            MainForm.MainFormInstance = form;
            return form;
        }

        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);

        public static void Click(object form, string button) => Field<Button>(form, button).PerformClick();

        public static object Call(object owner, string method, params object[] args) =>
            owner.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(owner, args);
    }

    /// <summary>
    /// Answers every message box that opens while it lives, on whatever thread it opened, and
    /// records their captions in order.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };
        public readonly List<string> Captions = new List<string>();
        public DialogResult Answer = DialogResult.OK;

        public Dialogs()
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible && f.Tag == null).ToList())
                {
                    box.Tag = "answered";
                    lock (Captions)
                    {
                        Captions.Add(box.Text);
                    }
                    DialogResult answer = Answer;
                    box.BeginInvoke(new Action(() => box.DialogResult = answer));
                }
            };
            timer.Start();
        }

        public void Dispose() => timer.Dispose();
    }

    /// <summary>
    /// Runs an action once, inside whatever message loop is running, as soon as a form is shown:
    /// the way to work in a dialog that the program opens with ShowDialog.
    /// </summary>
    public sealed class WhenShown : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };
        public Exception Error;
        public bool Done;

        public WhenShown(Form form, Action action)
        {
            timer.Tick += (s, e) =>
            {
                if (!Done && form.Visible)
                {
                    Done = true;
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        // The dialog is ended so that the test fails instead of waiting.
                        Error = ex;
                        form.Hide();
                    }
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
            if (Error != null)
            {
                throw new Exception("in the dialog", Error);
            }
        }
    }
}
