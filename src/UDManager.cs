/*
 * A Windows Forms main window that lists downloads in a five-column ListView, runs them through a
 * DownloadPool, and copies the pool's progress into labels, a progress bar, a speed chart and the
 * list rows. The pool raises RealTimeDLInfo and DLFinishedEV off the UI thread, so those handlers
 * go through helpers that check InvokeRequired and call themselves again on the control's thread.
 * The Status sub-item (index 2), holding "Stopped", "Downloading" or "Finished", is the state that
 * the selection, context menu, double-click and priority handlers branch on. Load sets up
 * Settings, handles a URL given to the constructor, fills the list, subscribes to the pool and
 * watches the user directory for files that carry new URLs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Threading;


namespace UDManager
{
    public class UDManager : Form
    {
        
        #region private Helpers

        #region Thread Invoking Helpers

        #region Threaded gets

            /// <summary>
            /// Delegate with DlPositionInList's signature, so Invoke can re-run it on the list's
            /// thread.
            /// </summary>
            private delegate short DlPositionInListCallback(ListView lstW, string file);
            /// <summary>
            /// Returns the index of the first row whose text equals file. It returns 0 both when
            /// row 0 matches and when no row matches or any exception is thrown, so 0 also stands
            /// for "not found".
            /// </summary>
            private short DlPositionInList(ListView lstW, string file)
            {
                try
                {
                    if (lstW.InvokeRequired)
                    {
                        DlPositionInListCallback d = new DlPositionInListCallback(DlPositionInList);
                        // Invoke blocks until the UI thread has run the call and hands back its
                        // boxed short, which the cast unboxes.
                        return (short)lstW.Invoke(d, new object[] { lstW, file });
                    }
                    for (short i = 0; i < lstW.Items.Count; i++)
                    {
                        if (lstW.Items[i].Text == file)
                            return i;
                    }
                    
                }
                catch
                {}
                
                return 0;
            }

            /// <summary>
            /// One delegate shape is shared by DlName and FileState, since both take a list and a
            /// row index and return text.
            /// </summary>
            private delegate string FileStateCallback(ListView lstW, short file_index);
            /// <summary>
            /// Reads the row text (the file name) of row file_index on the list's thread. An
            /// out-of-range index ends in the catch and yields "".
            /// </summary>
            private string DlName(ListView lstW, short file_index)
            {
                try
                {
                    if (lstW.InvokeRequired)
                    {
                        FileStateCallback d = new FileStateCallback(DlName);
                        return (string)lstW.Invoke(d, new object[] { lstW, file_index });
                    }
                    else
                    {
                        return lstW.Items[file_index].Text;
                    }
                }

                catch
                { }
                
                return "";

            }
            /// <summary>
            /// Reads the Status column (sub-item 2) of a row. A failure yields "", which never
            /// equals "Downloading", so dlPool_RealTimeDLInfo skips that row.
            /// </summary>
            private string FileState(ListView lstW, short file_index)
            {
                try
                {
                    if (lstW.InvokeRequired)
                    {
                        FileStateCallback d = new FileStateCallback(FileState);
                        return (string)lstW.Invoke(d, new object[] { lstW, file_index});
                    }
                    else
                    {
                        return lstW.Items[file_index].SubItems[2].Text;
                    }
                }

                catch
                { }

                return "";
            }

        #endregion

        #region Summon Thread Changes

            private delegate void SetToDownloadedCallback(string fileName);

            /// <summary>
            /// Sets the Status column of the first row whose text equals strfilName to "Finished".
            /// If no row matches, the list is left as it is.
            /// </summary>
            private void SetToDownloaded(string strfilName)
            {
                if (lstwDownloads.InvokeRequired)
                {
                    SetToDownloadedCallback d = new SetToDownloadedCallback(SetToDownloaded);
                    lstwDownloads.Invoke(d, new object[] {strfilName });
                }
                else
                {
                    for(short i=0; i<lstwDownloads.Items.Count; i++)
                    {
                       if( lstwDownloads.Items[i].Text == strfilName)
                       {
                           lstwDownloads.Items[i].SubItems[2].Text = "Finished";
                           return;
                       }
                    }
                }
 
            }

            /// <summary>
            /// The ref parameter is filled from the object array that Invoke passes, so the
            /// delegate can share the method's signature.
            /// </summary>
            private delegate void SetTextToLabelCallback(ref Label lbl, string text);
            /// <summary>
            /// Sets a label's text from any thread. The method never reassigns lbl.
            /// </summary>
            private void SetTextToLabel(ref Label lbl, string _text)
            {
                if (lbl.InvokeRequired)
                {
                    SetTextToLabelCallback d = new SetTextToLabelCallback(SetTextToLabel);
                    lbl.Invoke(d, new object[] { lbl, _text });
                }
                else
                {
                    lbl.Text = _text;
                }
            }

            private delegate void UpdateSubLstItemCallback(ref ListView lstW, int index, int sub_index, string value);
            /// <summary>
            /// Writes _value into column sub_index of row index from any thread. A row or column
            /// out of range is swallowed by the catch and changes nothing.
            /// </summary>
            private void UpdateSubLstItem(ref ListView lstW, int index, int sub_index, string _value)
            {
                try
                {
                    if (lstW.InvokeRequired)
                    {
                        UpdateSubLstItemCallback d = new UpdateSubLstItemCallback(UpdateSubLstItem);
                        lstW.Invoke(d, new object[] { lstW, index, sub_index, _value });
                    }
                    else
                    {
                        lstW.Items[index].SubItems[sub_index].Text = _value;
                    }
                }
                catch
                {}
            }

            private delegate void UpdateDlProgressInBarCallback(ref ProgressBar progBar, int value);
            /// <summary>
            /// Sets the bar's value from any thread. A value outside the bar's Minimum..Maximum
            /// range (0 to 100 here, since the designer sets neither) throws, so callers pass a
            /// percentage.
            /// </summary>
            private void UpdateDlProgressInBar(ref ProgressBar auxProgBar, int _value)
            {
                if (auxProgBar.InvokeRequired)
                {
                    UpdateDlProgressInBarCallback d = new UpdateDlProgressInBarCallback(UpdateDlProgressInBar);
                    auxProgBar.Invoke(d, new object[] { auxProgBar, _value });
                }
                else
                {
                    auxProgBar.Value = _value;
                }
            }

            


            
        #endregion  
                
        #endregion    
        
        #endregion
        
        #region private fields
            /// <summary>
            /// Created once, in UDManager_Load. Being non-null also tells a later Load that the
            /// one-time setup has already run.
            /// </summary>
            private FileSystemWatcher fsWatch;
        #endregion    

        #region public methods
        public UDManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A non-empty url makes UDManager_Load open the add dialog for it before filling the list.
        /// </summary>
        public UDManager(string url)
        {
            InitializeComponent();
            urlAux = url;
        }
        #endregion

        #region HelperMethods

        #region eventHandlers

        #region toolbarEventHandlers

        /// <summary>
        /// On OK, adds a row for dlg.dlToAdd, marks it Downloading and hands the name to the pool.
        /// indexOfItem must find the row that AddItemToList has just added.
        /// </summary>
        private void addDownloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UDManager_ins dlg = new UDManager_ins();
            if(dlg.ShowDialog() == DialogResult.OK)
            {
                ListRedeemer.AddItemToList(ref lstwDownloads, dlg.dlToAdd);
                lstwDownloads.Items[indexOfItem(dlg.dlToAdd)].SubItems[2].Text = "Downloading";
                this.dlPool.AddtoPool(dlg.dlToAdd);
            }
        }

        /// <summary>
        /// After the settings dialog closes, a label1 text that no longer matches its resource
        /// string (for example after a language change) triggers a reload of every control text.
        /// </summary>
        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UdManager_settings settingsDlg = new UdManager_settings();
            settingsDlg.ShowDialog();

            if (this.label1.Text != Settings.GetStringResx("UDManager_label1"))
            {
                loadControlsFromResx();
            }

        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Raises FormClosing with CloseReason.ApplicationExitCall, which UDManager_FormClosing
            // lets through; Application_ThreadExit then cleans up the pool.
            Application.Exit(new CancelEventArgs(false));
        }

        #endregion

        #region dlPool

        /// <summary>
        /// Progress callback from the pool. Only the download named by CurrentDLFocused updates the
        /// labels, chart and bar, but any download still marked Downloading updates its own
        /// Progress and Downloaded columns. A FileLength of -1 means the length is unknown, so no
        /// percentage is computed.
        /// </summary>
        private void dlPool_RealTimeDLInfo(decimal dlSpeed, int estimatedTime, int elapsedTime, DownloadInfo dlInfo)
        {
            try
            {
                if (this.dlPool.CurrentDLFocused == dlInfo.FileName)
                {
                    SetTextToLabel(ref lblSpeed, dlSpeed.ToString() + " KB/s");
                    SetTextToLabel(ref lblElapsedTime, formatedTimeFromSec(elapsedTime));
                    SetTextToLabel(ref lblEstimatedTime, formatedTimeFromSec(estimatedTime));
                    // Zero speeds are not plotted, so stalls leave no point on the graph. The chart
                    // is changed on the window's thread; this runs on the download's timer.
                    if (dlSpeed > 0)
                    {
                        
                        perfChartDL.BeginInvoke(new MethodInvoker(delegate { perfChartDL.AddValue(dlSpeed); }));
                    }
                    if (dlInfo.FileLength != -1)
                    {
                        // Multiplying before dividing keeps integer division from giving 0: 512000
                        // bytes of 2048000 gives 51200000 / 2048000 = 25.
                        UpdateDlProgressInBar(ref this.progBar, (int)((dlInfo.DownloadedData * 100) / dlInfo.FileLength));
                    }
                }

                // Names and states are read through the invoking helpers because this loop runs on
                // the pool's thread.
                for (short i = 0; i < lstwDownloads.Items.Count; i++)
                {
                    // Rows already Stopped or Finished are not overwritten by a late progress
                    // report.
                    if (DlName(this.lstwDownloads, i) == dlInfo.FileName && FileState(lstwDownloads, i)=="Downloading" && dlInfo.FileLength != -1)
                    {
                        UpdateSubLstItem(ref lstwDownloads, i, 1, ((dlInfo.DownloadedData * 100) / dlInfo.FileLength).ToString());
                        UpdateSubLstItem(ref lstwDownloads, i, 4, ListRedeemer.FormatedDownloadProgress(dlInfo.DownloadedData, dlInfo.FileLength));
                        // Only the first row with this file name is updated.
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure in this handler is reported in a message box instead of reaching the
                // pool.
                MessageBox.Show(ex.Message);

            }
        }

        /// <summary>
        /// Moves the finished temp file (name plus unfinishedDlExtension in fileTempLocation) into
        /// fileDlLocation. If a file with that name already exists there, the user is asked whether
        /// to replace it; on No the temp file stays where it is. In both cases the row is then
        /// marked Finished with 100 percent, and a tray balloon reports the download.
        /// </summary>
        private void dlPool_DLFinishedEV(string file, string fileDlLocation, string fileTempLocation, DownloadInfo dlInfo)
        {
            if(File.Exists(fileDlLocation + "\\" + file))
            {
                if(MessageBox.Show(Settings.GetStringResx("UDManager_mes1a")+ fileDlLocation + "\r\n" + Settings.GetStringResx("UDManager_mes1b"), file,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
               {
                    // The old file is deleted first because File.Move throws IOException when the
                    // destination exists.
                    File.Delete(fileDlLocation + "\\" + file);
                    File.Move(fileTempLocation + "\\" + file + Settings.unfinishedDlExtension, fileDlLocation + "\\" + file);
               }
            }
            else
            {
                File.Move(fileTempLocation + "\\" + file + Settings.unfinishedDlExtension, fileDlLocation + "\\" + file);
            }
            
            // Runs whatever the user answered above, so the row shows Finished even when the temp
            // file was not moved.
            SetToDownloaded(file);
            UpdateDlProgressInBar(ref progBar, 100);
              
            // Each call looks the row up again; a missing row gives index 0, as described at
            // DlPositionInList.
            UpdateSubLstItem(ref lstwDownloads, DlPositionInList(lstwDownloads, file), 1, "100");
            UpdateSubLstItem(ref lstwDownloads, DlPositionInList(lstwDownloads, file), 4, ListRedeemer.FormatedDownloadProgress(dlInfo.DownloadedData, dlInfo.FileLength));
            // Shown on the window's thread: this runs on the download's, where Mono's balloon never closes.
            BeginInvoke(new MethodInvoker(delegate { udManagerIcon.ShowBalloonTip(2000, "UDManager Report", Settings.GetStringResx("UDManager_mes2") + "\r\n" + file, ToolTipIcon.Info); }));
         }

        #endregion

        #region lstwDl

        /// <summary>
        /// Fills the stats panel for the selected row. Stopped and Finished rows are read from
        /// their saved info with new DownloadInfo(name, false) and get zeroed speed and estimate
        /// labels, while running ones come from the pool. Setting CurrentDLFocused makes
        /// dlPool_RealTimeDLInfo keep the panel updated for this download. The event also fires
        /// when the selection is cleared; SelectedItems[0] then throws, and the catch skips the
        /// update.
        /// </summary>
        private void lstwDownloads_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                DownloadInfo aux;
                if (lstwDownloads.SelectedItems[0].SubItems[2].Text == "Stopped" || lstwDownloads.SelectedItems[0].SubItems[2].Text == "Finished")
                {
                    aux = new DownloadInfo(lstwDownloads.SelectedItems[0].Text, false);
                   
                    lblEstimatedTime.Text = "0";
                    lblSpeed.Text = "0";
                }
                else
                {
                    aux = this.dlPool.GetFromPool(lstwDownloads.SelectedItems[0].Text);
                }

                // Same multiply-then-divide percentage as in dlPool_RealTimeDLInfo. If it throws,
                // the steps below, including the focus change, are skipped.
                progBar.Value = (int)((aux.DownloadedData * 100) / aux.FileLength);
                lstwDownloads.SelectedItems[0].SubItems[1].Text = progBar.Value.ToString();
                lbldlPath.Text = aux.DownloadDirectory;
                this.dlPool.CurrentDLFocused = lstwDownloads.SelectedItems[0].Text;
                
                lblElapsedTime.Text = formatedTimeFromSec(aux.ElapsedTime);

          
              
            }
            catch
            {}
            
        }

        /// <summary>
        /// On a right click, labels the toggle item Start or Stop from the selected row's status.
        /// Any other status (Finished) disables both the toggle and the Priority submenu. It reads
        /// SelectedItems[0], so it relies on a row being selected.
        /// </summary>
        private void lstwDownloads_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button== MouseButtons.Right )
            {
                   
                shiftDownloadStateToolStripMenuItem.Enabled = true;
                this.priorityToolStripMenuItem.Enabled = true;

                if (lstwDownloads.SelectedItems[0].SubItems[2].Text == "Stopped")
                {
                    this.shiftDownloadStateToolStripMenuItem.Text = Settings.GetStringResx("UDManager_lstDl_cm_shState_start");
                    shiftDownloadStateToolStripMenuItem.Image = global::UDManager.Properties.Resources.UDManagerIcon32x32;
                }
                else if (lstwDownloads.SelectedItems[0].SubItems[2].Text == "Downloading")
                {
                    this.shiftDownloadStateToolStripMenuItem.Text = Settings.GetStringResx("UDManager_lstDl_cm_shState_stop");
                     shiftDownloadStateToolStripMenuItem.Image = global::UDManager.Properties.Resources.stop20x20;
                }
                else 
                {
                    this.shiftDownloadStateToolStripMenuItem.Text = Settings.GetStringResx("UDManager_lstDl_cm_shState_start");
                    shiftDownloadStateToolStripMenuItem.Image = global::UDManager.Properties.Resources.UDManagerIcon32x32;
                    shiftDownloadStateToolStripMenuItem.Enabled = false;
                    priorityToolStripMenuItem.Enabled = false;
                }
                 
                // The menu is shown here by hand, since the designer attaches no ContextMenuStrip
                // to the list.
                this.lstContextMenu.Show(this.lstwDownloads, new Point(e.X, e.Y));

            }

        }

        /// <summary>
        /// For a Finished row, appends "open file" and "open folder" items after the three fixed
        /// ones and wires their Click handlers. lstContextMenu_Closed removes them again, so each
        /// opening adds a fresh pair.
        /// </summary>
        private void lstContextMenu_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            if (this.lstwDownloads.SelectedItems[0].SubItems[2].Text == "Finished")
            {
                this.lstContextMenu.Items.Add(Settings.GetStringResx("UDManager_lstDl_cm_openFile"));
                // The item just added is the last one, at Count - 1.
                this.lstContextMenu.Items[this.lstContextMenu.Items.Count - 1].Click += new EventHandler(lst_cm_openFile);
                this.lstContextMenu.Items.Add(Settings.GetStringResx("UDManager_lstDl_cm_openFolder"));
                this.lstContextMenu.Items[this.lstContextMenu.Items.Count - 1].Click += new EventHandler(lst_cm_openFolder);
            }
             
        }

        private void lstContextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {

            // The designer's three items (Priority, Remove and the start/stop toggle) sit at
            // indexes 0 to 2. Everything from index 3 onward was added in lstContextMenu_Opening.
            while (this.lstContextMenu.Items.Count > 3)
            {
                this.lstContextMenu.Items.RemoveAt(3);
            }

        }

        /// <summary>
        /// Builds the finished file's path from the selected row's saved DownloadInfo and starts a
        /// process on it. Any failure to start is swallowed.
        /// </summary>
        private void lst_cm_openFile(object sender, EventArgs e)
        {
            DownloadInfo dlI = new DownloadInfo(this.lstwDownloads.SelectedItems[0].Text, false);
            Process udProcess = new Process();
            try
            {
                udProcess.StartInfo = new ProcessStartInfo(dlI.DownloadDirectory + "\\" + dlI.FileName);
                udProcess.Start();
            }
            catch
            { }
        }

        /// <summary>
        /// Starts a process on the selected download's directory. Unlike lst_cm_openFile, a failure
        /// here is not caught.
        /// </summary>
        private void lst_cm_openFolder(object sender, EventArgs e)
        {
            DownloadInfo dlI = new DownloadInfo(this.lstwDownloads.SelectedItems[0].Text, false);
            Process udProcess = new Process();
            udProcess.StartInfo = new ProcessStartInfo(dlI.DownloadDirectory);
            udProcess.Start();
        }

        /// <summary>
        /// Toggles the selected row. Stopped becomes Downloading only while the pool reports a free
        /// slot, and otherwise shows an error. Downloading becomes Stopped, is removed from the
        /// pool and has its speed and estimate zeroed. Any other status only shows an information
        /// box. The Status text is changed before the pool is called.
        /// </summary>
        private void lstwDownloads_MouseDoubleClick(object sender, MouseEventArgs e)
        {
                if (lstwDownloads.SelectedItems[0].SubItems[2].Text == "Stopped")
                {
                    if (this.dlPool.AvailableSlots > 0)
                    {
                        this.lstwDownloads.SelectedItems[0].SubItems[2].Text = "Downloading";
                        this.dlPool.AddtoPool(lstwDownloads.SelectedItems[0].Text);
                    }
                    else
                         MessageBox.Show(Settings.GetStringResx("UDManager_mes3_bod"), Settings.GetStringResx("UDManager_mes3_capt"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (lstwDownloads.SelectedItems[0].SubItems[2].Text == "Downloading")
                {
                    this.lstwDownloads.SelectedItems[0].SubItems[2].Text = "Stopped";
                    this.dlPool.RemoveFromPool(lstwDownloads.SelectedItems[0].Text);
                    lblEstimatedTime.Text = "0";
                    lblSpeed.Text = "0";
                }
                else
                {
                    MessageBox.Show(Settings.GetStringResx("UDManager_mes4"), "Finished", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

        /// <summary>
        /// Yes deletes the downloaded or partial data, the download's info file and the row. No
        /// deletes only the info file and the row. Cancel changes nothing. The saved DownloadInfo
        /// is loaded before the answer is checked.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult dlgRes =  MessageBox.Show(Settings.GetStringResx("UDManager_mes5"), "Important", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            DownloadInfo dlI = new DownloadInfo(this.lstwDownloads.SelectedItems[0].Text, false);
            switch (dlgRes)
            {
                case DialogResult.Yes:
                    {
                        // DownloadedData equal to FileLength is taken to mean finished, so the
                        // file is in the download directory; otherwise only a temp file that
                        // exists is deleted.
                        if (dlI.DownloadedData == dlI.FileLength)
                            File.Delete(dlI.DownloadDirectory + "\\" + dlI.FileName);
                        else if (File.Exists(dlI.TempDirectory + "\\" + dlI.FileName + Settings.unfinishedDlExtension))
                            File.Delete(dlI.TempDirectory + "\\" + dlI.FileName + Settings.unfinishedDlExtension);
                        // The info file is named after the row text plus Settings.fileExtension,
                        // inside Settings.strUserDir.
                        File.Delete(Settings.strUserDir + "\\" + this.lstwDownloads.SelectedItems[0].Text + Settings.fileExtension);
                        this.lstwDownloads.SelectedItems[0].Remove();
                    }
                    break;
                case DialogResult.No:
                    {
                        File.Delete(Settings.strUserDir + "\\" + this.lstwDownloads.SelectedItems[0].Text + Settings.fileExtension);
                        this.lstwDownloads.SelectedItems[0].Remove();
                    }
                    break;
            }

            // After the last row is removed, the stats panel is blanked so it shows no stale
            // download.
            if (lstwDownloads.Items.Count == 0)
            {
                lbldlPath.Text = "";
                lblElapsedTime.Text = "";
                lblEstimatedTime.Text = "";
                lblSpeed.Text = "";
                progBar.Value = 0;


            }
        }

        private void shiftDownloadStateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reuses the double-click toggle. That handler reads only the selection, so the
            // made-up MouseEventArgs has no effect.
            this.lstwDownloads_MouseDoubleClick(sender, new MouseEventArgs(MouseButtons.Right,1,0,0,0));
        }

        private void lowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.changePriority(this.lstwDownloads.SelectedItems[0].Text, Settings.DownloadPriority.Low);
        }

        private void normalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.changePriority(this.lstwDownloads.SelectedItems[0].Text, Settings.DownloadPriority.Normal);
        }

        private void highToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.changePriority(this.lstwDownloads.SelectedItems[0].Text, Settings.DownloadPriority.High);
        }

        private void highestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.changePriority(this.lstwDownloads.SelectedItems[0].Text, Settings.DownloadPriority.Highest);
        }

        /// <summary>
        /// Applies a new priority to the selected row. A Stopped download has it saved into its
        /// info file, a Downloading one is changed live through the pool, and a Finished one gets
        /// only the column text. The Priority column (sub-item 3) is rewritten in every case.
        /// </summary>
        private void changePriority(string file, Settings.DownloadPriority NewPrior)
        {
            DownloadInfo dlI;
            if (this.lstwDownloads.SelectedItems[0].SubItems[2].Text == "Stopped")
            {
                dlI = new DownloadInfo(file, false);
                // The enum's integer value is stored as DownloadSpeedDelay.
                dlI.DownloadSpeedDelay = (int)NewPrior;
                dlI.SaveDownloadInfo();
            }
            else if (this.lstwDownloads.SelectedItems[0].SubItems[2].Text == "Downloading")
            {
                this.dlPool.SetDlPriority(file, NewPrior);
            }

            switch (NewPrior)
            {
                case Settings.DownloadPriority.Low:
                    {
                        lstwDownloads.SelectedItems[0].SubItems[3].Text = "Low";
                    }
                    break;
                case Settings.DownloadPriority.Normal:
                    {
                        lstwDownloads.SelectedItems[0].SubItems[3].Text = "Normal";
                    }
                    break;
                case Settings.DownloadPriority.High:
                    {
                        lstwDownloads.SelectedItems[0].SubItems[3].Text = "High";
                    }
                    break;
                case Settings.DownloadPriority.Highest:
                    {
                        lstwDownloads.SelectedItems[0].SubItems[3].Text = "Highest";
                    }
                    break;
            }


          
        }

        private void ExitWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit(new CancelEventArgs(false));
        }


        /// <summary>
        /// Toggles the window between shown and hidden in the tray. The tray menu item's text is
        /// set to name the next action. When hiding, the taskbar entry is dropped and the window
        /// minimised before it is made invisible.
        /// </summary>
        private void udManagerIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.Visible == false)
            {
                restoreUDManagerToolStripMenuItem.Text = Settings.GetStringResx("UDManager_taskBarIco_cm_shState_hide");
                this.Visible = true;
                ShowInTaskbar = true;
                WindowState = FormWindowState.Normal;
            }
            else
            {
                
                restoreUDManagerToolStripMenuItem.Text = Settings.GetStringResx("UDManager_taskBarIco_cm_shState_show");

                
                ShowInTaskbar = false;
                WindowState = FormWindowState.Minimized;
                this.Visible = false;
               
            }
        }

        /// <summary>
        /// Does the same as udManagerIcon_MouseDoubleClick, from the tray icon's menu.
        /// </summary>
        private void restoreUDManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.Visible == false)
            {
                restoreUDManagerToolStripMenuItem.Text = Settings.GetStringResx("UDManager_taskBarIco_cm_shState_hide");
                this.Visible = true;
                ShowInTaskbar = true;
                WindowState = FormWindowState.Normal;
            }
            else
            {
                restoreUDManagerToolStripMenuItem.Text = Settings.GetStringResx("UDManager_taskBarIco_cm_shState_show");
                ShowInTaskbar = false;
                WindowState = FormWindowState.Minimized;
                this.Visible = false;
                
            }

        }

        /// <summary>
        /// Only a user close is turned into hiding in the tray. Application.Exit, system
        /// shutdown and the close after an aborted start (UDManager_Load) pass through and really
        /// close the window.
        /// </summary>
        private void UDManager_FormClosing(object sender, FormClosingEventArgs e)
        {

            if (e.CloseReason == CloseReason.UserClosing && this.DialogResult != DialogResult.Abort)
            {
                ShowInTaskbar = false;
                // Mono raises no Resize for a handle that ShowInTaskbar has just recreated, so the
                // tray menu's text is set here.
                restoreUDManagerToolStripMenuItem.Text = Settings.GetStringResx("UDManager_taskBarIco_cm_shState_show");
                WindowState = FormWindowState.Minimized;
                // Cancelling keeps the form and its downloads alive; the window is only hidden.
                e.Cancel = true;
                this.Hide();
                udManagerIcon.ShowBalloonTip(5, "UDManager Info", Settings.GetStringResx("UDManager_udToolBarIco"), ToolTipIcon.None);

            }
           
        }

        /// <summary>
        /// Raised when the UI thread ends, after Application.Exit or the last window closing.
        /// </summary>
        private void Application_ThreadExit(object sender, EventArgs e)
        {
            dlPool.CleanPool();
            // A tray icon still shown at the end can leave the process hanging under Mono.
            udManagerIcon.Visible = false;
        }


        /// <summary>
        /// Formats seconds for the time labels. 0 gives "0 s" and 45 gives "45 s". Above 60,
        /// non-zero parts are joined, so 3725 gives "1h, 2m, 5s" and 3600 gives "1h, ". Exactly 60,
        /// or a negative value, gives "", because Seconds is then 0 or negative and the upper
        /// branch needs more than 60.
        /// </summary>
        private string formatedTimeFromSec(int seconds)
        {
            if (seconds == 0)
                return "0 s";
            TimeSpan span = TimeSpan.FromSeconds(seconds);
            string result = "";
            if (span.TotalSeconds > 60)
            {

                if (span.Days > 0)
                    result += span.Days.ToString() + "d, ";
                if (span.Hours > 0)
                    result += span.Hours.ToString() + "h, ";
                if (span.Minutes > 0)
                    result += span.Minutes.ToString() + "m, ";
                if (span.Seconds > 0)
                    result += span.Seconds.ToString() + "s";
            }
            else
            {
                if (span.Seconds > 0)
                    result += span.Seconds.ToString() + " s";
            }
            return result;
        }

        /// <summary>
        /// Returns the index of the first row whose text equals item, or -1 when none does. Callers
        /// index Items with the result directly.
        /// </summary>
        private short indexOfItem(string item)
        {
            for (short i = 0; i < lstwDownloads.Items.Count; i++)
            {
                if (lstwDownloads.Items[i].Text == item)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Reloads every translatable text from the resources. The tray item is set to "hide"
        /// because the window is visible whenever this runs.
        /// </summary>
        private void loadControlsFromResx()
        {
            this.fileToolStripMenuItem.Text = Settings.GetStringResx("UDManager_fileToolStripMenuItem");
            this.addDownloadToolStripMenuItem.Text = Settings.GetStringResx("UDManager_addDownloadToolStripMenuItem");
            this.settingsToolStripMenuItem.Text = Settings.GetStringResx("UDManager_settingsToolStripMenuItem");
            this.exitToolStripMenuItem.Text = Settings.GetStringResx("UDManager_exitToolStripMenuItem");
            this.helpToolStripMenuItem.Text = Settings.GetStringResx("UDManager_helpToolStripMenuItem");
            this.clmFileName.Text = Settings.GetStringResx("UDManager_clmFileName");
            this.clmPercent.Text = Settings.GetStringResx("UDManager_clmPercent");
            this.clmPriority.Text = Settings.GetStringResx("UDManager_clmPriority");
            this.clmStatus.Text = Settings.GetStringResx("UDManager_clmStatus");
            this.tabControl1.TabPages[0].Text = Settings.GetStringResx("UDManager_tabControl1");
            this.label1.Text = Settings.GetStringResx("UDManager_label1");
            this.label2.Text = Settings.GetStringResx("UDManager_label2");
            this.label3.Text = Settings.GetStringResx("UDManager_label3");
            this.label4.Text = Settings.GetStringResx("UDManager_label4");
            this.label5.Text = Settings.GetStringResx("UDManager_label5");
            this.exitIcoToolStripMenuItem.Text = Settings.GetStringResx("UDManager_taskBarIco_cm_exit");
            this.priorityToolStripMenuItem.Text = Settings.GetStringResx("UDManager_lstDl_cm_priority");

            this.deleteToolStripMenuItem.Text = Settings.GetStringResx("UDManager_lstDl_cm_remove");
            this.restoreUDManagerToolStripMenuItem.Text = Settings.GetStringResx("UDManager_taskBarIco_cm_shState_hide");
            
        }

        /// <summary>
        /// The list keeps its width minus 8 and its height minus 178. The tab control is placed 30
        /// px below the list's height; since the list's Top is 27, a 520 px tall window gives a 342
        /// px list and a tab control at 372. Minimising hides the window so that only the tray icon
        /// remains.
        /// </summary>
        private void UDManager_Resize(object sender, EventArgs e)
        {
            lstwDownloads.Width = this.Width - 8;
            lstwDownloads.Height = this.Height - 178;
            tabControl1.Width = this.Width - 8;
            tabControl1.Top = lstwDownloads.Height + 30;

            if (WindowState == FormWindowState.Minimized)
            {
                this.Hide();
                restoreUDManagerToolStripMenuItem.Text = Settings.GetStringResx("UDManager_taskBarIco_cm_shState_show");
            }

        }

        private void UDManager_Load(object sender, EventArgs e)
        {
            // Mono raises Load again each time ShowInTaskbar recreates the window's handle: the
            // window is loaded once, and the list's column headers are laid out again.
            if (fsWatch != null)
            {
                lstwDownloads.BeginUpdate();
                // EndUpdate is posted, so it runs after this Load returns and the recreated handle
                // is in place.
                BeginInvoke(new MethodInvoker(lstwDownloads.EndUpdate));
                return;
            }
            // On the first Load, reads the settings and handles a startup URL. A dialog that is
            // already Abort when constructed ends startup: DialogResult Abort lets
            // UDManager_FormClosing close the window for real, and the tray icon is hidden. After
            // an OK, FillList rebuilds the list from saved info, and the new download is marked
            // Downloading and pooled.
            Settings.initializeVariables();
            if (urlAux != "")
            {
                UDManager_ins aux = new UDManager_ins(this.urlAux);
                if (aux.DialogResult == DialogResult.Abort)
                {
                    this.DialogResult = DialogResult.Abort;
                    udManagerIcon.Visible = false;
                    this.Close();
                    return;
                }
                else
                {
                    if (aux.ShowDialog() == DialogResult.OK)
                    {
                        ListRedeemer.FillList(ref lstwDownloads);
                        lstwDownloads.Items[indexOfItem(aux.dlToAdd)].SubItems[2].Text = "Downloading";
                        this.dlPool.AddtoPool(aux.dlToAdd);
                    }
                }
             }




            // The list is filled here only if the URL step did not fill it already.
            if (lstwDownloads.Items.Count == 0)
            {
                ListRedeemer.FillList(ref lstwDownloads);
                
            }
       
            // Subscribing happens only on the first Load, because later Loads return early;
            // subscribing again would attach each handler twice.
            dlPool.DLFinishedEV += new DownloadPool.DLFinished_delegate(dlPool_DLFinishedEV);
            dlPool.RealTimeDLInfo += new DownloadPool.RealTimeInfo_delegate(dlPool_RealTimeDLInfo);
            Application.ThreadExit += new EventHandler(Application_ThreadExit);

            // Without a resource manager, the designer's English texts stay.
            if (Settings.rm != null)
                loadControlsFromResx();

            fsWatch = new System.IO.FileSystemWatcher(Settings.strUserDir);
            // Raises Created on this window's thread, which shows the dialog and adds the row.
            fsWatch.SynchronizingObject = this;
            fsWatch.Created += new FileSystemEventHandler(fsWatch_Created);
            fsWatch.EnableRaisingEvents = true;
        }

        /// <summary>
        /// A file named Settings.auxUrlFile appearing in the user directory carries a URL on its
        /// first line. The file is read, deleted and offered in the add dialog, and on OK it is
        /// listed and pooled like a manual add. Deleting it first lets a later file with the same
        /// name raise Created again.
        /// </summary>
        void fsWatch_Created(object sender, FileSystemEventArgs e)
        {
            if (e.Name == Settings.auxUrlFile)
            {
                
                // Created can fire as soon as the file exists, so the pause gives the writer time
                // to put the URL in before it is read.
                Thread.Sleep(100);
                StreamReader aux = new StreamReader(Settings.strUserDir + "\\" + Settings.auxUrlFile);
                UDManager_ins auxDlg = new UDManager_ins(aux.ReadLine());
                aux.Close();
                File.Delete(Settings.strUserDir + "\\" + Settings.auxUrlFile);
                if (auxDlg.ShowDialog() == DialogResult.OK)
                {
                    ListRedeemer.AddItemToList(ref lstwDownloads, auxDlg.dlToAdd);
                    lstwDownloads.Items[indexOfItem(auxDlg.dlToAdd)].SubItems[2].Text = "Downloading";
                    this.dlPool.AddtoPool(auxDlg.dlToAdd);
                }
            }
        }
        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Empty means no URL was given at startup.
        /// </summary>
        private string urlAux = "";
        /// <summary>
        /// Created with the window, so the pool exists before Load subscribes to its events.
        /// </summary>
        private DownloadPool dlPool = new DownloadPool();

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About dlg = new About();
            dlg.ShowDialog();
        }

        private void helpContentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // "Deutsch" opens German.chm at its default page; any other language opens
            // UDManager.chm at its table of contents.
            if (Settings.strLanguage == "Deutsch")
                Help.ShowHelp(this.Parent, "German.chm");
            else
                Help.ShowHelp(this.Parent, "UDManager.chm", HelpNavigator.TableOfContents); 

        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposing the container also disposes the context menus and the tray icon created with
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The list's sub-item indexes follow the Columns order (0 name, 1
        /// percent, 2 status, 3 priority, 4 downloaded), which is what the handlers use, even
        /// though DisplayIndex shows Downloaded third. The chart's TimerMode is Disabled, so it
        /// shows only the values pushed through AddValue.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            SpPerfChart.ChartPen avgLinePen = new SpPerfChart.ChartPen();
            SpPerfChart.ChartPen chartLinePen = new SpPerfChart.ChartPen();
            SpPerfChart.ChartPen horizontalGridPen = new SpPerfChart.ChartPen();
            SpPerfChart.ChartPen verticalGridPen = new SpPerfChart.ChartPen();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UDManager));
            this.lstwDownloads = new System.Windows.Forms.ListView();
            this.clmFileName = new System.Windows.Forms.ColumnHeader();
            this.clmPercent = new System.Windows.Forms.ColumnHeader();
            this.clmStatus = new System.Windows.Forms.ColumnHeader();
            this.clmPriority = new System.Windows.Forms.ColumnHeader();
            this.clmDownloaded = new System.Windows.Forms.ColumnHeader();
            this.lstContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.priorityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.normalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.highToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.highestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.lblElapsedTime = new System.Windows.Forms.Label();
            this.lblEstimatedTime = new System.Windows.Forms.Label();
            this.lblSpeed = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lbldlPath = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.progBar = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabGraph = new System.Windows.Forms.TabPage();
            this.perfChartDL = new SpPerfChart.PerfChart();
            this.udManagerIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.udIconToolstrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.restoreUDManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitIcoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addDownloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpContentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.shiftDownloadStateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lstContextMenu.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabGraph.SuspendLayout();
            this.udIconToolstrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstwDownloads
            // 
            this.lstwDownloads.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmFileName,
            this.clmPercent,
            this.clmStatus,
            this.clmPriority,
            this.clmDownloaded});
            this.lstwDownloads.FullRowSelect = true;
            this.lstwDownloads.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstwDownloads.Location = new System.Drawing.Point(0, 27);
            this.lstwDownloads.MultiSelect = false;
            this.lstwDownloads.Name = "lstwDownloads";
            this.lstwDownloads.Size = new System.Drawing.Size(626, 324);
            this.lstwDownloads.TabIndex = 0;
            this.lstwDownloads.UseCompatibleStateImageBehavior = false;
            this.lstwDownloads.View = System.Windows.Forms.View.Details;
            this.lstwDownloads.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstwDownloads_MouseDoubleClick);
            this.lstwDownloads.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstwDownloads_MouseClick);
            this.lstwDownloads.SelectedIndexChanged += new System.EventHandler(this.lstwDownloads_SelectedIndexChanged);
            // 
            // clmFileName
            // 
            this.clmFileName.Text = "FileName";
            this.clmFileName.Width = 200;
            // 
            // clmPercent
            // 
            this.clmPercent.Text = "Progress";
            this.clmPercent.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.clmPercent.Width = 90;
            // 
            // clmStatus
            // 
            this.clmStatus.DisplayIndex = 3;
            this.clmStatus.Text = "Status";
            this.clmStatus.Width = 100;
            // 
            // clmPriority
            // 
            this.clmPriority.DisplayIndex = 4;
            this.clmPriority.Text = "Priority";
            this.clmPriority.Width = 120;
            // 
            // clmDownloaded
            // 
            this.clmDownloaded.DisplayIndex = 2;
            this.clmDownloaded.Text = "Downloaded";
            this.clmDownloaded.Width = 100;
            // 
            // lstContextMenu
            // 
            this.lstContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.priorityToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.shiftDownloadStateToolStripMenuItem});
            this.lstContextMenu.Name = "lstContextMenu";
            this.lstContextMenu.Size = new System.Drawing.Size(156, 92);
            this.lstContextMenu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.lstContextMenu_Closed);
            this.lstContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.lstContextMenu_Opening);
            // 
            // priorityToolStripMenuItem
            // 
            this.priorityToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.priorityToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lowToolStripMenuItem,
            this.normalToolStripMenuItem,
            this.highToolStripMenuItem,
            this.highestToolStripMenuItem});
            this.priorityToolStripMenuItem.Image = global::UDManager.Properties.Resources.Priority;
            this.priorityToolStripMenuItem.Name = "priorityToolStripMenuItem";
            this.priorityToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.priorityToolStripMenuItem.Text = "&Priority";
            this.priorityToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            // 
            // lowToolStripMenuItem
            // 
            this.lowToolStripMenuItem.Name = "lowToolStripMenuItem";
            this.lowToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.lowToolStripMenuItem.Text = "Low";
            this.lowToolStripMenuItem.Click += new System.EventHandler(this.lowToolStripMenuItem_Click);
            // 
            // normalToolStripMenuItem
            // 
            this.normalToolStripMenuItem.Name = "normalToolStripMenuItem";
            this.normalToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.normalToolStripMenuItem.Text = "Normal";
            this.normalToolStripMenuItem.Click += new System.EventHandler(this.normalToolStripMenuItem_Click);
            // 
            // highToolStripMenuItem
            // 
            this.highToolStripMenuItem.Name = "highToolStripMenuItem";
            this.highToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.highToolStripMenuItem.Text = "High";
            this.highToolStripMenuItem.Click += new System.EventHandler(this.highToolStripMenuItem_Click);
            // 
            // highestToolStripMenuItem
            // 
            this.highestToolStripMenuItem.Name = "highestToolStripMenuItem";
            this.highestToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.highestToolStripMenuItem.Text = "Highest";
            this.highestToolStripMenuItem.Click += new System.EventHandler(this.highestToolStripMenuItem_Click);
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(626, 24);
            this.menuStrip.TabIndex = 1;
            this.menuStrip.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addDownloadToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(158, 6);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpContentsToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabGraph);
            this.tabControl1.Location = new System.Drawing.Point(0, 357);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(626, 119);
            this.tabControl1.TabIndex = 2;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.lblElapsedTime);
            this.tabPage1.Controls.Add(this.lblEstimatedTime);
            this.tabPage1.Controls.Add(this.lblSpeed);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.lbldlPath);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.progBar);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(618, 93);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Download Stats";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // lblElapsedTime
            // 
            this.lblElapsedTime.AutoSize = true;
            this.lblElapsedTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblElapsedTime.Location = new System.Drawing.Point(111, 62);
            this.lblElapsedTime.Name = "lblElapsedTime";
            this.lblElapsedTime.Size = new System.Drawing.Size(19, 13);
            this.lblElapsedTime.TabIndex = 9;
            this.lblElapsedTime.Text = "...";
            // 
            // lblEstimatedTime
            // 
            this.lblEstimatedTime.AutoSize = true;
            this.lblEstimatedTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEstimatedTime.Location = new System.Drawing.Point(354, 62);
            this.lblEstimatedTime.Name = "lblEstimatedTime";
            this.lblEstimatedTime.Size = new System.Drawing.Size(19, 13);
            this.lblEstimatedTime.TabIndex = 8;
            this.lblEstimatedTime.Text = "...";
            // 
            // lblSpeed
            // 
            this.lblSpeed.AutoSize = true;
            this.lblSpeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSpeed.Location = new System.Drawing.Point(555, 62);
            this.lblSpeed.Name = "lblSpeed";
            this.lblSpeed.Size = new System.Drawing.Size(19, 13);
            this.lblSpeed.TabIndex = 7;
            this.lblSpeed.Text = "...";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(445, 62);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(111, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Speed :";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbldlPath
            // 
            this.lbldlPath.AutoSize = true;
            this.lbldlPath.Location = new System.Drawing.Point(107, 38);
            this.lbldlPath.Name = "lbldlPath";
            this.lbldlPath.Size = new System.Drawing.Size(16, 13);
            this.lbldlPath.TabIndex = 5;
            this.lbldlPath.Text = "...";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(248, 62);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(106, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Estimated time :";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(17, 62);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(93, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Elapsed time :";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // progBar
            // 
            this.progBar.Location = new System.Drawing.Point(115, 9);
            this.progBar.Name = "progBar";
            this.progBar.Size = new System.Drawing.Size(495, 19);
            this.progBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progBar.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(10, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(103, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "File Progress:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(13, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Download Path:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tabGraph
            // 
            this.tabGraph.Controls.Add(this.perfChartDL);
            this.tabGraph.Location = new System.Drawing.Point(4, 22);
            this.tabGraph.Name = "tabGraph";
            this.tabGraph.Padding = new System.Windows.Forms.Padding(3);
            this.tabGraph.Size = new System.Drawing.Size(618, 93);
            this.tabGraph.TabIndex = 1;
            this.tabGraph.Text = "Graph";
            this.tabGraph.UseVisualStyleBackColor = true;
            // 
            // perfChartDL
            // 
            this.perfChartDL.BackColor = System.Drawing.SystemColors.Control;
            this.perfChartDL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.perfChartDL.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.perfChartDL.Location = new System.Drawing.Point(3, 3);
            this.perfChartDL.Name = "perfChartDL";
            this.perfChartDL.PerfChartStyle.AntiAliasing = true;
            avgLinePen.Color = System.Drawing.Color.Black;
            avgLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            avgLinePen.Width = 1F;
            this.perfChartDL.PerfChartStyle.AvgLinePen = avgLinePen;
            this.perfChartDL.PerfChartStyle.BackgroundColorBottom = System.Drawing.Color.DarkOliveGreen;
            this.perfChartDL.PerfChartStyle.BackgroundColorTop = System.Drawing.Color.YellowGreen;
            chartLinePen.Color = System.Drawing.Color.Gold;
            chartLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            chartLinePen.Width = 2F;
            this.perfChartDL.PerfChartStyle.ChartLinePen = chartLinePen;
            horizontalGridPen.Color = System.Drawing.Color.DarkOliveGreen;
            horizontalGridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            horizontalGridPen.Width = 1F;
            this.perfChartDL.PerfChartStyle.HorizontalGridPen = horizontalGridPen;
            this.perfChartDL.PerfChartStyle.ShowAverageLine = true;
            this.perfChartDL.PerfChartStyle.ShowHorizontalGridLines = true;
            this.perfChartDL.PerfChartStyle.ShowVerticalGridLines = true;
            verticalGridPen.Color = System.Drawing.Color.DarkOliveGreen;
            verticalGridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            verticalGridPen.Width = 1F;
            this.perfChartDL.PerfChartStyle.VerticalGridPen = verticalGridPen;
            this.perfChartDL.ScaleMode = SpPerfChart.ScaleMode.Relative;
            this.perfChartDL.Size = new System.Drawing.Size(612, 87);
            this.perfChartDL.TabIndex = 0;
            this.perfChartDL.TimerInterval = 100;
            this.perfChartDL.TimerMode = SpPerfChart.TimerMode.Disabled;
            // 
            // udManagerIcon
            // 
            this.udManagerIcon.ContextMenuStrip = this.udIconToolstrip;
            this.udManagerIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("udManagerIcon.Icon")));
            this.udManagerIcon.Text = "Ultimate Download Manager ";
            this.udManagerIcon.Visible = true;
            this.udManagerIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.udManagerIcon_MouseDoubleClick);
            // 
            // udIconToolstrip
            // 
            this.udIconToolstrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.restoreUDManagerToolStripMenuItem,
            this.exitIcoToolStripMenuItem});
            this.udIconToolstrip.Name = "udIconToolstrip";
            this.udIconToolstrip.Size = new System.Drawing.Size(166, 48);
            // 
            // restoreUDManagerToolStripMenuItem
            // 
            this.restoreUDManagerToolStripMenuItem.Name = "restoreUDManagerToolStripMenuItem";
            this.restoreUDManagerToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.restoreUDManagerToolStripMenuItem.Text = "Hide UDManager";
            this.restoreUDManagerToolStripMenuItem.Click += new System.EventHandler(this.restoreUDManagerToolStripMenuItem_Click);
            // 
            // exitIcoToolStripMenuItem
            // 
            this.exitIcoToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.exitIcoToolStripMenuItem.Name = "exitIcoToolStripMenuItem";
            this.exitIcoToolStripMenuItem.ShowShortcutKeys = false;
            this.exitIcoToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.exitIcoToolStripMenuItem.Text = "Exit";
            this.exitIcoToolStripMenuItem.Click += new System.EventHandler(this.ExitWindowToolStripMenuItem_Click);
            // 
            // addDownloadToolStripMenuItem
            // 
            this.addDownloadToolStripMenuItem.Image = global::UDManager.Properties.Resources.ok20x202;
            this.addDownloadToolStripMenuItem.Name = "addDownloadToolStripMenuItem";
            this.addDownloadToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.addDownloadToolStripMenuItem.Text = "&Add download...";
            this.addDownloadToolStripMenuItem.Click += new System.EventHandler(this.addDownloadToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Image = global::UDManager.Properties.Resources.Settings;
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.settingsToolStripMenuItem.Text = "&Settings";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = global::UDManager.Properties.Resources.exit32x32;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // helpContentsToolStripMenuItem
            // 
            this.helpContentsToolStripMenuItem.Image = global::UDManager.Properties.Resources.Help;
            this.helpContentsToolStripMenuItem.Name = "helpContentsToolStripMenuItem";
            this.helpContentsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.helpContentsToolStripMenuItem.Text = "Help Contents";
            this.helpContentsToolStripMenuItem.Click += new System.EventHandler(this.helpContentsToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Image = global::UDManager.Properties.Resources.Info;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = global::UDManager.Properties.Resources.remove21x21;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.deleteToolStripMenuItem.Text = "&Remove";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // shiftDownloadStateToolStripMenuItem
            // 
            this.shiftDownloadStateToolStripMenuItem.Image = global::UDManager.Properties.Resources.UDManagerIcon32x32;
            this.shiftDownloadStateToolStripMenuItem.Name = "shiftDownloadStateToolStripMenuItem";
            this.shiftDownloadStateToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.shiftDownloadStateToolStripMenuItem.Text = "&Start Download";
            this.shiftDownloadStateToolStripMenuItem.Click += new System.EventHandler(this.shiftDownloadStateToolStripMenuItem_Click);
            // 
            // UDManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(626, 477);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.lstwDownloads);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.MinimumSize = new System.Drawing.Size(624, 250);
            this.Name = "UDManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ultimate Download Manager 1.0";
            this.Resize += new System.EventHandler(this.UDManager_Resize);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UDManager_FormClosing);
            this.Load += new System.EventHandler(this.UDManager_Load);
            this.lstContextMenu.ResumeLayout(false);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabGraph.ResumeLayout(false);
            this.udIconToolstrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Each row is identified by its text, the file name. Several handlers find rows by
        /// comparing that text.
        /// </summary>
        private System.Windows.Forms.ListView lstwDownloads;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ProgressBar progBar;
        private System.Windows.Forms.ColumnHeader clmFileName;
        private System.Windows.Forms.ColumnHeader clmPercent;
        private System.Windows.Forms.ColumnHeader clmStatus;
        private System.Windows.Forms.ColumnHeader clmPriority;
        private System.Windows.Forms.ToolStripMenuItem addDownloadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.Label lbldlPath;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.Label lblSpeed;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ContextMenuStrip lstContextMenu;
        private System.Windows.Forms.ToolStripMenuItem priorityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem normalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem highToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem highestToolStripMenuItem;
        private System.Windows.Forms.Label lblElapsedTime;
        private System.Windows.Forms.Label lblEstimatedTime;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        /// <summary>
        /// Visible from construction. It is hidden at thread exit and when startup is aborted.
        /// </summary>
        private System.Windows.Forms.NotifyIcon udManagerIcon;
        private System.Windows.Forms.ContextMenuStrip udIconToolstrip;
        private System.Windows.Forms.ToolStripMenuItem exitIcoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem restoreUDManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem shiftDownloadStateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.TabPage tabGraph;
        /// <summary>
        /// Fed only by dlPool_RealTimeDLInfo, with non-zero speeds of the download in focus.
        /// </summary>
        private SpPerfChart.PerfChart perfChartDL;
        private System.Windows.Forms.ToolStripMenuItem helpContentsToolStripMenuItem;
        private System.Windows.Forms.ColumnHeader clmDownloaded;

        #endregion

    }

}
