/*
 * Downloads one HTTP resource over a raw TCP socket and reports progress through three events.
 * When the server honours ranges, the download resumes from the stored byte count. StartDownload
 * connects, starts a background thread running asyncReciveData, sends a hand-built GET request and
 * starts a one-second timer. The receive thread strips the response headers from the first bytes,
 * adds each block's length to the shared DownloadInfo's DownloadedData and raises PacketDlEv; the
 * timer compares that count with lngDlAcumulator to report speed and time left. ShiftDownloadState
 * flips isDlding, which ends the receive loop, stops the timer and saves the DownloadInfo.
 */
using System;
using System.Net.Sockets;
using System.Timers;
using System.Threading;

namespace UDManager
{
    public class DownloadFile
    {   
        #region declaratii si constructor
        #region Delegates
            /// <summary>
            /// Raised by ShiftDownloadState with the new value of the downloading flag, whether the
            /// transfer counts as finished, and the shared DownloadInfo.
            /// </summary>
            public delegate void    DownloadState_handler(bool isDlding, bool isFinish, DownloadInfo dlFileInfo);
            public event            DownloadState_handler ShiftDownloadStateEv;

            /// <summary>
            /// Raised on the receive thread with each block of body bytes, headers already removed,
            /// so handlers run on that thread.
            /// </summary>
            public delegate void    PacketDownloaded_handler(Byte[] data, DownloadFile fileDlState);
            public event            PacketDownloaded_handler PacketDlEv;

            /// <summary>
            /// Raised on each timer tick with the KB received during the last second, rounded to
            /// one decimal, and the estimated seconds left, which is 0 when it cannot be computed.
            /// </summary>
            public delegate void    OneSecReport_handler(decimal dlSpeed, int estimatedTime, DownloadInfo dlFileinfo);
            public event            OneSecReport_handler OneSecReport;
        #endregion
        /// <summary>
        /// Shared by the receive thread, the timer thread and ShiftDownloadState, which all read
        /// and write its counters.
        /// </summary>
        private DownloadInfo    dlinfoIntern;

        private Socket          dlSocket = null;
        private byte[]          bytDatePrimite = null;

        /// <summary>
        /// Loop condition of the receive thread; ShiftDownloadState flips it, so the loop ends
        /// after its current sleep.
        /// </summary>
        private bool            isDlding;
        /// <summary>
        /// True until the blank line that ends the response headers has been found in the received
        /// bytes.
        /// </summary>
        private bool            isFirstPart;
        /// <summary>
        /// The first blocks read before the blank line that ends the HTTP headers has come.
        /// </summary>
        private byte[]          bytHeaderPart;
        /// <summary>
        /// DownloadedData as it stood at the previous tick; the difference is the bytes received in
        /// the last second.
        /// </summary>
        private long                 lngDlAcumulator;

        /// <summary>
        /// Counts ticks with nothing pending while the length is unknown (-1); when it reaches 2,
        /// the download is ended.
        /// </summary>
        private int                  intIdleTicks = 0;
        private System.Timers.Timer  tmrAquireData;

            /// <summary>
            /// Reopens a saved download by name, checking that the partial file's size matches the
            /// stored byte count.
            /// </summary>
            public DownloadFile(string strFile)
            {
                dlinfoIntern = new DownloadInfo(strFile, true);
            }

            /// <summary>
            /// Probes the server for the length and range support, throws a resource message if
            /// ranges are not honoured, and otherwise writes the data file before any body is
            /// fetched.
            /// </summary>
            public DownloadFile(Uri uriToDlFile, Settings.DownloadPriority priority, string strDlLocat)
            {
                dlinfoIntern = new DownloadInfo(uriToDlFile, priority, strDlLocat);
                if (!dlinfoIntern.CanResumeDownload)
                {
                    throw new Exception(Settings.GetStringResx("UDManager_DownloadFile_mes1"));
                }
                dlinfoIntern.SaveDownloadInfo();
            }
        #endregion

        #region Proprietati
            public DownloadInfo FileDownloadInfo
            {
                get
                {
                    return dlinfoIntern;
                }
            }
            public bool IsDownloading
            {
                get
                {
                    return isDlding;
                }
                set
                {
                    isDlding = value;
                }
            }
        #endregion

