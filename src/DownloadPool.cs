/*
 * Runs up to Settings.nrMaxDLs downloads at once, each on its own thread, kept in two parallel
 * arrays whose first curDlThrindex entries are live and where thread i's name is the key for file
 * i. AddtoPool fills the next slot and starts a thread that finds its file, subscribes to its
 * packet, state and one-second events, and starts the download. Packets are appended to a temp
 * file, one-second reports are forwarded, and a finish is forwarded before the entry is removed
 * and later entries shift down. Adding, removing, the thread's lookup and the event accessors all
 * lock on the pool instance.
 */
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;

namespace UDManager
{
    internal class DownloadPool
    {
        /// <summary>
        /// Parallel to dlFiles: index i of both arrays describes the same download.
        /// </summary>
        private Thread[] dlThreads;
        private DownloadFile[] dlFiles;
        /// <summary>
        /// Count of live entries, which is also the next free index in both arrays.
        /// </summary>
        private int curDlThrindex;
        private string strCurrentFocused;
        /// <summary>
        /// Backing delegate for DLFinishedEV; it is invoked directly and can be null when nothing
        /// subscribed.
        /// </summary>
        private DownloadPool.DLFinished_delegate DLFinishedEv;
        private DownloadPool.RealTimeInfo_delegate RealTimeInfoEv;

        public event DownloadPool.DLFinished_delegate DLFinishedEV
        {
            // Synchronized accessors lock on this instance, the same lock AddtoPool,
            // RemoveFromPool and asyncDlFct take.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.DLFinishedEv += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.DLFinishedEv -= value;
            }
        }

