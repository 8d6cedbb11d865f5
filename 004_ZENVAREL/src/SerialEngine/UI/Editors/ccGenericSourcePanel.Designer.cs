namespace ZENVAREL.SerialEngine.UI.Editors
{
    partial class ccGenericSourcePanel
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.lblSourceName = new System.Windows.Forms.Label();
            this.chkConnect = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // pnlSeparator
            // 
            this.pnlSeparator.Location = new System.Drawing.Point(197, 0);
            // 
            // lblSourceName
            // 
            this.lblSourceName.AutoSize = true;
            this.lblSourceName.BackColor = System.Drawing.SystemColors.Control;
            this.lblSourceName.Location = new System.Drawing.Point(58, 1);
            this.lblSourceName.Name = "lblSourceName";
            this.lblSourceName.Size = new System.Drawing.Size(87, 13);
            this.lblSourceName.TabIndex = 6;
            this.lblSourceName.Text = "My Serial Device";
            // 
            // chkConnect
            // 
            this.chkConnect.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkConnect.AutoSize = true;
            this.chkConnect.FlatAppearance.BorderSize = 0;
            this.chkConnect.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            this.chkConnect.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.chkConnect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkConnect.Image = Properties.Resources.Labelled_Connected;
            this.chkConnect.Location = new System.Drawing.Point(-2, 1);
            this.chkConnect.Margin = new System.Windows.Forms.Padding(0);
            this.chkConnect.Name = "chkConnect";
            this.chkConnect.Size = new System.Drawing.Size(54, 38);
            this.chkConnect.TabIndex = 5;
            this.chkConnect.UseVisualStyleBackColor = true;
            this.chkConnect.Click += new System.EventHandler(this.chkConnect_Click);
            // 
            // ccGenericSourcePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSourceName);
            this.Controls.Add(this.chkConnect);
            this.Name = "ccGenericSourcePanel";
            this.Size = new System.Drawing.Size(200, 41);
            this.Controls.SetChildIndex(this.chkConnect, 0);
            this.Controls.SetChildIndex(this.lblSourceName, 0);
            this.Controls.SetChildIndex(this.pnlSeparator, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblSourceName;
        private System.Windows.Forms.CheckBox chkConnect;
    }
}
