/*
 * Collects an address and a target folder for a new download, with the folder prefilled from
 * Settings. The second constructor takes an address handed to the program and checks it before the
 * dialog is shown. On Insert, the DownloadFile constructor does all the work with the server and
 * on disk. Only when it returns is dlToAdd set and DialogResult made OK, which ends the modal
 * dialog. Cancel and a refused address both leave dlToAdd null.
 */
using System;
using System.Windows.Forms;

namespace UDManager
{
    /// <summary>
    /// The add-download dialog. On OK, dlToAdd holds the new download's name, its state file's
    /// name, which the main window lists and hands to the pool.
    /// </summary>
    public class UDManager_ins : System.Windows.Forms.Form
    {
        /// <summary>
        /// Null until Insert succeeds, so it only means something together with DialogResult OK.
        /// </summary>
        public string dlToAdd;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtAddress;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtFolder;
        private System.Windows.Forms.Button btBrowse;
        private System.Windows.Forms.Button btInsert;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;

        public UDManager_ins()
        {
            InitializeComponent();
            // The download folder is only the starting value; the user may type or browse to
            // another one for this download.
            txtFolder.Text = Settings.strDlFolder;
            loadControlsFromResx();
        }

        /// <summary>
        /// An address that cannot be a download (not an absolute http address) is reported, and
        /// DialogResult is Abort before the dialog is shown.
        /// </summary>
        public UDManager_ins(string address) : this()
        {
            txtAddress.Text = address;
            Uri uri;
            // TryCreate rejects relative or malformed text. An https or ftp address parses but
            // fails the scheme test, because only plain http passes. For example, "not-an-address"
            // has no scheme, so it is reported.
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri) || uri.Scheme != Uri.UriSchemeHttp)
            {
                MessageBox.Show(Settings.GetStringResx("UDManager_ins_mes1") + "\r\n" + address, Settings.GetStringResx("UDManager_ins_mes3_capt"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = DialogResult.Abort;
            }
        }

        void loadControlsFromResx()
        {
            this.Text = Settings.GetStringResx("UDManager_ins_text");
            // The label uses the same resource as the prefix of the bad-address message in the
            // constructor, so changing that resource changes both.
            label1.Text = Settings.GetStringResx("UDManager_ins_mes1");
            label2.Text = Settings.GetStringResx("UDManager_ins_label2");
            btBrowse.Text = Settings.GetStringResx("UDManager_ins_btBrowse");
            btInsert.Text = Settings.GetStringResx("UDManager_ins_btInsert");
            btCancel.Text = Settings.GetStringResx("UDManager_ins_btCancel");
            folderBrowserDialog1.Description = Settings.GetStringResx("UDManager_ins_folderBrowserDialog1");
        }

        /// <summary>
        /// Creating the DownloadFile asks the server for the size and resume support, settles a
        /// name already in use and writes the state file. A failure leaves the dialog open.
        /// </summary>
        private void btInsert_Click(object sender, EventArgs e)
        {
            // Only an empty text is caught here; anything else, including whitespace, goes on to
            // DownloadFile.
            if (txtFolder.Text == "")
            {
                MessageBox.Show(Settings.GetStringResx("UDManager_ins_mes2_bod"), Settings.GetStringResx("UDManager_ins_mes2_capt"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            try
            {
                // new Uri throws on an empty or relative address, and the catch below reports that
                // like any other failure. Every new download starts at Normal priority.
                DownloadFile dlFile = new DownloadFile(new Uri(txtAddress.Text), Settings.DownloadPriority.Normal, txtFolder.Text);
                // The name may differ from the last part of the address when that name is already
                // taken, for example d(2).bin.
                dlToAdd = dlFile.FileDownloadInfo.FileName;
                // On a modal dialog, setting DialogResult closes it and returns OK from
                // ShowDialog.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // The exception's own message is shown, not a resource string, so it is not
                // localized here.
                MessageBox.Show(ex.Message, Settings.GetStringResx("UDManager_ins_mes3_capt"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btBrowse_Click(object sender, EventArgs e)
        {
            // A cancelled browse keeps the folder already typed.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                txtFolder.Text = folderBrowserDialog1.SelectedPath;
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
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtAddress = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.btBrowse = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.btCancel = new System.Windows.Forms.Button();
            this.btInsert = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Link to download:";
            // 
            // txtAddress
            // 
            this.txtAddress.Location = new System.Drawing.Point(11, 28);
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Size = new System.Drawing.Size(552, 20);
            this.txtAddress.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Folder:";
            // 
            // txtFolder
            // 
            this.txtFolder.Location = new System.Drawing.Point(11, 76);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Size = new System.Drawing.Size(435, 20);
            this.txtFolder.TabIndex = 3;
            // 
            // btBrowse
            // 
            this.btBrowse.FlatAppearance.BorderSize = 0;
            this.btBrowse.Image = global::UDManager.Properties.Resources.folder16x16;
            this.btBrowse.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btBrowse.Location = new System.Drawing.Point(452, 76);
            this.btBrowse.Name = "btBrowse";
            this.btBrowse.Size = new System.Drawing.Size(111, 20);
            this.btBrowse.TabIndex = 4;
            this.btBrowse.Text = "&Browse";
            this.btBrowse.UseVisualStyleBackColor = true;
            this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
            // 
            // btCancel
            // 
            this.btCancel.FlatAppearance.BorderSize = 0;
            this.btCancel.Image = global::UDManager.Properties.Resources.exit32x32;
            this.btCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btCancel.Location = new System.Drawing.Point(11, 112);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(96, 35);
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "&Cancel";
            this.btCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btInsert
            // 
            this.btInsert.FlatAppearance.BorderSize = 0;
            this.btInsert.Image = global::UDManager.Properties.Resources.ok20x20;
            this.btInsert.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btInsert.Location = new System.Drawing.Point(467, 112);
            this.btInsert.Name = "btInsert";
            this.btInsert.Size = new System.Drawing.Size(96, 35);
            this.btInsert.TabIndex = 5;
            this.btInsert.Text = "&Insert";
            this.btInsert.UseVisualStyleBackColor = true;
            this.btInsert.Click += new System.EventHandler(this.btInsert_Click);
            // 
            // UDManager_ins
            // 
            this.AcceptButton = this.btInsert;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(575, 157);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtAddress);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtFolder);
            this.Controls.Add(this.btBrowse);
            this.Controls.Add(this.btInsert);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "UDManager_ins";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "UDManager - add download";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