        #region Metode Publice
            public void StartDownload()
            {
                // Only IPv4 addresses are connected to, using the URI's host and port.
                dlSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                dlSocket.Connect(dlinfoIntern.AddressToFile.Host, dlinfoIntern.AddressToFile.Port);

                // Set before the thread starts, because the loop tests it on entry and would exit
                // at once if it were false.
                isDlding = true;
                Thread tredDateReceive = new Thread(new ThreadStart(asyncReciveData));
                tredDateReceive.Start();

                string strRequestToSend;
                
                // Asks for the bytes from the saved count up to FileLength: with 500 of 1000 bytes
                // saved, the header is "Range: bytes=500-1000".
                if (dlinfoIntern.CanResumeDownload)
                    strRequestToSend = "GET " + dlinfoIntern.AddressToFile.AbsolutePath +
                                        " HTTP/1.1\r\n" +
                                        "Host: " + dlinfoIntern.AddressToFile.Host + "\r\n" +
                                        "Range: bytes=" + dlinfoIntern.DownloadedData.ToString() + "-" + dlinfoIntern.FileLength + "\r\n" +
                                        "Connection: Keep-alive\r\n\r\n";
                else
                    strRequestToSend = "GET /" + dlinfoIntern.AddressToFile.AbsolutePath +
                                        " HTTP/1.1\r\n" +
                                        "Host: " + dlinfoIntern.AddressToFile.Host + "\r\n" +
                                        "Connection: Keep-alive\r\n\r\n";

                // The socket's receive window, which bounds the block pending per read.
                dlSocket.ReceiveBufferSize = 2000;

                // Starting from the saved count makes the first tick's speed cover only bytes
                // received in this session.
                lngDlAcumulator = dlinfoIntern.DownloadedData;

                // The header search starts again for each new response.
                isFirstPart = true;
                bytHeaderPart = new byte[0];

                // Re-applies the stored delay, the milliseconds the receive loop sleeps between
                // polls.
                SetDownloadPriority(dlinfoIntern.DownloadSpeedDelay);

                dlSocket.Send(System.Text.Encoding.ASCII.GetBytes(strRequestToSend));

                // Elapsed runs on a thread pool thread, alongside the receive thread.
                tmrAquireData = new System.Timers.Timer();
                tmrAquireData.Elapsed += new ElapsedEventHandler(tmrAquireData_Elapsed);
                tmrAquireData.Interval = 1000;
                tmrAquireData.Start();
            }
        #endregion
        #region Metode Private
            /// <summary>
            /// Estimate example: 10,000,000 total, 4,000,000 received and 200,000 since the last
            /// tick gives 6,000,000 / 200,000 = 30 seconds, and a speed of 200,000 / 1024 = 195.3
            /// KB.
            /// </summary>
            private void tmrAquireData_Elapsed(object sender, ElapsedEventArgs e)
            {
                try
                {
                    if (OneSecReport != null)
                    {
                        long lngEstimatedTime = 0;
                        if (dlinfoIntern.FileLength != -1 && (dlinfoIntern.DownloadedData - lngDlAcumulator) > 0)
                        {
                            lngEstimatedTime = (dlinfoIntern.FileLength - dlinfoIntern.DownloadedData) / (dlinfoIntern.DownloadedData - lngDlAcumulator);
                        }
                        else
                        {
                            lngEstimatedTime = 0;
                        }
                        OneSecReport(decimal.Round((decimal)(dlinfoIntern.DownloadedData - lngDlAcumulator) / 1024, 1), (int)lngEstimatedTime, dlinfoIntern);
                        // The baseline only moves forward, so a tick with no new bytes reports a
                        // speed of 0.
                        if (dlinfoIntern.DownloadedData > lngDlAcumulator) lngDlAcumulator = dlinfoIntern.DownloadedData;
                    }
                        // Counts seconds of downloading even when nothing subscribes to
                        // OneSecReport.
                        dlinfoIntern.ElapsedTime++;

                        if (dlSocket.Available == 0 && dlinfoIntern.FileLength == -1) intIdleTicks++;
                        // The test is for equality, so it fires on the tick where the count
                        // reaches 2.
                        if (intIdleTicks == 2)
                        {
                            ShiftDownloadState();

                        }
                }
                catch { }
            }
            /// <summary>
            /// Runs on its own thread until isDlding turns false; any failure is rethrown on this
            /// thread.
            /// </summary>
            private void asyncReciveData()
            {
                try
                {
                    while (isDlding)
                    {
                        // Reads whatever is pending, then waits the priority's delay below.
                        if (dlSocket.Available > 0)
                        {
                            // The buffer is sized to the count pending at this moment, so each
                            // block can have a different length.
                            bytDatePrimite = new byte[dlSocket.Available];

                            dlSocket.Receive(bytDatePrimite);

                            if (isFirstPart)
                            {
                                // Headers cut off by the end of a block are searched again
                                // with the next block.
                                byte[] bytHeaderAndData = new byte[bytHeaderPart.Length + bytDatePrimite.Length];
                                bytHeaderPart.CopyTo(bytHeaderAndData, 0);
                                bytDatePrimite.CopyTo(bytHeaderAndData, bytHeaderPart.Length);
                                bytDatePrimite = bytHeaderAndData;
                                ushort intStartData;
                                //The HTTP Headers are removed from the first packet recived
                                for (intStartData = 0; intStartData + 3 < bytDatePrimite.Length; intStartData++)
                                {
                                    if (bytDatePrimite[intStartData] == 13 &&
                                        bytDatePrimite[intStartData + 1] == 10 &&
                                        bytDatePrimite[intStartData + 2] == 13 &&
                                        bytDatePrimite[intStartData + 3] == 10)
                                    {
                                        break;
                                    }
                                }
                                // No terminator yet: the bytes are kept for the next block, and
                                // continue skips the sleep so the rest is read sooner.
                                if (intStartData + 3 >= bytDatePrimite.Length)
                                {
                                    bytHeaderPart = bytDatePrimite;
                                    continue;
                                }
                                intStartData += 4; //move the buffer offset after the Enter(s)
                                //create a new byte[] packet only with the necessary data
                                byte[] bytNewDate = new byte[bytDatePrimite.Length - intStartData];
                                for (int i = intStartData; i < bytDatePrimite.Length; i++)
                                {
                                    bytNewDate[i - intStartData] = bytDatePrimite[i];
                                }
                                //report the result back to the class
                                this.dlinfoIntern.DownloadedData += bytDatePrimite.Length - intStartData;
                                bytDatePrimite = bytNewDate;
                                isFirstPart = false;
                            }
                            else
                            {
                                this.dlinfoIntern.DownloadedData += bytDatePrimite.Length;
                            }
                            if (PacketDlEv != null)
                            {
                                PacketDlEv(bytDatePrimite, this);
                            }
                            // Equality with FileLength marks completion; with an unknown length
                            // (-1) this never matches, and the timer's idle check ends the
                            // download instead.
                            if (this.dlinfoIntern.DownloadedData == this.dlinfoIntern.FileLength)
                            {
                                ShiftDownloadState();
                            }
                        }
                        // The priority delay sets the pace: a longer sleep lets more data wait in
                        // the socket between reads.
                        Thread.Sleep(dlinfoIntern.DownloadSpeedDelay);
                    }
                }
                catch (Exception ex)
                {
                    // Wraps the failure in a resource message followed by the original text.
                    throw new Exception(Settings.GetStringResx("UDManager_DownloadFile_mes2") + ex.Message);
                }
            }
        #endregion

