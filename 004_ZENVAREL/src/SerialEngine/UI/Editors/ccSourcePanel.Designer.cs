namespace ZENVAREL.SerialEngine.UI.Editors {
    partial class ccSourcePanel {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            this.pnlSeparator = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlSeparator
            // 
            this.pnlSeparator.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.pnlSeparator.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlSeparator.Location = new System.Drawing.Point(191, 0);
            this.pnlSeparator.Name = "pnlSeparator";
            this.pnlSeparator.Size = new System.Drawing.Size(3, 41);
            this.pnlSeparator.TabIndex = 11;
            // 
            // ccSourcePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlSeparator);
            this.Name = "ccSourcePanel";
            this.Size = new System.Drawing.Size(194, 41);
            this.ResumeLayout(false);
        }

        protected System.Windows.Forms.Panel pnlSeparator;
    }
}
