namespace MLH.CoreInterface
{
	partial class frmLicense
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rtcLicense = new System.Windows.Forms.RichTextBox();
			this.bttnClose = new System.Windows.Forms.Button();
			this.rtcCustomLicense = new System.Windows.Forms.RichTextBox();
			this.scLicenses = new System.Windows.Forms.SplitContainer();
			this.chkStandardLicense = new System.Windows.Forms.CheckBox();
			this.chkCustomLicense = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.scLicenses)).BeginInit();
			this.scLicenses.Panel1.SuspendLayout();
			this.scLicenses.Panel2.SuspendLayout();
			this.scLicenses.SuspendLayout();
			this.SuspendLayout();
			// 
			// rtcLicense
			// 
			this.rtcLicense.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtcLicense.Location = new System.Drawing.Point(0, 0);
			this.rtcLicense.Name = "rtcLicense";
			this.rtcLicense.Size = new System.Drawing.Size(135, 406);
			this.rtcLicense.TabIndex = 0;
			this.rtcLicense.Text = "The license could not be found.";
			// 
			// bttnClose
			// 
			this.bttnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bttnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bttnClose.Location = new System.Drawing.Point(343, 424);
			this.bttnClose.Name = "bttnClose";
			this.bttnClose.Size = new System.Drawing.Size(75, 23);
			this.bttnClose.TabIndex = 1;
			this.bttnClose.Text = "Close";
			this.bttnClose.UseVisualStyleBackColor = true;
			// 
			// rtcCustomLicense
			// 
			this.rtcCustomLicense.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtcCustomLicense.Location = new System.Drawing.Point(0, 0);
			this.rtcCustomLicense.Name = "rtcCustomLicense";
			this.rtcCustomLicense.Size = new System.Drawing.Size(267, 406);
			this.rtcCustomLicense.TabIndex = 0;
			this.rtcCustomLicense.Text = "The license could not be found.";
			// 
			// scLicenses
			// 
			this.scLicenses.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.scLicenses.Location = new System.Drawing.Point(12, 12);
			this.scLicenses.Name = "scLicenses";
			// 
			// scLicenses.Panel1
			// 
			this.scLicenses.Panel1.Controls.Add(this.rtcLicense);
			// 
			// scLicenses.Panel2
			// 
			this.scLicenses.Panel2.Controls.Add(this.rtcCustomLicense);
			this.scLicenses.Size = new System.Drawing.Size(406, 406);
			this.scLicenses.SplitterDistance = 135;
			this.scLicenses.TabIndex = 2;
			// 
			// chkStandardLicense
			// 
			this.chkStandardLicense.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkStandardLicense.AutoCheck = false;
			this.chkStandardLicense.AutoSize = true;
			this.chkStandardLicense.Location = new System.Drawing.Point(87, 424);
			this.chkStandardLicense.Name = "chkStandardLicense";
			this.chkStandardLicense.Size = new System.Drawing.Size(101, 23);
			this.chkStandardLicense.TabIndex = 3;
			this.chkStandardLicense.Text = "MegunoLink Host";
			this.chkStandardLicense.UseVisualStyleBackColor = true;
			this.chkStandardLicense.CheckedChanged += new System.EventHandler(this.chkMLHLicense_CheckedChanged);
			this.chkStandardLicense.Click += new System.EventHandler(this.chkStandardLicense_Click);
			// 
			// chkCustomLicense
			// 
			this.chkCustomLicense.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkCustomLicense.AutoCheck = false;
			this.chkCustomLicense.AutoSize = true;
			this.chkCustomLicense.Location = new System.Drawing.Point(12, 424);
			this.chkCustomLicense.Name = "chkCustomLicense";
			this.chkCustomLicense.Size = new System.Drawing.Size(69, 23);
			this.chkCustomLicense.TabIndex = 3;
			this.chkCustomLicense.Text = "Application";
			this.chkCustomLicense.UseVisualStyleBackColor = true;
			this.chkCustomLicense.CheckedChanged += new System.EventHandler(this.chkCustomLicense_CheckedChanged);
			this.chkCustomLicense.Click += new System.EventHandler(this.chkCustomLicense_Click);
			// 
			// frmLicense
			// 
			this.AcceptButton = this.bttnClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(430, 459);
			this.ControlBox = false;
			this.Controls.Add(this.chkCustomLicense);
			this.Controls.Add(this.chkStandardLicense);
			this.Controls.Add(this.scLicenses);
			this.Controls.Add(this.bttnClose);
			this.Name = "frmLicense";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "License";
			this.scLicenses.Panel1.ResumeLayout(false);
			this.scLicenses.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scLicenses)).EndInit();
			this.scLicenses.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.RichTextBox rtcLicense;
		private System.Windows.Forms.Button bttnClose;
		private System.Windows.Forms.RichTextBox rtcCustomLicense;
		private System.Windows.Forms.SplitContainer scLicenses;
		private System.Windows.Forms.CheckBox chkStandardLicense;
		private System.Windows.Forms.CheckBox chkCustomLicense;
	}
}
