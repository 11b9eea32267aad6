using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UDManager.Tests
{
    /// <summary>
    /// Serves byte arrays on 127.0.0.1 and honours Range, unless IgnoresRange. With PauseAt set,
    /// a body stops after that many bytes until Resume.
    /// </summary>
    sealed class RangeServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        readonly ManualResetEventSlim resume = new ManualResetEventSlim();
        public readonly List<string> Ranges = new List<string>();
        public int PauseAt = -1;
        public bool IgnoresRange;
        readonly string prefix;

        public RangeServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Add(string path, byte[] data)
        {
            files[path] = data;
            return prefix + path;
        }

        public void Resume()
        {
            resume.Set();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                byte[] data;
                if (!files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out data))
                {
                    response.StatusCode = 404;
                    response.Close();
                    return;
                }
                string range = context.Request.Headers["Range"];
                lock (Ranges)
                    Ranges.Add(range);
                int from = 0, to = data.Length - 1;
                if (range != null && !IgnoresRange)
                {
                    string[] bounds = range.Substring("bytes=".Length).Split('-');
                    from = int.Parse(bounds[0]);
                    if (bounds[1] != "")
                        to = Math.Min(int.Parse(bounds[1]), to);
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + data.Length);
                }
                int count = to - from + 1;
                response.ContentLength64 = count;
                int first = PauseAt >= 0 && count > 1 ? Math.Min(PauseAt - from, count) : count;
                response.OutputStream.Write(data, from, first);
                if (first < count)
                {
                    response.OutputStream.Flush();
                    resume.Wait(30000);
                    response.OutputStream.Write(data, from + first, count - first);
                }
                response.Close();
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            resume.Set();
            listener.Close();
        }
    }

    static class Files
    {
        /// <summary>
        /// Data with "\r\n\r\n" all through it, so any header stripping past the first block
        /// shows as a difference.
        /// </summary>
        public static byte[] Data(int length)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
                data[i] = i % 7 < 4 ? (byte)"\r\n\r\n"[i % 7] : (byte)(i / 7);
            return data;
        }

        public static string Home
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); }
        }

        public static string SettingsFile
        {
            get { return Path.Combine(Application.StartupPath, "UDManagerSettings.ini"); }
        }

        public static string State(string name)
        {
            return Path.Combine(Settings.strUserDir, name + Settings.fileExtension);
        }

        public static string Temp(string name)
        {
            return Path.Combine(Settings.strTempFolder, name + Settings.unfinishedDlExtension);
        }

        /// <summary>
        /// Starts as on a first run, in the tests' own home folder (test.runsettings): no settings
        /// file and no downloads, then the program's defaults.
        /// </summary>
        public static void Reset()
        {
            Assert.EndsWith("UDManager.Tests.home", Home);
            string root = Path.Combine(Home, "UDManager Downloads");
            if (Directory.Exists(root))
                Directory.Delete(root, true);
            File.Delete(SettingsFile);
            Settings.initializeVariables();
        }

        /// <summary>
        /// A state file in the order DownloadInfo.SaveDownloadInfo writes it.
        /// </summary>
        public static void SaveState(string name, string address, long downloaded, long length, Settings.DownloadPriority priority)
        {
            File.WriteAllLines(State(name), new[] { "[DownloadInfo-File.DO NOT DELETE!]", Settings.strTempFolder, Settings.strDlFolder,
                address, downloaded.ToString(), "True", length.ToString(), ((int)priority).ToString(), "0" });
        }
    }

    static class Ui
    {
        static Ui()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // As Program.Main: Mono then draws with its visual styles theme.
            Application.EnableVisualStyles();
        }

        /// <summary>
        /// Handles window messages until the condition holds; false if it still fails after the
        /// seconds given.
        /// </summary>
        public static bool Pump(Func<bool> until, double seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        static System.Windows.Forms.Timer answering;

        /// <summary>
        /// Answers the dialogs and message boxes that the next call opens, in order: each step
        /// hands the form showing its button to fill, then clicks the button. Returns the forms'
        /// titles as they are answered. Steps left from an earlier call are dropped.
        /// </summary>
        public static List<string> Answer(params Tuple<string, Action<Form>>[] steps)
        {
            List<string> answered = new List<string>();
            Form seen = null;
            if (answering != null)
                answering.Dispose();
            System.Windows.Forms.Timer timer = answering = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                if (answered.Count == steps.Length)
                {
                    timer.Stop();
                    return;
                }
                foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    Button button = FindButton(form, steps[answered.Count].Item1);
                    if (button == null || !form.Visible)
                        continue;
                    // Acts a tick after the form shows, once its Load has run.
                    if (seen != form)
                    {
                        seen = form;
                        return;
                    }
                    answered.Add(form.Text);
                    if (steps[answered.Count - 1].Item2 != null)
                        steps[answered.Count - 1].Item2(form);
                    // Clicked from the message loop, not in this tick: a click that opens
                    // another modal form would keep the timer from ticking again.
                    form.BeginInvoke(new MethodInvoker(button.PerformClick));
                    return;
                }
            };
            timer.Start();
            return answered;
        }

        public static Tuple<string, Action<Form>> Click(string button, Action<Form> fill = null)
        {
            return Tuple.Create(button, fill);
        }

        static Button FindButton(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is Button && control.Text.Replace("&", "") == text)
                    return (Button)control;
                Button inner = FindButton(control, text);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        public static T Get<T>(Control owner, string name) where T : Control
        {
            return (T)owner.Controls.Find(name, true)[0];
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        public static void Close(Form window)
        {
            Field<FileSystemWatcher>(window, "fsWatch").Dispose();
            window.Dispose();
        }
    }
}
