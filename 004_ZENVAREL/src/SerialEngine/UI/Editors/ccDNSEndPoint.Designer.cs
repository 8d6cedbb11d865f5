namespace ZENVAREL.SerialEngine.UI.Editors
{
    partial class ccDNSEndPoint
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
            this.numDestinationPort = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.numDestinationPort)).BeginInit();
            this.SuspendLayout();
            // 
            // numDestinationPort
            // 
            this.numDestinationPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numDestinationPort.Location = new System.Drawing.Point(266, 0);
            this.numDestinationPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numDestinationPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numDestinationPort.Name = "numDestinationPort";
            this.numDestinationPort.Size = new System.Drawing.Size(61, 20);
            this.numDestinationPort.TabIndex = 2;
            this.numDestinationPort.Value = new decimal(new int[] { 8888, 0, 0, 0 });
            this.numDestinationPort.ValueChanged += new System.EventHandler(this.numDestinationPort_ValueChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(254, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(10, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = ":";
            // 
            // txtServer
            // 
            this.txtServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServer.Location = new System.Drawing.Point(0, 0);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(252, 20);
            this.txtServer.TabIndex = 0;
            this.txtServer.TextChanged += new System.EventHandler(this.txtServer_TextChanged);
            // 
            // ccDNSEndPoint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.numDestinationPort);
            this.Controls.Add(this.label1);
            this.MaximumSize = new System.Drawing.Size(330, 20);
            this.Name = "ccDNSEndPoint";
            this.Size = new System.Drawing.Size(327, 20);
            ((System.ComponentModel.ISupportInitialize)(this.numDestinationPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.NumericUpDown numDestinationPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtServer;
    }
}
