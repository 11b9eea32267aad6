/*
 * Settings dialog that edits the download folder, the temp folder, the interface language and
 * browser context-menu integration. On load it copies the values from Settings into the controls
 * and localizes the captions. Ticking the checkbox or changing the language writes or deletes
 * registry keys at once, while the folders and language reach Settings only when Ok calls
 * saveSettings. Cancel just closes, so registry edits already made are kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;

namespace UDManager
{
    public class UdManager_settings : System.Windows.Forms.Form
    {
        /// <summary>
        /// Name of the per-user MenuExt subkey. It is assigned only in
        /// cckIEIntegration_CheckedChanged, from the UDManager_mess4 value of en, ro or de for the
        /// selected language.
        /// </summary>
        private string DisplayContext;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtDownloadLocation;
        private System.Windows.Forms.Button btBrowseDl;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtTempFileLocat;
        private System.Windows.Forms.Button btBrowseTemp;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.CheckBox cckIEIntegration;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// Subkey name under Extensions in HKLM, used by the integration check, the write and the
        /// delete.
        /// </summary>
        string GUID = "{AEF9B8DB-0DEF-4c0b-8209-661C9E82B8C3}";
        
        public UdManager_settings()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Order matters here: the language is selected before Checked is set. Setting Checked to
        /// true raises CheckedChanged, which reads cmbxLanguage.SelectedItem. Selecting the
        /// language first leaves the checkbox unchecked, so the combo's handler does nothing at
        /// that point.
        /// </summary>
        private void UdManager_settings_Load(object sender, EventArgs e)
        {
            // A language other than these three leaves the combo with no selection.
            switch (Settings.strLanguage) 
            {
                case "English":
                    cmbxLanguage.SelectedIndex = 0;
                    break;
                case "Romana":
                    cmbxLanguage.SelectedIndex = 1;
                    break;
                case "Deutsch":
                    cmbxLanguage.SelectedIndex = 2;
                    break;
            }

            txtDownloadLocation.Text = Settings.strDlFolder;
            txtTempFileLocat.Text = Settings.strTempFolder;
            cckIEIntegration.Checked = determineIfIEIntegrated();
            loadControlsFromResx();

        }
        void loadControlsFromResx() 
        {
            tabControl1.TabPages[0].Text = Settings.GetStringResx("UdManager_settings_tabControl1");
            label1.Text = Settings.GetStringResx("UdManager_settings_label1");
            label2.Text = Settings.GetStringResx("UdManager_settings_label2");
            label3.Text = Settings.GetStringResx("UdManager_settings_label3");
            cckIEIntegration.Text = Settings.GetStringResx("UdManager_settings_cckIEIntegration");
            btBrowseDl.Text = Settings.GetStringResx("UdManager_settings_btBrowse");
            btBrowseTemp.Text = Settings.GetStringResx("UdManager_settings_btBrowse");
            this.Text = Settings.GetStringResx("UDM_SettingsDlgTitle"); 
            btCancel.Text = Settings.GetStringResx("UDManager_ins_btCancel");
        }
        /// <summary>
        /// Reports integration only when both the HKLM extension key and the HKCU menu key named by
        /// DisplayContext can be opened.
        /// </summary>
        bool determineIfIEIntegrated()
        {
            // Integrated when both keys exist, whatever values they hold. OpenSubKey, not
            // GetValue, which under Mono returns its default for a missing key too.
            if (Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer\Extensions\" + GUID) == null || Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\MenuExt\" + DisplayContext) == null) {
                return false;
            }
            return true;
        }
        private void cckIEIntegration_CheckedChanged(object sender, EventArgs e)
        {
            // Integration is written only when the box is checked and a download folder is set.
            // Checking it with an empty folder takes the else branch and removes the keys.
            if (cckIEIntegration.Checked && txtDownloadLocation.Text != "")
            {
                // Example: with "Deutsch" selected, the HKCU key becomes MenuExt\ plus
                // de.UDManager_mess4, and its default value points to udmanager.htm in the startup
                // folder.
                switch (cmbxLanguage.SelectedItem.ToString())
                {
                    case "English":
                        DisplayContext = en.UDManager_mess4;
                        break;
                    case "Romana":
                        DisplayContext = ro.UDManager_mess4;
                        break;
                    case "Deutsch":
                        DisplayContext = de.UDManager_mess4;
                        break;
                }

                // Registry.SetValue creates each key if it is missing.
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\MenuExt\" + DisplayContext, "", System.Windows.Forms.Application.StartupPath + "\\udmanager.htm");
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\MenuExt\" + DisplayContext, "Contexts", 34);
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Internet Explorer\Extensions\" + GUID, "CLSID", "{1FBA04EE-3024-11d2-8F1F-0000F87ABD16}");
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Internet Explorer\Extensions\" + GUID, "MenuText", "Ultimate Download Manager");
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Internet Explorer\Extensions\" + GUID, "MenuStatusBar", "Starts Ultimate Download Manager");
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Internet Explorer\Extensions\" + GUID, "Exec", System.Windows.Forms.Application.StartupPath + "\\UDManager.exe");
            }
            else
            {
                // All three language variants are deleted because the key may have been written
                // under any earlier language. The false argument means a missing key is skipped
                // without an exception.
                Registry.CurrentUser.DeleteSubKey(@"Software\Microsoft\Internet Explorer\MenuExt\"+ ro.UDManager_mess4, false);
                Registry.CurrentUser.DeleteSubKey(@"Software\Microsoft\Internet Explorer\MenuExt\" + en.UDManager_mess4, false);
                Registry.CurrentUser.DeleteSubKey(@"Software\Microsoft\Internet Explorer\MenuExt\" + de.UDManager_mess4, false);
                Registry.LocalMachine.DeleteSubKey(@"Software\Microsoft\Internet Explorer\Extensions\" + GUID, false);
            }
        }
        private void btOk_Click(object sender, EventArgs e)
        {
            // Only here do the folder and language choices reach Settings.
            Settings.strDlFolder = txtDownloadLocation.Text;
            Settings.strTempFolder = txtTempFileLocat.Text;
            Settings.strLanguage = cmbxLanguage.SelectedItem.ToString();
            Settings.saveSettings();
            this.Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btBrowseTemp_Click(object sender, EventArgs e)
        {
            // Both browse buttons share one dialog, so SelectedPath from the last pick is where
            // the next dialog starts. The text boxes are read-only, so these dialogs are the only
            // way to change the paths.
            folderBrowserDialog1.Description = Settings.GetStringResx("UdManager_settings_TempBrowseCapt");
            if(folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                txtTempFileLocat.Text = folderBrowserDialog1.SelectedPath;
        }

        private void btBrowseDl_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.Description = Settings.GetStringResx("UdManager_settings_DlBrowseCapt");
            if(folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                txtDownloadLocation.Text = folderBrowserDialog1.SelectedPath;
        }

        /// <summary>
        /// Re-keys the menu entry for the new language: all old variants are removed, then the
        /// checked handler is run again to write the key under the new DisplayContext.
        /// </summary>
        private void cmbxLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cckIEIntegration.Checked && txtDownloadLocation.Text != "")
            {
                Registry.CurrentUser.DeleteSubKey(@"Software\Microsoft\Internet Explorer\MenuExt\" + ro.UDManager_mess4, false);
                Registry.CurrentUser.DeleteSubKey(@"Software\Microsoft\Internet Explorer\MenuExt\" + en.UDManager_mess4, false);
                Registry.CurrentUser.DeleteSubKey(@"Software\Microsoft\Internet Explorer\MenuExt\" + de.UDManager_mess4, false);

                cckIEIntegration_CheckedChanged(sender, e);
            }
        }
        /// <summary>
        /// Clean up any resources being used.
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
        /// Designer layout. The combo items are added in the same order as the indices 0 to 2 that
        /// the Load switch assigns. The Load, CheckedChanged and SelectedIndexChanged handlers are
        /// attached at the end of each control's block.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtDownloadLocation = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtTempFileLocat = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.cmbxLanguage = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cckIEIntegration = new System.Windows.Forms.CheckBox();
            this.btBrowseTemp = new System.Windows.Forms.Button();
            this.btBrowseDl = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(133, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Default download location:";
            // 
            // txtDownloadLocation
            // 
            this.txtDownloadLocation.Location = new System.Drawing.Point(6, 33);
            this.txtDownloadLocation.Name = "txtDownloadLocation";
            this.txtDownloadLocation.ReadOnly = true;
            this.txtDownloadLocation.Size = new System.Drawing.Size(440, 20);
            this.txtDownloadLocation.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(126, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Default temp file location:";
            // 
            // txtTempFileLocat
            // 
            this.txtTempFileLocat.Location = new System.Drawing.Point(6, 81);
            this.txtTempFileLocat.Name = "txtTempFileLocat";
            this.txtTempFileLocat.ReadOnly = true;
            this.txtTempFileLocat.Size = new System.Drawing.Size(440, 20);
            this.txtTempFileLocat.TabIndex = 4;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(1, 2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(577, 166);
            this.tabControl1.TabIndex = 6;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.cmbxLanguage);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.cckIEIntegration);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.btBrowseTemp);
            this.tabPage1.Controls.Add(this.txtDownloadLocation);
            this.tabPage1.Controls.Add(this.txtTempFileLocat);
            this.tabPage1.Controls.Add(this.btBrowseDl);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(569, 140);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "General";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // cmbxLanguage
            // 
            this.cmbxLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbxLanguage.FormattingEnabled = true;
            this.cmbxLanguage.Items.AddRange(new object[] {
            "English",
            "Romana",
            "Deutsch"});
            this.cmbxLanguage.Location = new System.Drawing.Point(463, 115);
            this.cmbxLanguage.Name = "cmbxLanguage";
            this.cmbxLanguage.Size = new System.Drawing.Size(100, 21);
            this.cmbxLanguage.TabIndex = 8;
            this.cmbxLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbxLanguage_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(333, 118);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(129, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Prefered language:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cckIEIntegration
            // 
            this.cckIEIntegration.AutoSize = true;
            this.cckIEIntegration.Location = new System.Drawing.Point(10, 119);
            this.cckIEIntegration.Name = "cckIEIntegration";
            this.cckIEIntegration.Size = new System.Drawing.Size(147, 17);
            this.cckIEIntegration.TabIndex = 6;
            this.cckIEIntegration.Text = "Integrate into Microsoft IE";
            this.cckIEIntegration.UseVisualStyleBackColor = true;
            this.cckIEIntegration.CheckedChanged += new System.EventHandler(this.cckIEIntegration_CheckedChanged);
            // 
            // btBrowseTemp
            // 
            this.btBrowseTemp.FlatAppearance.BorderSize = 0;
            this.btBrowseTemp.Image = global::UDManager.Properties.Resources.folder16x16;
            this.btBrowseTemp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btBrowseTemp.Location = new System.Drawing.Point(452, 81);
            this.btBrowseTemp.Name = "btBrowseTemp";
            this.btBrowseTemp.Size = new System.Drawing.Size(111, 20);
            this.btBrowseTemp.TabIndex = 5;
            this.btBrowseTemp.Text = "&Browse";
            this.btBrowseTemp.UseVisualStyleBackColor = true;
            this.btBrowseTemp.Click += new System.EventHandler(this.btBrowseTemp_Click);
            // 
            // btBrowseDl
            // 
            this.btBrowseDl.FlatAppearance.BorderSize = 0;
            this.btBrowseDl.Image = global::UDManager.Properties.Resources.folder16x161;
            this.btBrowseDl.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btBrowseDl.Location = new System.Drawing.Point(452, 33);
            this.btBrowseDl.Name = "btBrowseDl";
            this.btBrowseDl.Size = new System.Drawing.Size(111, 20);
            this.btBrowseDl.TabIndex = 2;
            this.btBrowseDl.Text = "&Browse";
            this.btBrowseDl.UseVisualStyleBackColor = true;
            this.btBrowseDl.Click += new System.EventHandler(this.btBrowseDl_Click);
            // 
            // btCancel
            // 
            this.btCancel.FlatAppearance.BorderSize = 0;
            this.btCancel.Image = global::UDManager.Properties.Resources.exit32x32;
            this.btCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btCancel.Location = new System.Drawing.Point(11, 181);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(96, 35);
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "&Cancel";
            this.btCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOk
            // 
            this.btOk.FlatAppearance.BorderSize = 0;
            this.btOk.Image = global::UDManager.Properties.Resources.ok20x20;
            this.btOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btOk.Location = new System.Drawing.Point(484, 181);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(84, 35);
            this.btOk.TabIndex = 7;
            this.btOk.Text = "&Ok";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // UdManager_settings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 222);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "UdManager_settings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "UDManager Settings";
            this.Load += new System.EventHandler(this.UdManager_settings_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Declared after the other controls but created in InitializeComponent like the rest.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbxLanguage;
        private System.Windows.Forms.Label label3;
    }
}
