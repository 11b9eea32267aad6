using System;
using System.IO;
using System.Windows.Forms;

namespace UDManager
{
    /// <summary>
    /// Fills the main window's list from the saved state files. A row's SubItems are 0 the name
    /// (the state file's name), 1 percent, 2 status, 3 priority and 4 the Downloaded text; its
    /// icon, keyed by the name, is in the list's SmallImageList.
    /// </summary>
    internal class ListRedeemer
    {
        public static void AddItemToList(ref ListView lstW, string file)
        {
            DownloadInfo dlInfo = new DownloadInfo(file, false);
            string status = dlInfo.DownloadedData == dlInfo.FileLength ? "Finished" : "Stopped";
            long percent = dlInfo.FileLength > 0 ? dlInfo.DownloadedData * 100 / dlInfo.FileLength : 0;
            ListViewItem item = new ListViewItem(new string[] {
                file,
                percent.ToString(),
                status,
                ((Settings.DownloadPriority)dlInfo.DownloadSpeedDelay).ToString(),
                FormatedDownloadProgress(dlInfo.DownloadedData, dlInfo.FileLength) });

            if (lstW.SmallImageList == null)
                lstW.SmallImageList = new ImageList();
            if (!lstW.SmallImageList.Images.ContainsKey(file))
                lstW.SmallImageList.Images.Add(file, IconFromRegistry.GetIconImage(file));
            item.ImageKey = file;
            lstW.Items.Add(item);
        }

        /// <summary>
        /// Adds a row for each state file in Settings.strUserDir. A state file that cannot be read
        /// is deleted by DownloadInfo, and its message shown.
        /// </summary>
        public static void FillList(ref ListView lstW)
        {
            foreach (string stateFile in Directory.GetFiles(Settings.strUserDir, "*" + Settings.fileExtension))
            {
                try
                {
                    AddItemToList(ref lstW, Path.GetFileNameWithoutExtension(stateFile));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// The Downloaded column's text, such as "146.5 KB / 292.9 KB"; an unknown length (-1)
        /// shows the downloaded amount alone.
        /// </summary>
        public static string FormatedDownloadProgress(long downloaded, long length)
        {
            if (length < 0)
                return FormatedSize(downloaded);
            return FormatedSize(downloaded) + " / " + FormatedSize(length);
        }

        private static string FormatedSize(long bytes)
        {
            if (bytes >= 1024 * 1024)
                return (bytes / (1024.0 * 1024)).ToString("0.0") + " MB";
            return (bytes / 1024.0).ToString("0.0") + " KB";
        }
    }
}
