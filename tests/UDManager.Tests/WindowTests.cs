/*
 * Drives the main window, UDManager under the alias MainWindow, the way a user would. Menu items
 * are clicked through their private fields, rows are selected and double-clicked in lstwDownloads,
 * and the dialogs the window opens get the button each test names. Downloads come from a local
 * server, or are set up by writing state and temp files before the window opens. The window is
 * closed in finally, so a failed assertion leaves no window behind for the next test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using MainWindow = UDManager.UDManager;

namespace UDManager.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// The condition never holds, so with 0.3 the window's start-up gets time to run before the
        /// test uses it.
        /// </summary>
        static MainWindow Open()
        {
            MainWindow window = new MainWindow();
            window.Show();
            Ui.Pump(() => false, 0.3);
            return window;
        }

        static ListView List(MainWindow window)
        {
            return Ui.Field<ListView>(window, "lstwDownloads");
        }

        static void Click(MainWindow window, string menuItem)
        {
            Ui.Field<ToolStripMenuItem>(window, menuItem).PerformClick();
        }

        /// <summary>
        /// Cells are in column order: name, percent, status, priority and progress, as in "w.bin",
        /// "100", "Finished", "Normal", "19.5 KB / 19.5 KB". A missing row makes First throw, which
        /// fails the test.
        /// </summary>
        static string[] Row(MainWindow window, string name)
        {
            ListViewItem item = List(window).Items.Cast<ListViewItem>().First(row => row.Text == name);
            return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text).ToArray();
        }

        static void Select(MainWindow window, string name)
        {
            List(window).Items.Cast<ListViewItem>().First(row => row.Text == name).Selected = true;
        }

        /// <summary>
        /// Calls the protected OnMouseDoubleClick through reflection so the list raises
        /// MouseDoubleClick. In the window this starts a stopped download and stops a running one.
        /// </summary>
        static void DoubleClick(MainWindow window)
        {
            typeof(Control).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(List(window), new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
        }

        [Fact]
        public void FileAddDownloadListsItAndFinishesItInTheDownloadFolder()
        {
            Files.Reset();
            byte[] data = Files.Data(20000);
            using (RangeServer server = new RangeServer())
            {
                string address = server.Add("w.bin", data);
                MainWindow window = Open();
                try
                {
                    // The add dialog gets Insert, with the server's address typed in.
                    Ui.Answer(Ui.Click("Insert", form => Ui.Get<TextBox>(form, "txtAddress").Text = address));
                    Click(window, "addDownloadToolStripMenuItem");

                    // The row reads Downloading as soon as the menu click returns, and the state
                    // file already exists.
                    Assert.Equal("Downloading", Row(window, "w.bin")[2]);
                    Assert.True(File.Exists(Files.State("w.bin")));
                    // 20000 bytes show as 19.5 KB, because 20000 / 1024 = 19.53, rounded to one
                    // decimal.
                    Assert.True(Ui.Pump(() => Row(window, "w.bin").SequenceEqual(new[] { "w.bin", "100", "Finished", "Normal", "19.5 KB / 19.5 KB" })));
                    Assert.Equal(data, File.ReadAllBytes(Path.Combine(Settings.strDlFolder, "w.bin")));
                    // Nothing is left in the temp folder once the file is in the download folder.
                    Assert.False(File.Exists(Files.Temp("w.bin")));
                    // Mono lists the finish balloon among the open forms: made on the window's thread, it closes.
                    Assert.True(Ui.Pump(() => Application.OpenForms.Cast<Form>().Any(form => form != window && form.Text.Contains("w.bin"))));
                    // No open form needs Invoke, so every one of them was made on this thread.
                    Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), form => form.InvokeRequired);
                    // Only the main window remains once the balloon has closed.
                    Assert.True(Ui.Pump(() => Application.OpenForms.Count == 1));
                }
                finally
                {
                    Ui.Close(window);
                }
            }
        }

        /// <summary>
        /// Whether Mono's X window for the form is mapped: Visible can report false while it is.
        /// </summary>
        static bool Mapped(Form window)
        {
            // Hwnd is internal to Mono's Windows Forms, so it is found by name and read through
            // reflection. Where it does not exist, GetType returns null and the next line throws.
            Type hwnd = typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd");
            object native = hwnd.GetMethod("ObjectFromHandle").Invoke(null, new object[] { window.Handle });
            return (bool)hwnd.GetProperty("Mapped").GetValue(native);
        }

        [Fact]
        public void ClosingHidesTheWindowInTheTrayItsMenuShowsItAndTheExitSavesARunningDownload()
        {
            Files.Reset();
            using (RangeServer server = new RangeServer { PauseAt = 4000 })
            {
                // The state, 0 of 20000 bytes, is written directly, so the window lists t.bin as
                // stopped at start.
                Files.SaveState("t.bin", server.Add("t.bin", Files.Data(20000)), 0, 20000, Settings.DownloadPriority.Normal);
                MainWindow window = Open();
                try
                {
                    ToolStripMenuItem trayItem = Ui.Field<ToolStripMenuItem>(window, "restoreUDManagerToolStripMenuItem");
                    // Closing hides the window instead of disposing it, as both Visible and the X
                    // mapping confirm.
                    window.Close();
                    Ui.Pump(() => false, 0.5);
                    Assert.False(window.IsDisposed);
                    Assert.False(window.Visible || Mapped(window));
                    // The tray item's text alternates between the _show and _hide texts as the
                    // window is hidden and shown.
                    Assert.Equal(en.UDManager_taskBarIco_cm_shState_show, trayItem.Text);

                    trayItem.PerformClick();
                    Ui.Pump(() => false, 0.5);
                    Assert.True(window.Visible && Mapped(window));
                    Assert.Equal(en.UDManager_taskBarIco_cm_shState_hide, trayItem.Text);

                    Select(window, "t.bin");
                    DoubleClick(window);
                    DownloadPool pool = Ui.Field<DownloadPool>(window, "dlPool");
                    // Waits until the paused server has delivered its 4000 bytes.
                    Assert.True(Ui.Pump(() => pool.DLFiles[0] != null && pool.GetFromPool("t.bin").DownloadedData == 4000));
                    // The ThreadExit handler that Load registers once; the end of the message loop raises it.
                    EventHandler threadExit = (EventHandler)typeof(Application).GetField("ThreadExit", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    // Invoking only the handler whose target is this window runs the window's exit
                    // work without ending the test's message loop.
                    threadExit.GetInvocationList().Single(handler => handler.Target == window).DynamicInvoke(null, EventArgs.Empty);
                    Assert.False(Ui.Field<NotifyIcon>(window, "udManagerIcon").Visible);
                }
                finally
                {
                    Ui.Close(window);
                }

                // The exit saved the state, and its fifth line, the downloaded count, equals the
                // temp file's length.
                Assert.Equal(new FileInfo(Files.Temp("t.bin")).Length.ToString(), File.ReadAllLines(Files.State("t.bin"))[4]);
                MainWindow next = Open();
                try
                {
                    Assert.Equal("Stopped", Row(next, "t.bin")[2]);
                    // 4000 bytes show as 3.9 KB (4000 / 1024 = 3.906) and 20000 as 19.5 KB.
                    Assert.Equal("3.9 KB / 19.5 KB", Row(next, "t.bin")[4]);
                }
                finally
                {
                    Ui.Close(next);
                }
            }
        }

        [Fact]
        public void TheAddDialogRefusesAnEmptyFolderAndAMissingServerAndCancelAddsNothing()
        {
            Files.Reset();
            // Starting and then stopping the listener gives a port number with nothing listening
            // on it, so the connection is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/none.bin";
            closed.Stop();
            MainWindow window = Open();
            try
            {
                List<string> titles = Ui.Answer(
                    Ui.Click("Insert", form =>
                    {
                        Ui.Get<TextBox>(form, "txtAddress").Text = address;
                        Ui.Get<TextBox>(form, "txtFolder").Text = "";
                    }),
                    Ui.Click("OK"),
                    Ui.Click("Insert", form => Ui.Get<TextBox>(form, "txtFolder").Text = Settings.strDlFolder),
                    Ui.Click("OK"),
                    Ui.Click("Cancel"));
                Click(window, "addDownloadToolStripMenuItem");

                // One menu click, five windows in order: the dialog, the warning about the empty
                // folder, the dialog again, the error from the refused connection, and the dialog
                // a third time, closed with Cancel.
                Assert.Equal(new[] { "UDManager - add download", "Attention", "UDManager - add download", "Error", "UDManager - add download" }, titles);
                Assert.Empty(List(window).Items);
                // A refused download leaves no state file in the temp folder.
                Assert.Empty(Directory.GetFiles(Settings.strUserDir));
            }
            finally
            {
                Ui.Close(window);
            }
        }

        [Fact]
        public void AStartWithSomethingElseThanAnAddressTellsTheUserAndEnds()
        {
            Files.Reset();
            List<string> titles = Ui.Answer(Ui.Click("OK"));
            // An argument that is not an absolute http address is reported once, and the window
            // then disposes itself.
            MainWindow window = new MainWindow("not-an-address");
            window.Show();

            Assert.True(Ui.Pump(() => window.IsDisposed));
            Assert.Equal(new[] { "Error" }, titles);
            // Even this early end leaves the tray icon hidden.
            Assert.False(Ui.Field<NotifyIcon>(window, "udManagerIcon").Visible);
        }

        [Fact]
        public void AStartWithAnAddressOpensTheAddDialogWithItAndADownloadEndingInLoadIsListedFinished()
        {
            Files.Reset();
            byte[] data = Files.Data(20000);
            using (RangeServer server = new RangeServer())
            {
                string address = server.Add("a.bin", data);
                string shown = null;
                // The add dialog opened at start gets Insert, and the test records the address it
                // showed.
                Ui.Answer(Ui.Click("Insert", form => shown = Ui.Get<TextBox>(form, "txtAddress").Text));
                MainWindow window = new MainWindow(address);
                // Mono raises Load before the window's handle is given its thread: the download
                // ends while Load still runs, and the pool's thread reaches the list then.
                string target = Path.Combine(Settings.strDlFolder, "a.bin");
                // Holding Load until the file is in the download folder, plus half a second, makes
                // the download end while Load still runs. SpinUntil gives up after 30000 ms.
                window.Load += delegate { Assert.True(SpinWait.SpinUntil(() => File.Exists(target), 30000)); Thread.Sleep(500); };
                try
                {
                    window.Show();
                    Assert.Equal(address, shown);
                    Assert.True(Ui.Pump(() => Row(window, "a.bin").SequenceEqual(new[] { "a.bin", "100", "Finished", "Normal", "19.5 KB / 19.5 KB" })));
                    Assert.Equal(data, File.ReadAllBytes(target));
                }
                finally
                {
                    Ui.Close(window);
                }
            }
        }

        [Fact]
        public void SavedDownloadsAreListedAtStartWithStatusPercentPriorityProgressAndIcon()
        {
            Files.Reset();
            // Three saved states: complete at Highest, half of 20480 bytes at Low with a matching
            // temp file, and 2048 bytes of a length saved as -1.
            Files.SaveState("whole.bin", "http://127.0.0.1/whole.bin", 20000, 20000, Settings.DownloadPriority.Highest);
            Files.SaveState("half.zip", "http://127.0.0.1/half.zip", 10240, 20480, Settings.DownloadPriority.Low);
            File.WriteAllBytes(Files.Temp("half.zip"), new byte[10240]);
            Files.SaveState("unknown", "http://127.0.0.1/unknown", 2048, -1, Settings.DownloadPriority.Normal);
            MainWindow window = Open();
            try
            {
                Assert.Equal(new[] { "whole.bin", "100", "Finished", "Highest", "19.5 KB / 19.5 KB" }, Row(window, "whole.bin"));
                // 10240 / 20480 gives 50, and 10240 bytes show as 10.0 KB.
                Assert.Equal(new[] { "half.zip", "50", "Stopped", "Low", "10.0 KB / 20.0 KB" }, Row(window, "half.zip"));
                // An unknown length gives 0 percent and shows only what has arrived, 2048 bytes as
                // 2.0 KB.
                Assert.Equal(new[] { "unknown", "0", "Stopped", "Normal", "2.0 KB" }, Row(window, "unknown"));
                ListView list = List(window);
                foreach (ListViewItem row in list.Items)
                {
                    // Each row's icon is keyed by its file name, and the image list holds an image
                    // for every key.
                    Assert.Equal(row.Text, row.ImageKey);
                    Assert.NotNull(list.SmallImageList.Images[row.ImageKey]);
                }
            }
            finally
            {
                Ui.Close(window);
            }
        }

        [Fact]
        public void PriorityIsSavedForAStoppedDownloadAndSetInThePoolForARunningOne()
        {
            Files.Reset();
            using (RangeServer server = new RangeServer { PauseAt = 4000 })
            {
                Files.SaveState("p.bin", server.Add("p.bin", Files.Data(20000)), 0, 20000, Settings.DownloadPriority.Normal);
                MainWindow window = Open();
                try
                {
                    Select(window, "p.bin");
                    // With p.bin stopped, Low is written to the state file, whose eighth line then
                    // holds 20.
                    Click(window, "lowToolStripMenuItem");
                    Assert.Equal("20", File.ReadAllLines(Files.State("p.bin"))[7]);
                    Assert.Equal("Low", Row(window, "p.bin")[3]);

                    DoubleClick(window);
                    Assert.Equal("Downloading", Row(window, "p.bin")[2]);
                    DownloadPool pool = Ui.Field<DownloadPool>(window, "dlPool");
                    Assert.True(Ui.Pump(() => pool.DLFiles[0] != null && pool.GetFromPool("p.bin").DownloadedData == 4000));
                    // For a running download the priority goes to the pool, where High reads back
                    // as a delay of 10.
                    Click(window, "highToolStripMenuItem");
                    Assert.Equal(10, pool.GetFromPool("p.bin").DownloadSpeedDelay);
                    Assert.Equal("High", Row(window, "p.bin")[3]);

                    // The second double-click stops the download, and the state records the 4000
                    // bytes received.
                    DoubleClick(window);
                    Assert.Equal("Stopped", Row(window, "p.bin")[2]);
                    Assert.Equal("4000", File.ReadAllLines(Files.State("p.bin"))[4]);
                }
                finally
                {
                    Ui.Close(window);
                }
            }
        }

        [Fact]
        public void TheSelectedDownloadsSpeedGraphAndProgressBarAreShownOnTheWindowsThread()
        {
            Files.Reset();
            using (RangeServer server = new RangeServer { PauseAt = 10000 })
            {
                Files.SaveState("g.bin", server.Add("g.bin", Files.Data(20000)), 0, 20000, Settings.DownloadPriority.Normal);
                MainWindow window = Open();
                try
                {
                    // The test runs on the window's thread, so every repaint request of the graph
                    // should carry this id.
                    int windowThread = Thread.CurrentThread.ManagedThreadId;
                    List<int> graphThreads = new List<int>();
                    SpPerfChart.PerfChart graph = Ui.Field<SpPerfChart.PerfChart>(window, "perfChartDL");
                    // Invalidated is raised on the thread that calls Invalidate, which the chart
                    // does in AddValue, so the ids show where values were added.
                    graph.Invalidated += delegate { lock (graphThreads) graphThreads.Add(Thread.CurrentThread.ManagedThreadId); };
                    TabControl tabs = Ui.Field<TabControl>(window, "tabControl1");
                    // Index 1 is the second tab; switching back to 0 later brings the progress bar
                    // into view.
                    tabs.SelectedIndex = 1;
                    Select(window, "g.bin");
                    DoubleClick(window);

                    // 10000 bytes in the first second gives 10000 / 1024 = 9.77, shown as 9.8
                    // KB/s.
                    Assert.True(Ui.Pump(() => Ui.Field<Label>(window, "lblSpeed").Text == "9.8 KB/s"));
                    Ui.Pump(() => false, 0.5);
                    lock (graphThreads)
                        Assert.Equal(new[] { windowThread }, graphThreads.Distinct());

                    // Half of the bar is filled on the screen.
                    tabs.SelectedIndex = 0;
                    Ui.Pump(() => false, 0.3);
                    ProgressBar bar = Ui.Field<ProgressBar>(window, "progBar");
                    // 10000 of 20000 bytes gives a Value of 50.
                    Assert.Equal(50, bar.Value);
                    using (System.Drawing.Bitmap shot = new System.Drawing.Bitmap(bar.Width, bar.Height))
                    {
                        using (System.Drawing.Graphics screen = System.Drawing.Graphics.FromImage(shot))
                            screen.CopyFromScreen(bar.PointToScreen(System.Drawing.Point.Empty), System.Drawing.Point.Empty, bar.Size);
                        // Pixels at 10% and 40% of the width must match the filled colour and
                        // those at 60% and 90% must not, so the fill stops near the middle.
                        System.Drawing.Color filled = shot.GetPixel(bar.Width / 10, bar.Height / 2);
                        Assert.Equal(filled, shot.GetPixel(bar.Width * 4 / 10, bar.Height / 2));
                        Assert.NotEqual(filled, shot.GetPixel(bar.Width * 6 / 10, bar.Height / 2));
                        Assert.NotEqual(filled, shot.GetPixel(bar.Width * 9 / 10, bar.Height / 2));
                    }
                    // Stops the paused download before the window closes.
                    DoubleClick(window);
                }
                finally
                {
                    Ui.Close(window);
                }
            }
        }

        [Fact]
        public void RemoveYesDeletesTheDataAndNoOnlyTheStateFileAndTheRow()
        {
            Files.Reset();
            string finished = Path.Combine(Settings.strDlFolder, "done.bin");
            Files.SaveState("done.bin", "http://127.0.0.1/done.bin", 3000, 3000, Settings.DownloadPriority.Normal);
            File.WriteAllBytes(finished, new byte[3000]);
            Files.SaveState("half.bin", "http://127.0.0.1/half.bin", 1000, 3000, Settings.DownloadPriority.Normal);
            File.WriteAllBytes(Files.Temp("half.bin"), new byte[1000]);
            MainWindow window = Open();
            try
            {
                Select(window, "done.bin");
                // Yes to the delete question removes the finished file from the download folder as
                // well as the state file.
                Ui.Answer(Ui.Click("Yes"));
                Click(window, "deleteToolStripMenuItem");
                Assert.False(File.Exists(finished));
                Assert.False(File.Exists(Files.State("done.bin")));

                Select(window, "half.bin");
                // No removes the state file and the row, but keeps the partial data in the temp
                // folder.
                Ui.Answer(Ui.Click("No"));
                Click(window, "deleteToolStripMenuItem");
                Assert.True(File.Exists(Files.Temp("half.bin")));
                Assert.False(File.Exists(Files.State("half.bin")));
                Assert.Empty(List(window).Items);
            }
            finally
            {
                Ui.Close(window);
            }
        }

        [Fact]
        public void FinishingOverAnExistingFileReplacesItOnYesAndKeepsTheTempFileOnNo()
        {
            Files.Reset();
            string target = Path.Combine(Settings.strDlFolder, "f.bin");
            // The two files hold different text, so the outcome shows which one ended up in the
            // download folder.
            File.WriteAllText(target, "old");
            File.WriteAllText(Files.Temp("f.bin"), "new");
            MainWindow window = Open();
            try
            {
                Ui.Answer(Ui.Click("No"));
                // The private finish handler is called directly with the name, both folders and an
                // empty DownloadInfo. No to the replace question keeps both the old file and the
                // temp file.
                Ui.Call(window, "dlPool_DLFinishedEV", "f.bin", Settings.strDlFolder, Settings.strTempFolder, new DownloadInfo());
                Assert.Equal("old", File.ReadAllText(target));
                Assert.True(File.Exists(Files.Temp("f.bin")));

                Ui.Answer(Ui.Click("Yes"));
                // Yes replaces the old content and removes the temp file.
                Ui.Call(window, "dlPool_DLFinishedEV", "f.bin", Settings.strDlFolder, Settings.strTempFolder, new DownloadInfo());
                Assert.Equal("new", File.ReadAllText(target));
                Assert.False(File.Exists(Files.Temp("f.bin")));
            }
            finally
            {
                Ui.Close(window);
            }
        }

        [Fact]
        public void TheSettingsDialogSavesFoldersAndLanguageAndTheWindowsTextsFollow()
        {
            Files.Reset();
            MainWindow window = Open();
            try
            {
                Ui.Answer(Ui.Click("Ok", form =>
                {
                    Ui.Get<TextBox>(form, "txtDownloadLocation").Text = "/tmp/elsewhere";
                    // Index 1 of the language list is Romana, as the saved file shows.
                    Ui.Get<ComboBox>(form, "cmbxLanguage").SelectedIndex = 1;
                }));
                Click(window, "settingsToolStripMenuItem");

                // The file keeps the temp folder and takes the new download folder and language.
                Assert.Equal(new[] { "[UDManager Settings File]", "/tmp/elsewhere", Settings.strUserDir, "Romana" }, File.ReadAllLines(Files.SettingsFile));
                // The open window's texts now equal the ro members, without a restart.
                Assert.Equal(ro.UDManager_label1, Ui.Field<Label>(window, "label1").Text);
                Assert.Equal(ro.UDManager_helpToolStripMenuItem, Ui.Field<ToolStripMenuItem>(window, "helpToolStripMenuItem").Text);
            }
            finally
            {
                Ui.Close(window);
            }
        }

        [Fact]
        public void AnAddressFromASecondStartReachesTheRunningWindowsAddDialog()
        {
            Files.Reset();
            string address = "http://127.0.0.1/handed.bin";
            MainWindow window = Open();
            try
            {
                string shown = null;
                Ui.Answer(Ui.Click("Cancel", form => shown = Ui.Get<TextBox>(form, "txtAddress").Text));
                // HandOver runs on a worker thread while this thread keeps serving the window,
                // which shows the add dialog with the handed address.
                Task<bool> handed = Task.Run(() => Program.HandOver(address));

                Assert.True(Ui.Pump(() => handed.IsCompleted));
                // True means a running window took the address.
                Assert.True(handed.Result);
                Assert.Equal(address, shown);
            }
            finally
            {
                Ui.Close(window);
            }

            // With none running, the start keeps the address for its own window.
            Assert.False(Program.HandOver(address));
            // The address is also not left behind in auxUrlFile in the temp folder.
            Assert.False(File.Exists(Path.Combine(Settings.strUserDir, Settings.auxUrlFile)));
        }

        [Fact]
        public void HelpAboutShowsTheNameAndVersionAndHelpContentsOpensTheGermanFile()
        {
            Files.Reset();
            string viewer = Path.Combine(Files.Home, "viewer.sh");
            // The viewer named in MONO_HELP_VIEWER is a script that writes its arguments to
            // viewer.sh.args, where the test reads the help file's name.
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" > \"$0.args\"\n");
            Process.Start("chmod", "+x \"" + viewer + "\"").WaitForExit();
            // Any earlier args file is deleted so that the wait below sees only this run's output.
            File.Delete(viewer + ".args");
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            MainWindow window = Open();
            try
            {
                string product = null;
                List<string> titles = Ui.Answer(Ui.Click("Ok", form => product = Ui.Get<Label>(form, "lblProduct").Text));
                Click(window, "aboutToolStripMenuItem");
                Assert.Equal(new[] { "UDManager about" }, titles);
                Assert.Equal("UDManager 1.0", product);

                // With the language set to Deutsch, Help Contents opens German.chm.
                Settings.strLanguage = "Deutsch";
                Click(window, "helpContentsToolStripMenuItem");
                Assert.True(Ui.Pump(() => File.Exists(viewer + ".args")));
                Assert.Equal("German.chm", File.ReadAllText(viewer + ".args").Trim());
            }
            finally
            {
                Ui.Close(window);
            }
        }

        [Fact]
        public void TimesAreShownInSecondsOrInNonZeroParts()
        {
            // The window is never shown; the private method is called on it directly.
            MainWindow window = new MainWindow();
            Assert.Equal("0 s", Ui.Call(window, "formatedTimeFromSec", 0));
            Assert.Equal("42 s", Ui.Call(window, "formatedTimeFromSec", 42));
            // 3725 = 3600 + 120 + 5, shown as "1h, 2m, 5s". Under a minute, only seconds are
            // shown, as in "42 s".
            Assert.Equal("1h, 2m, 5s", Ui.Call(window, "formatedTimeFromSec", 3725));
            window.Dispose();
        }
    }
}
