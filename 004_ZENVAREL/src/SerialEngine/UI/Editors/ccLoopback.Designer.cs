namespace ZENVAREL.SerialEngine.UI.Editors
{
    partial class ccLoopback 
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            DisconnectEvents();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ccLoopback));
            this.panel1 = new System.Windows.Forms.Panel();
            this.bttnRemove = new System.Windows.Forms.Button();
            this.txtName = new System.Windows.Forms.TextBox();
            this.ccConnectButton1 = new ZENVAREL.SerialEngine.UI.Editors.ccConnectButton();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 30);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(430, 3);
            this.panel1.TabIndex = 28;
            // 
            // bttnRemove
            // 
            this.bttnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnRemove.Image = ((System.Drawing.Image)(resources.GetObject("bttnRemove.Image")));
            this.bttnRemove.Location = new System.Drawing.Point(404, 3);
            this.bttnRemove.Name = "bttnRemove";
            this.bttnRemove.Size = new System.Drawing.Size(23, 23);
            this.bttnRemove.TabIndex = 2;
            this.bttnRemove.UseVisualStyleBackColor = true;
            this.bttnRemove.Click += new System.EventHandler(this.bttnRemove_Click);
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(94, 5);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(304, 20);
            this.txtName.TabIndex = 1;
            this.txtName.Text = "Default";
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            // 
            // ccConnectButton1
            // 
            this.ccConnectButton1.Appearance = System.Windows.Forms.Appearance.Button;
            this.ccConnectButton1.AutoCheck = false;
            this.ccConnectButton1.AutoSize = true;
            this.ccConnectButton1.Enabled = false;
            this.ccConnectButton1.Image = ((System.Drawing.Image)(resources.GetObject("ccConnectButton1.Image")));
            this.ccConnectButton1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ccConnectButton1.Location = new System.Drawing.Point(3, 4);
            this.ccConnectButton1.Margin = new System.Windows.Forms.Padding(0);
            this.ccConnectButton1.Name = "ccConnectButton1";
            this.ccConnectButton1.Size = new System.Drawing.Size(73, 23);
            this.ccConnectButton1.Source = null;
            this.ccConnectButton1.TabIndex = 0;
            this.ccConnectButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ccConnectButton1.UseVisualStyleBackColor = true;
            // 
            // ccLoopback
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ccConnectButton1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.bttnRemove);
            this.Controls.Add(this.txtName);
            this.Name = "ccLoopback";
            this.Size = new System.Drawing.Size(430, 33);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bttnRemove;
        private System.Windows.Forms.TextBox txtName;
        private ccConnectButton ccConnectButton1;
    }
}