        public event DownloadPool.RealTimeInfo_delegate RealTimeDLInfo
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.RealTimeInfoEv += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.RealTimeInfoEv -= value;
            }
        }

        public short AvailableSlots
        {
            get
            {
                // The free array slots, so with nrMaxDLs 5 and two downloads running this reports 3.
                return (short)(Settings.nrMaxDLs - this.curDlThrindex);
            }
        }

        public DownloadFile[] DLFiles
        {
            get
            {
                return this.dlFiles;
            }
        }

        public string CurrentDLFocused
        {
            get
            {
                return this.strCurrentFocused;
            }
            set
            {
                this.strCurrentFocused = value;
            }
        }

        /// <summary>
        /// Capacity is fixed here from Settings.nrMaxDLs; AvailableSlots tells callers how much of
        /// it is still free.
        /// </summary>
        public DownloadPool()
        {
            this.dlThreads = new Thread[Settings.nrMaxDLs];
            this.dlFiles = new DownloadFile[Settings.nrMaxDLs];
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddtoPool(string strFileToDl)
        {
            // The slot is claimed and filled here, under the pool's lock, so calls made in quick
            // succession each get their own and a removal cannot shift it half filled.
            this.dlThreads[this.curDlThrindex] = new Thread(new ThreadStart(asyncDlFct));
            // The thread name is the lookup key for RemoveFromPool, indexOfFileDl and GetFromPool;
            // with duplicate names only the first match is ever found.
            this.dlThreads[this.curDlThrindex].Name = strFileToDl;
            this.dlFiles[this.curDlThrindex] = new DownloadFile(strFileToDl);
            // The post-increment starts the thread at the slot just filled, then advances the
            // count.
            this.dlThreads[this.curDlThrindex++].Start();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveFromPool(string strFileToRemove)
        {
            for (int i = 0; i < this.curDlThrindex; ++i)
            {
                // Only the first entry whose thread name matches is removed; an unknown name
                // removes nothing, though priorities are still recalculated below.
                if (this.dlThreads[i].Name == strFileToRemove)
                {
                    // The download is stopped, its info saved and its report handler detached
                    // before its thread is aborted.
                    this.dlFiles[i].IsDownloading = false;
                    this.dlFiles[i].FileDownloadInfo.SaveDownloadInfo();
                    this.dlFiles[i].OneSecReport -= new DownloadFile.OneSecReport_handler(DownloadPool_OneSecReport);
                    this.dlThreads[i].Abort();
                    // Later entries shift down one place: with three live entries, removing index
                    // 0 moves entries 1 and 2 to 0 and 1 and the count becomes 2.
                    for (int j = i; j < this.curDlThrindex - 1; ++j)
                    {
                        this.dlFiles[j] = this.dlFiles[j + 1];
                        this.dlThreads[j] = this.dlThreads[j + 1];
                    }
                    --this.curDlThrindex;
                    break;
                }
            }
            // Each remaining download gets priority count times 5, so two remaining downloads each
            // get 10.
            for (int i = 0; i < this.curDlThrindex; ++i)
                this.dlFiles[i].SetDownloadPriority(this.curDlThrindex * 5);
        }

        private void asyncDlFct()
        {
            // AddtoPool filled this thread's slot; a removal may have shifted it since, so it is
            // found by the thread's name.
            DownloadFile dlFile;
            lock (this)
                dlFile = this.dlFiles[this.indexOfFileDl(Thread.CurrentThread.Name)];
            dlFile.PacketDlEv += new DownloadFile.PacketDownloaded_handler(DownloadPool_PacketDlEv);
            dlFile.ShiftDownloadStateEv += new DownloadFile.DownloadState_handler(DownloadPool_ShiftDownloadStateEv);
            dlFile.OneSecReport += new DownloadFile.OneSecReport_handler(DownloadPool_OneSecReport);
            dlFile.StartDownload();

            // The same recalculation runs once the new download has started, so with three live
            // downloads each gets 15.
            for (int i = 0; i < this.curDlThrindex; ++i)
                this.dlFiles[i].SetDownloadPriority(this.curDlThrindex * 5);
        }

        private void DownloadPool_OneSecReport(decimal dlSpeed, int estimatedTime, DownloadInfo dlFileinfo)
        {
            if (RealTimeInfoEv != null)
                this.RealTimeInfoEv(dlSpeed, estimatedTime, dlFileinfo.ElapsedTime, dlFileinfo);
        }

        private void DownloadPool_ShiftDownloadStateEv(bool isDlding, bool isFinish, DownloadInfo dlFileInfo)
        {
            // Only a finish is acted on, and only while a DLFinished subscriber exists; otherwise
            // the entry stays in the pool.
            if (!isFinish || this.DLFinishedEv == null)
                return;
            this.DLFinishedEv(dlFileInfo.FileName, dlFileInfo.DownloadDirectory, dlFileInfo.TempDirectory, dlFileInfo);
            // Removal runs on the download's receive (or timer) thread, not on the pool's thread
            // that RemoveFromPool aborts.
            this.RemoveFromPool(dlFileInfo.FileName);
        }

        private void DownloadPool_PacketDlEv(byte[] data, DownloadFile fileDlState)
        {
            // Each packet reopens the temp file in Append mode, which creates it if absent, and
            // closes it again.
            FileStream file = new FileStream(fileDlState.FileDownloadInfo.TempDirectory + "\\" + fileDlState.FileDownloadInfo.FileName + Settings.unfinishedDlExtension, FileMode.Append);
            file.Write(data, 0, data.Length);
            file.Close();
        }

        public void SetDlPriority(string strFile, Settings.DownloadPriority dlPrior)
        {
            // The enum's integer value is written straight into DownloadSpeedDelay.
            this.dlFiles[this.indexOfFileDl(strFile)].FileDownloadInfo.DownloadSpeedDelay = (int)dlPrior;
        }

        /// <summary>
        /// Linear search over live entries by thread name; -1 means no match.
        /// </summary>
        private int indexOfFileDl(string strFile)
        {
            for (int i = 0; i < this.curDlThrindex; ++i)
            {
                if (this.dlThreads[i].Name == strFile)
                    return i;
            }
            return -1;
        }

        public DownloadInfo GetFromPool(string strFile)
        {
            for (int i = 0; i < this.curDlThrindex; ++i)
            {
                if (this.dlThreads[i].Name == strFile)
                    return this.dlFiles[i].FileDownloadInfo;
            }
            // An unknown name yields a fresh DownloadInfo rather than null.
            return new DownloadInfo();
        }

        public void CleanPool()
        {
            // Each call removes entry 0 and shifts the rest down, so the loop ends only if every
            // first entry's FileName matches its thread's name.
            while (this.curDlThrindex != 0)
                this.RemoveFromPool(this.dlFiles[0].FileDownloadInfo.FileName);
        }

        public delegate void DLFinished_delegate(string file, string fileDlLocation, string fileTempLocation, DownloadInfo filDlInfo);

        public delegate void RealTimeInfo_delegate(decimal dlSpeed, int estimatedTime, int elapsedTime, DownloadInfo filDlInfo);
    }
}
