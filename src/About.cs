/*
 * Shows a fixed-size tool window with the program icon, a label filled at run time and an Ok
 * button that closes the window, which is also the accept button.
 */
using System;
using System.Windows.Forms;

namespace UDManager
{
    /// <summary>
    /// Help > About: the program's name and version.
    /// </summary>
    public class About : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox picIcon;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Button btOk;

        public About()
        {
            InitializeComponent();
            // The localized title overwrites the fixed text that InitializeComponent sets, so this
            // line must come after that call.
            this.Text = Settings.GetStringResx("UDManager_AboutTitle");
            // Name and version come from the assembly's product attributes, giving for example
            // "UDManager 1.0".
            lblProduct.Text = Application.ProductName + " " + Application.ProductVersion;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            this.Close();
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
            this.picIcon = new System.Windows.Forms.PictureBox();
            this.lblProduct = new System.Windows.Forms.Label();
            this.btOk = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // picIcon
            // 
            this.picIcon.Image = global::UDManager.Properties.Resources.UDManagerIcon32x32;
            this.picIcon.Location = new System.Drawing.Point(12, 12);
            this.picIcon.Name = "picIcon";
            this.picIcon.Size = new System.Drawing.Size(32, 32);
            this.picIcon.TabIndex = 0;
            this.picIcon.TabStop = false;
            // 
            // lblProduct
            // 
            this.lblProduct.AutoSize = true;
            this.lblProduct.Location = new System.Drawing.Point(56, 21);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(200, 13);
            this.lblProduct.TabIndex = 1;
            // 
            // btOk
            // 
            this.btOk.FlatAppearance.BorderSize = 0;
            this.btOk.Image = global::UDManager.Properties.Resources.ok20x20;
            this.btOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btOk.Location = new System.Drawing.Point(172, 56);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(84, 35);
            this.btOk.TabIndex = 2;
            this.btOk.Text = "&Ok";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // About
            // 
            this.AcceptButton = this.btOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(268, 101);
            this.Controls.Add(this.picIcon);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.btOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "UDManager about";
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
