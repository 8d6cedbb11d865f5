namespace ZENVAREL.SerialEngine.UI.Editors
{
    partial class ccMDNSEndPoint 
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
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbService = new System.Windows.Forms.ComboBox();
            this.cbRemote = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.llService = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // cbService
            // 
            this.cbService.FormattingEnabled = true;
            this.cbService.Location = new System.Drawing.Point(49, 0);
            this.cbService.Name = "cbService";
            this.cbService.Size = new System.Drawing.Size(91, 21);
            this.cbService.TabIndex = 0;
            this.cbService.DropDown += new System.EventHandler(this.cbService_DropDown);
            this.cbService.SelectionChangeCommitted += new System.EventHandler(this.cbService_SelectionChangeCommitted);
            this.cbService.TextUpdate += new System.EventHandler(this.cbService_TextUpdate);
            this.cbService.TextChanged += new System.EventHandler(this.cbService_TextChanged);
            // 
            // cbRemote
            // 
            this.cbRemote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbRemote.DisplayMember = "HostName";
            this.cbRemote.Location = new System.Drawing.Point(184, 0);
            this.cbRemote.Name = "cbRemote";
            this.cbRemote.Size = new System.Drawing.Size(137, 21);
            this.cbRemote.TabIndex = 1;
            this.cbRemote.DropDown += new System.EventHandler(this.cbRemote_DropDown);
            this.cbRemote.SelectionChangeCommitted += new System.EventHandler(this.cbRemote_SelectionChangeCommitted);
            this.cbRemote.TextUpdate += new System.EventHandler(this.cbRemote_TextUpdate);
            this.cbRemote.TextChanged += new System.EventHandler(this.cbRemote_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(146, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Host:";
            // 
            // llService
            // 
            this.llService.AutoSize = true;
            this.llService.Location = new System.Drawing.Point(0, 3);
            this.llService.Name = "llService";
            this.llService.Size = new System.Drawing.Size(46, 13);
            this.llService.TabIndex = 3;
            this.llService.TabStop = true;
            this.llService.Text = "Service:";
            this.llService.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llService_LinkClicked);
            // 
            // ccMDNSEndPoint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.llService);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbRemote);
            this.Controls.Add(this.cbService);
            this.MaximumSize = new System.Drawing.Size(500, 21);
            this.Name = "ccMDNSEndPoint";
            this.Size = new System.Drawing.Size(321, 21);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox cbService;
        private System.Windows.Forms.ComboBox cbRemote;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel llService;
    }
}
