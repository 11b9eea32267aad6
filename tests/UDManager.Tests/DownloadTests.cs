/*
 * Tests the download path end to end against a local server. DownloadFile probes the address and
 * writes a state file, DownloadPool runs saved downloads, and the finished bytes are compared with
 * what the server held. Each test passes Settings.strDlFolder and reads state and data back by
 * file name. Completion is awaited through a ManualResetEventSlim that DLFinishedEV sets, with a
 * 30-second limit, so a stuck download fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace UDManager.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// The handler is attached before the download is added, so even a download that finishes
        /// at once still sets the event.
        /// </summary>
        static DownloadPool StartPool(string name, ManualResetEventSlim finished)
        {
            DownloadPool pool = new DownloadPool();
            pool.DLFinishedEV += delegate { finished.Set(); };
            pool.AddtoPool(name);
            return pool;
        }

        [Fact]
        public void AnAddedDownloadIsFetchedWholeThroughThePool()
        {
            Files.Reset();
            byte[] data = Files.Data(20000);
            using (RangeServer server = new RangeServer())
            using (ManualResetEventSlim finished = new ManualResetEventSlim())
            {
                // The folder in the address is dropped, so the state file is named a.bin.
                DownloadFile added = new DownloadFile(new Uri(server.Add("files/a.bin", data)), Settings.DownloadPriority.Normal, Settings.strDlFolder);
                // This one is only saved, not started, so below both can enter the pool together.
                new DownloadFile(new Uri(server.Add("b.bin", data)), Settings.DownloadPriority.Normal, Settings.strDlFolder);

                // The constructor's first request is a one-byte range probe, and its answer
                // supplies the length of 20000 and resume support.
                Assert.Equal("bytes=0-0", server.Ranges[0]);
                Assert.Equal(20000, new DownloadInfo("a.bin", false).FileLength);
                Assert.True(new DownloadInfo("a.bin", false).CanResumeDownload);

                // Two added at once each get their own slot, and each leaves the pool when done.
                DownloadPool pool = StartPool(added.FileDownloadInfo.FileName, finished);
                pool.AddtoPool("b.bin");
                // Both names are in the pool right after adding, before either can have finished.
                Assert.Equal("a.bin", pool.GetFromPool("a.bin").FileName);
                Assert.Equal("b.bin", pool.GetFromPool("b.bin").FileName);
                // A slot whose download is done reads back with a null FileName; that is how
                // leaving the pool shows here.
                Assert.True(Ui.Pump(() => pool.GetFromPool("a.bin").FileName == null && pool.GetFromPool("b.bin").FileName == null));
                Assert.True(finished.IsSet);
                // The data holds "\r\n\r\n" throughout: only the first block's header is cut.
                Assert.Equal(data, File.ReadAllBytes(Files.Temp("a.bin")));
                Assert.Equal(data, File.ReadAllBytes(Files.Temp("b.bin")));
                // The saved count is exactly the data, 20000 bytes, with none of the header
                // counted.
                Assert.Equal(20000, new DownloadInfo("a.bin", false).DownloadedData);
            }
        }

        [Fact]
        public void HeadersThatArriveInTwoBlocksAreCutWhole()
        {
            Files.Reset();
            byte[] data = Files.Data(3000);
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint for
            // the saved address.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (Socket client = listener.AcceptSocket())
                {
                    // The request is read once and not checked; the fixed answer below is sent
                    // whatever range was asked.
                    client.Receive(new byte[4096]);
                    // The blank line that ends the headers is cut in two.
                    client.Send(Encoding.ASCII.GetBytes("HTTP/1.1 206 Partial Content\r\nContent-Range: bytes 0-2999/3000\r\nContent-Length: 3000\r\n\r"));
                    // The pause makes the two halves arrive as separate reads rather than as one.
                    Thread.Sleep(500);
                    client.Send(Encoding.ASCII.GetBytes("\n").Concat(data).ToArray());
                }
            });
            // The state, 0 of 3000 bytes, is written directly so that no probe uses up this
            // server's single accepted connection.
            Files.SaveState("h.bin", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/h.bin", 0, 3000, Settings.DownloadPriority.Normal);
            using (ManualResetEventSlim finished = new ManualResetEventSlim())
            {
                StartPool("h.bin", finished);
                Assert.True(finished.Wait(30000));
                // A header byte left in the data, such as the lone line feed, would make the file
                // longer than the 3000 bytes sent.
                Assert.Equal(data, File.ReadAllBytes(Files.Temp("h.bin")));
            }
            listener.Stop();
        }

        [Fact]
        public void TheOneSecondReportGivesSpeedElapsedAndEstimatedTime()
        {
            Files.Reset();
            List<string> reports = new List<string>();
            // As the expected reports show, 10240 bytes, half the file, arrive and then nothing
            // more until Resume.
            using (RangeServer server = new RangeServer { PauseAt = 10240 })
            using (ManualResetEventSlim finished = new ManualResetEventSlim())
            {
                new DownloadFile(new Uri(server.Add("r.bin", Files.Data(20480))), Settings.DownloadPriority.Normal, Settings.strDlFolder);
                DownloadPool pool = new DownloadPool();
                // Each report is kept as speed/estimated/elapsed. The lock is needed because
                // reports are added while this thread reads the count.
                pool.RealTimeDLInfo += (speed, estimated, elapsed, info) => { lock (reports) reports.Add(speed + "/" + estimated + "/" + elapsed); };
                pool.DLFinishedEV += delegate { finished.Set(); };
                pool.AddtoPool("r.bin");
                // Two reports must arrive before Resume, so that the second one covers the paused
                // second.
                Assert.True(Ui.Pump(() => reports.Count >= 2));
                server.Resume();
                Assert.True(finished.Wait(30000));

                // Half came in the first second: 10 KB/s, one second left; then a paused second.
                Assert.Equal(new[] { "10/1/0", "0/0/1" }, reports.GetRange(0, 2));
            }
        }

        [Fact]
        public void AStoppedDownloadIsSavedAndResumesWithRangeToAnIdenticalFile()
        {
            Files.Reset();
            byte[] data = Files.Data(20000);
            using (RangeServer server = new RangeServer { PauseAt = 8000 })
            using (ManualResetEventSlim finished = new ManualResetEventSlim())
            {
                new DownloadFile(new Uri(server.Add("s.bin", data)), Settings.DownloadPriority.Normal, Settings.strDlFolder);
                DownloadPool pool = StartPool("s.bin", finished);
                // Waits until the temp file holds exactly 8000 bytes, the point where the server
                // holds back.
                Assert.True(Ui.Pump(() => File.Exists(Files.Temp("s.bin")) && new FileInfo(Files.Temp("s.bin")).Length == 8000));

                // Removing a running download saves its state, and the count read back is the 8000
                // bytes on disk.
                pool.RemoveFromPool("s.bin");
                Assert.Equal(8000, new DownloadInfo("s.bin", true).DownloadedData);

                // With the pause cleared, the resumed download must run to the end before finished
                // is set.
                server.PauseAt = -1;
                server.Resume();
                pool.AddtoPool("s.bin");
                Assert.True(finished.Wait(30000));
                // The last request starts at 8000, the length of the temp file, and names 20000 as
                // its end.
                Assert.Equal("bytes=8000-20000", server.Ranges[server.Ranges.Count - 1]);
                Assert.Equal(data, File.ReadAllBytes(Files.Temp("s.bin")));
            }

            // A server that answers a range with the whole file cannot resume: refused, nothing
            // saved.
            using (RangeServer server = new RangeServer { IgnoresRange = true })
            {
                // The refusal is a plain Exception thrown by the constructor, whose message is
                // en.UDManager_DownloadFile_mes1.
                Assert.Equal(en.UDManager_DownloadFile_mes1, Assert.Throws<Exception>(() =>
                    new DownloadFile(new Uri(server.Add("whole.bin", data)), Settings.DownloadPriority.Normal, Settings.strDlFolder)).Message);
                Assert.False(File.Exists(Files.State("whole.bin")));
            }
        }

        [Fact]
        public void ARunningDownloadWaitsItsPrioritysDelayBetweenReads()
        {
            Files.Reset();
            using (RangeServer server = new RangeServer { PauseAt = 5000 })
            using (ManualResetEventSlim finished = new ManualResetEventSlim())
            {
                new DownloadFile(new Uri(server.Add("slow.bin", Files.Data(10000))), Settings.DownloadPriority.Normal, Settings.strDlFolder);
                DownloadPool pool = StartPool("slow.bin", finished);
                // Waits for the first slot to be filled and for 5000 bytes to arrive, where the
                // server holds back.
                Assert.True(Ui.Pump(() => pool.DLFiles[0] != null && pool.GetFromPool("slow.bin").DownloadedData == 5000));

                // The cast passes 1500, which no named priority has. The delay is long enough that
                // the check 500 ms after Resume still finds 5000 bytes.
                pool.SetDlPriority("slow.bin", (Settings.DownloadPriority)1500);
                // The short sleep lets the new priority reach the running download before the
                // server sends again.
                Thread.Sleep(100);
                server.Resume();
                Thread.Sleep(500);
                Assert.Equal(5000, pool.GetFromPool("slow.bin").DownloadedData);
                Assert.True(finished.Wait(30000));
            }
        }

        [Fact]
        public void AStateFileWhoseDataHasAnotherLengthIsDeletedWithItsData()
        {
            Files.Reset();
            // The state claims 500 of 1000 bytes, but the temp file written next holds 400.
            Files.SaveState("bad.bin", "http://127.0.0.1/bad.bin", 500, 1000, Settings.DownloadPriority.Normal);
            File.WriteAllBytes(Files.Temp("bad.bin"), new byte[400]);

            // The mismatch makes the DownloadInfo constructor throw, and the asserts below show
            // that both files are gone afterwards.
            Assert.Throws<Exception>(() => new DownloadInfo("bad.bin", true));

            Assert.False(File.Exists(Files.State("bad.bin")));
            Assert.False(File.Exists(Files.Temp("bad.bin")));
        }

        [Fact]
        public void ASecondDownloadOfTheSameNameIsNumberedOrCancelled()
        {
            Files.Reset();
            using (RangeServer server = new RangeServer())
            {
                Uri address = new Uri(server.Add("d.bin", Files.Data(3000)));
                // The first download takes the plain name d.bin.
                new DownloadFile(address, Settings.DownloadPriority.Normal, Settings.strDlFolder);

                List<string> asked = Ui.Answer(Ui.Click("OK"));
                // With d.bin already saved for the same address, OK to the single "Present"
                // question numbers the new download d(2).bin.
                Assert.Equal("d(2).bin", new DownloadFile(address, Settings.DownloadPriority.Normal, Settings.strDlFolder).FileDownloadInfo.FileName);
                Assert.Equal(new[] { "Present" }, asked);

                Ui.Answer(Ui.Click("Cancel"));
                // Cancel to the same question makes the DownloadInfo constructor throw "Abort
                // Download".
                Assert.Equal("Abort Download", Assert.Throws<Exception>(() => new DownloadInfo(address, Settings.DownloadPriority.Normal, Settings.strDlFolder)).Message);

                // Another file of that name: renamed without asking, to the first free number.
                asked = Ui.Answer(Ui.Click("Cancel"));
                Uri other = new Uri(server.Add("other/d.bin", Files.Data(5000)));
                // d.bin and d(2).bin are taken, so 3 is the first free number.
                Assert.Equal("d(3).bin", new DownloadInfo(other, Settings.DownloadPriority.Normal, Settings.strDlFolder).FileName);
                Assert.Empty(asked);
            }
        }
    }
}
