namespace ZENVAREL.SerialEngine.UI.Editors {
    partial class ccSerialSourcePanel {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            RS232PortName rs232PortName1 = new RS232PortName();
            this.chkConnect = new System.Windows.Forms.CheckBox();
            this.ccPort = new ccPortCombo();
            this.lblSourceName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pnlSeparator
            // 
            this.pnlSeparator.Location = new System.Drawing.Point(197, 0);
            // 
            // chkConnect
            // 
            this.chkConnect.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkConnect.AutoCheck = false;
            this.chkConnect.AutoSize = true;
            this.chkConnect.Checked = true;
            this.chkConnect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkConnect.FlatAppearance.BorderSize = 0;
            this.chkConnect.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            this.chkConnect.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.chkConnect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkConnect.Image = ZENVAREL.SerialEngine.UI.Properties.Resources.Labelled_Connected;
            this.chkConnect.Location = new System.Drawing.Point(-4, 0);
            this.chkConnect.Margin = new System.Windows.Forms.Padding(0);
            this.chkConnect.Name = "chkConnect";
            this.chkConnect.Size = new System.Drawing.Size(54, 38);
            this.chkConnect.TabIndex = 1;
            this.chkConnect.UseVisualStyleBackColor = true;
            this.chkConnect.Click += new System.EventHandler(this.chkConnect_Click);
            // 
            // ccPort
            // 
            this.ccPort.Location = new System.Drawing.Point(53, 17);
            this.ccPort.MaximumSize = new System.Drawing.Size(200, 21);
            this.ccPort.MinimumSize = new System.Drawing.Size(0, 21);
            this.ccPort.Name = "ccPort";
            this.ccPort.SelectedPort = rs232PortName1;
            this.ccPort.Size = new System.Drawing.Size(138, 21);
            this.ccPort.TabIndex = 2;
            this.ccPort.SelectedPortChanged += new System.EventHandler<PortEventArgs>(this.ccPort_SelectedPortChanged);
            // 
            // lblSourceName
            // 
            this.lblSourceName.AutoSize = true;
            this.lblSourceName.BackColor = System.Drawing.SystemColors.Control;
            this.lblSourceName.Location = new System.Drawing.Point(56, 0);
            this.lblSourceName.Name = "lblSourceName";
            this.lblSourceName.Size = new System.Drawing.Size(87, 13);
            this.lblSourceName.TabIndex = 3;
            this.lblSourceName.Text = "My Serial Device";
            // 
            // ccSerialSourcePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSourceName);
            this.Controls.Add(this.ccPort);
            this.Controls.Add(this.chkConnect);
            this.Name = "ccSerialSourcePanel";
            this.Size = new System.Drawing.Size(200, 41);
            this.Controls.SetChildIndex(this.chkConnect, 0);
            this.Controls.SetChildIndex(this.ccPort, 0);
            this.Controls.SetChildIndex(this.lblSourceName, 0);
            this.Controls.SetChildIndex(this.pnlSeparator, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkConnect;
        private ccPortCombo ccPort;
        private System.Windows.Forms.Label lblSourceName;
    }
}