        #region Metode Publice
            /// <summary>
            /// Only stores the delay; the receive loop reads it on each pass, so a change takes
            /// effect at the next sleep.
            /// </summary>
            public void SetDownloadPriority(int intDelaySpeed)
            { 
                this.dlinfoIntern.DownloadSpeedDelay = intDelaySpeed;
            }
            /// <summary>
            /// Called by the receive thread at completion, by the timer on idle, or by callers to
            /// pause; it flips isDlding rather than setting it.
            /// </summary>
            public void ShiftDownloadState()
            {
                isDlding = !isDlding;
                if (tmrAquireData != null)
                {
                    if(tmrAquireData.Enabled) tmrAquireData.Stop();
                }
                bool isFinished = false;

                // An unknown length counts as finished, because the idle check is the only end
                // signal for such a download.
                if(dlinfoIntern.FileLength == dlinfoIntern.DownloadedData || dlinfoIntern.FileLength == -1)
                {
                    isFinished = true;
                    tmrAquireData.Stop();
                }

                // Raised before an unknown length is replaced below, so handlers still see -1 in
                // that case.
                if (ShiftDownloadStateEv != null)
                    ShiftDownloadStateEv(isDlding, isFinished, dlinfoIntern);
                
                if(dlinfoIntern.FileLength == -1)
                {
                    // The received count becomes the length, so the saved file holds a real size.
                    dlinfoIntern.FileLength = dlinfoIntern.DownloadedData;
                }

                // Saving here lets a later resume start from the current DownloadedData.
                dlinfoIntern.SaveDownloadInfo();
            }
        #endregion
    }
}
