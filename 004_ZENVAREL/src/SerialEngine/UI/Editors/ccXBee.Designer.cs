namespace ZENVAREL.SerialEngine.UI.Editors
{
    partial class ccXBee
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose ();
            base.Dispose (disposing);
        }

        private void InitializeComponent ()
        {
            RS232PortName rs232PortName1 = new RS232PortName ();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (ccXBee));
            this.txtName = new System.Windows.Forms.TextBox ();
            this.bttnRemove = new System.Windows.Forms.Button ();
            this.cbBaudRate = new System.Windows.Forms.ComboBox ();
            this.bttnReset = new System.Windows.Forms.Button ();
            this.bttnAdvanced = new System.Windows.Forms.Button ();
            this.panel1 = new System.Windows.Forms.Panel ();
            this.cbAddresses = new System.Windows.Forms.ComboBox ();
            this.pictureBox1 = new System.Windows.Forms.PictureBox ();
            this.ccPort = new ccPortCombo ();
            this.label1 = new System.Windows.Forms.Label ();
            this.bttnNodeDiscovery = new System.Windows.Forms.Button ();
            this.ccConnectButton1 = new ccConnectButton ();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit ();
            this.SuspendLayout ();
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point (3, 7);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size (180, 20);
            this.txtName.TabIndex = 0;
            this.txtName.Text = "Default";
            this.txtName.TextChanged += new System.EventHandler (this.txtName_TextChanged);
            // 
            // bttnRemove
            // 
            this.bttnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnRemove.Image = global::ZENVAREL.SerialEngine.UI.Properties.Resources.Remove;
            this.bttnRemove.Location = new System.Drawing.Point (408, 5);
            this.bttnRemove.Name = "bttnRemove";
            this.bttnRemove.Size = new System.Drawing.Size (23, 23);
            this.bttnRemove.TabIndex = 3;
            this.bttnRemove.UseVisualStyleBackColor = true;
            this.bttnRemove.Click += new System.EventHandler (this.bttnRemove_Click);
            // 
            // cbBaudRate
            // 
            this.cbBaudRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBaudRate.FormattingEnabled = true;
            this.cbBaudRate.Location = new System.Drawing.Point (297, 7);
            this.cbBaudRate.Name = "cbBaudRate";
            this.cbBaudRate.Size = new System.Drawing.Size (102, 21);
            this.cbBaudRate.TabIndex = 2;
            this.cbBaudRate.SelectionChangeCommitted += new System.EventHandler (this.cbBaudRate_SelectionChangeCommitted);
            // 
            // bttnReset
            // 
            this.bttnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnReset.Location = new System.Drawing.Point (324, 61);
            this.bttnReset.Name = "bttnReset";
            this.bttnReset.Size = new System.Drawing.Size (75, 23);
            this.bttnReset.TabIndex = 9;
            this.bttnReset.Text = "Reset";
            this.bttnReset.UseVisualStyleBackColor = true;
            this.bttnReset.Click += new System.EventHandler (this.bttnReset_Click);
            // 
            // bttnAdvanced
            // 
            this.bttnAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnAdvanced.Location = new System.Drawing.Point (243, 61);
            this.bttnAdvanced.Name = "bttnAdvanced";
            this.bttnAdvanced.Size = new System.Drawing.Size (75, 23);
            this.bttnAdvanced.TabIndex = 8;
            this.bttnAdvanced.Text = "Advanced";
            this.bttnAdvanced.UseVisualStyleBackColor = true;
            this.bttnAdvanced.Click += new System.EventHandler (this.bttnAdvanced_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point (0, 87);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size (434, 3);
            this.panel1.TabIndex = 28;
            // 
            // cbAddresses
            // 
            this.cbAddresses.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbAddresses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAddresses.FormattingEnabled = true;
            this.cbAddresses.Location = new System.Drawing.Point (189, 34);
            this.cbAddresses.Name = "cbAddresses";
            this.cbAddresses.Size = new System.Drawing.Size (210, 21);
            this.cbAddresses.TabIndex = 6;
            this.cbAddresses.SelectedIndexChanged += new System.EventHandler (this.cbAddresses_SelectedIndexChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = global::ZENVAREL.SerialEngine.UI.Properties.Resources.USBConnection;
            this.pictureBox1.Location = new System.Drawing.Point (405, 53);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size (30, 30);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 34;
            this.pictureBox1.TabStop = false;
            // 
            // ccPort
            // 
            this.ccPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ccPort.Location = new System.Drawing.Point (189, 7);
            this.ccPort.MaximumSize = new System.Drawing.Size (200, 21);
            this.ccPort.MinimumSize = new System.Drawing.Size (0, 21);
            this.ccPort.Name = "ccPort";
            this.ccPort.SelectedPort = rs232PortName1;
            this.ccPort.Size = new System.Drawing.Size (102, 21);
            this.ccPort.TabIndex = 1;
            this.ccPort.SelectionChangeCommitted += new System.EventHandler<PortEventArgs> (this.ccPort_SelectionChangeCommitted);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point (82, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size (101, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Destination Address";
            // 
            // bttnNodeDiscovery
            // 
            this.bttnNodeDiscovery.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bttnNodeDiscovery.Location = new System.Drawing.Point (3, 32);
            this.bttnNodeDiscovery.Name = "bttnNodeDiscovery";
            this.bttnNodeDiscovery.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bttnNodeDiscovery.Size = new System.Drawing.Size (73, 25);
            this.bttnNodeDiscovery.TabIndex = 4;
            this.bttnNodeDiscovery.Text = "Node Disc.";
            this.bttnNodeDiscovery.UseVisualStyleBackColor = true;
            this.bttnNodeDiscovery.Click += new System.EventHandler (this.bttnNodeDiscovery_Click);
            // 
            // ccConnectButton1
            // 
            this.ccConnectButton1.Appearance = System.Windows.Forms.Appearance.Button;
            this.ccConnectButton1.AutoCheck = false;
            this.ccConnectButton1.AutoSize = true;
            this.ccConnectButton1.Enabled = false;
            this.ccConnectButton1.Image = ((System.Drawing.Image)(resources.GetObject ("ccConnectButton1.Image")));
            this.ccConnectButton1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ccConnectButton1.Location = new System.Drawing.Point (3, 60);
            this.ccConnectButton1.Margin = new System.Windows.Forms.Padding (0);
            this.ccConnectButton1.Name = "ccConnectButton1";
            this.ccConnectButton1.Size = new System.Drawing.Size (73, 23);
            this.ccConnectButton1.Source = null;
            this.ccConnectButton1.TabIndex = 7;
            this.ccConnectButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ccConnectButton1.UseVisualStyleBackColor = true;
            // 
            // ccXBee
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add (this.ccConnectButton1);
            this.Controls.Add (this.bttnNodeDiscovery);
            this.Controls.Add (this.label1);
            this.Controls.Add (this.pictureBox1);
            this.Controls.Add (this.cbAddresses);
            this.Controls.Add (this.panel1);
            this.Controls.Add (this.bttnAdvanced);
            this.Controls.Add (this.ccPort);
            this.Controls.Add (this.bttnReset);
            this.Controls.Add (this.cbBaudRate);
            this.Controls.Add (this.bttnRemove);
            this.Controls.Add (this.txtName);
            this.MinimumSize = new System.Drawing.Size (380, 0);
            this.Name = "ccXBee";
            this.Size = new System.Drawing.Size (434, 90);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit ();
            this.ResumeLayout (false);
            this.PerformLayout ();
        }

        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Button bttnRemove;
        private System.Windows.Forms.ComboBox cbBaudRate;
        private System.Windows.Forms.Button bttnReset;
        private ccPortCombo ccPort;
        private System.Windows.Forms.Button bttnAdvanced;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox cbAddresses;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button bttnNodeDiscovery;
        private ccConnectButton ccConnectButton1;
    }
}
