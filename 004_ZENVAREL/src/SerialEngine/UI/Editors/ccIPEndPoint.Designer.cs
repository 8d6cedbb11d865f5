namespace ZENVAREL.SerialEngine.UI.Editors
{
    partial class ccIPEndPoint
    {
        private System.ComponentModel.IContainer components = null;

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
            this.ipDestination = new IPAddressControlLib.IPAddressControl();
            this.numDestinationPort = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.bttnBroadcast = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numDestinationPort)).BeginInit();
            this.SuspendLayout();
            // 
            // ipDestination
            // 
            this.ipDestination.AllowInternalTab = true;
            this.ipDestination.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ipDestination.AutoHeight = true;
            this.ipDestination.BackColor = System.Drawing.SystemColors.Window;
            this.ipDestination.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipDestination.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.ipDestination.Location = new System.Drawing.Point(49, 0);
            this.ipDestination.MinimumSize = new System.Drawing.Size(87, 20);
            this.ipDestination.Name = "ipDestination";
            this.ipDestination.ReadOnly = false;
            this.ipDestination.Size = new System.Drawing.Size(87, 20);
            this.ipDestination.TabIndex = 0;
            this.ipDestination.Text = "...";
            this.ipDestination.Validated += new System.EventHandler(this.ipDestination_Validated);
            // 
            // numDestinationPort
            // 
            this.numDestinationPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numDestinationPort.Location = new System.Drawing.Point(158, 0);
            this.numDestinationPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numDestinationPort.Name = "numDestinationPort";
            this.numDestinationPort.Size = new System.Drawing.Size(66, 20);
            this.numDestinationPort.TabIndex = 2;
            this.numDestinationPort.Value = new decimal(new int[] { 8888, 0, 0, 0 });
            this.numDestinationPort.ValueChanged += new System.EventHandler(this.numDestinationPort_ValueChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(142, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(10, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = ":";
            // 
            // bttnBroadcast
            // 
            this.bttnBroadcast.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnBroadcast.Image = Properties.Resources.Broadcast;
            this.bttnBroadcast.Location = new System.Drawing.Point(20, -2);
            this.bttnBroadcast.Name = "bttnBroadcast";
            this.bttnBroadcast.Size = new System.Drawing.Size(23, 23);
            this.bttnBroadcast.TabIndex = 9;
            this.bttnBroadcast.UseVisualStyleBackColor = true;
            this.bttnBroadcast.Visible = false;
            this.bttnBroadcast.Click += new System.EventHandler(this.bttnBroadcast_Click);
            // 
            // ccIPEndPoint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bttnBroadcast);
            this.Controls.Add(this.ipDestination);
            this.Controls.Add(this.numDestinationPort);
            this.Controls.Add(this.label1);
            this.Name = "ccIPEndPoint";
            this.Size = new System.Drawing.Size(224, 20);
            ((System.ComponentModel.ISupportInitialize)(this.numDestinationPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IPAddressControlLib.IPAddressControl ipDestination;
        private System.Windows.Forms.NumericUpDown numDestinationPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button bttnBroadcast;
    }
}
