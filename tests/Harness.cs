/*
 * Holds the test plumbing: one message-loop thread for every form call, a Window wrapper that
 * finds controls by name and polls for conditions, and a Unit wrapper that runs a Python device
 * process and collects its output. Each Window method passes one call to the UI thread through
 * Ui.Run and blocks until it returns. Tests can therefore read and change controls from their own
 * thread. Unit.last lets WaitFor attach the latest unit's log to a timeout.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace velvitra.Tests
{
    /// <summary>
    /// One UI thread with a message loop for every form the tests open, as Application.Run gives
    /// the program.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// This control's handle is the Invoke target. It stays null until the first Run starts the
        /// thread.
        /// </summary>
        static Control marshal;

        /// <summary>
        /// Started on first use, not in a static constructor: the UI thread reads marshal, which
        /// would wait for a running type initializer.
        /// </summary>
        static void start()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                // Reading Handle creates the window handle before ready is set, since Invoke on a
                // control without a handle fails.
                IntPtr handle = control.Handle;
                ready.Set();
                Application.Run();
            });
            // The thread runs in the background, so the message loop does not keep the test
            // process alive. It is STA, as Windows Forms needs.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            marshal = control;
        }

        public static T Run<T>(Func<T> f)
        {
            // The lock makes concurrent first calls start only one thread.
            lock (typeof(Ui))
            {
                if (marshal == null)
                    start();
            }
            // Invoke runs f on the UI thread, blocks until it returns and passes its exceptions
            // back to the caller.
            return (T)marshal.Invoke(f);
        }
    }

    /// <summary>
    /// The main window, opened as the program opens it, driven through its controls by name.
    /// </summary>
    class Window : IDisposable
    {
        public readonly MainForm form;

        public Window()
        {
            form = Ui.Run(() => { MainForm f = new MainForm(); f.Show(); return f; });
        }

        Control find(String name)
        {
            // Searches all nested controls. A name that is not found throws from [0].
            return form.Controls.Find(name, true)[0];
        }

        public T Get<T>(String name) where T : Control
        {
            return Ui.Run(() => (T)find(name));
        }

        public String Text(String name)
        {
            return Ui.Run(() => find(name).Text);
        }

        public bool Visible(String name)
        {
            return Ui.Run(() => find(name).Visible);
        }

        public void Do(Action<MainForm> action)
        {
            Ui.Run(() => { action(form); return 0; });
        }

        public T On<T>(Func<T> f)
        {
            return Ui.Run(f);
        }

        public void Click(String name)
        {
            Ui.Run(() => { ((Button)find(name)).PerformClick(); return 0; });
        }

        public void Type(String name, String text)
        {
            Ui.Run(() => find(name).Text = text);
        }

        public void Check(String name, bool value)
        {
            Ui.Run(() => ((CheckBox)find(name)).Checked = value);
        }

        /// <summary>
        /// The value column of a name, value list's row.
        /// </summary>
        public String Info(String list, String row)
        {
            // Returns null when no row has that text.
            return Ui.Run(() => Get<ListView>(list).Items.Cast<ListViewItem>().Where(i => i.Text == row).Select(i => i.SubItems[1].Text).FirstOrDefault());
        }

        public void WaitFor(Func<bool> condition, String what, int seconds = 40)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Checked on each round, every 100 ms, so a timeout fails the test with the form's
                // debug text and the last unit's log.
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out waiting for " + what + "; debug log:\n" + Text("textBoxDebug") + "\nunit log:\n" + Unit.last?.Log);
                Thread.Sleep(100);
            }
        }

        public void WaitForState(String state)
        {
            WaitFor(() => Text("labelState") == state, "state " + state);
        }

        public void Dispose()
        {
            Ui.Run(() => { form.Close(); return 0; });
        }
    }

    /// <summary>
    /// The unit stand-in (stubs/wellano_device.py) on the port the tests' App.config names.
    /// </summary>
    class Unit : IDisposable
    {
        public const String Link = "/tmp/gsetools-test-unit";
        public static readonly String Root = FindRoot();
        public readonly StringBuilder log = new StringBuilder();
        readonly Process process;
        internal static Unit last;

        public Unit(params String[] args)
        {
            // The script path, Link and the test's arguments are joined with plain spaces and no
            // quoting, so one argument must not contain a space.
            ProcessStartInfo info = new ProcessStartInfo("python3", String.Join(" ", new[] { Path.Combine(Root, "stubs", "wellano_device.py"), Link }.Concat(args)))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(info);
            last = this;
            // Output and error lines arrive on other threads, so they share the lock that Log
            // takes.
            process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Waits up to 100 × 50 ms, about 5 seconds, for Link to appear, and goes on even if it
            // never does.
            for (int i = 0; i < 100 && !File.Exists(Link); i++)
                Thread.Sleep(50);
        }

        public String Log
        {
            get { lock (log) return log.ToString(); }
        }

        public static String Run(String file, String args)
        {
            Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            // All output is read before WaitForExit, so a full output pipe cannot stall the child
            // process.
            String output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>
        /// Power-cycles the unit.
        /// </summary>
        public void PowerCycle()
        {
            // Sends SIGUSR1 to the process through the kill command.
            Run("kill", "-USR1 " + process.Id);
        }

        public void Dispose()
        {
            // Sends SIGTERM, then waits up to 5 seconds for the process to exit.
            Run("kill", "-TERM " + process.Id);
            process.WaitForExit(5000);
        }

        static String FindRoot()
        {
            String dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }
    }
}
