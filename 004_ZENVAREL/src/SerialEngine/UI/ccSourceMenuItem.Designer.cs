namespace ZENVAREL.SerialEngine.UI
{
   partial class ccSourceMenuItem
   {
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose ( bool disposing )
      {
         if ( disposing && ( components != null ) )
         {
            components.Dispose ();
         }
         base.Dispose ( disposing );
      }

      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent ()
      {
         this.components = new System.ComponentModel.Container();
         this.bttnApplyAll = new System.Windows.Forms.Button();
         this.bttnApplyMatching = new System.Windows.Forms.Button();
         this.lblSource = new System.Windows.Forms.Label();
         this.ttToolTips = new System.Windows.Forms.ToolTip(this.components);
         this.bttnApplyCurrent = new System.Windows.Forms.Button();
         this.SuspendLayout();
         // 
         // bttnApplyAll
         // 
         this.bttnApplyAll.Image = global::ZENVAREL.SerialEngine.UI.Properties.Resources.ApplyConnection_All;
         this.bttnApplyAll.Location = new System.Drawing.Point(0, 1);
         this.bttnApplyAll.Name = "bttnApplyAll";
         this.bttnApplyAll.Size = new System.Drawing.Size(30, 21);
         this.bttnApplyAll.TabIndex = 0;
         this.ttToolTips.SetToolTip(this.bttnApplyAll, "Set source for all visualizers");
         this.bttnApplyAll.UseVisualStyleBackColor = true;
         this.bttnApplyAll.Click += new System.EventHandler(this.bttnApplyAll_Click);
         this.bttnApplyAll.MouseEnter += new System.EventHandler(this.lblSource_MouseEnter);
         this.bttnApplyAll.MouseLeave += new System.EventHandler(this.lblSource_MouseLeave);
         // 
         // bttnApplyMatching
         // 
         this.bttnApplyMatching.Image = global::ZENVAREL.SerialEngine.UI.Properties.Resources.ApplyConnection_Matching;
         this.bttnApplyMatching.Location = new System.Drawing.Point(33, 1);
         this.bttnApplyMatching.Name = "bttnApplyMatching";
         this.bttnApplyMatching.Size = new System.Drawing.Size(30, 21);
         this.bttnApplyMatching.TabIndex = 0;
         this.ttToolTips.SetToolTip(this.bttnApplyMatching, "Set source for visualizers using the same source as this visualizer");
         this.bttnApplyMatching.UseVisualStyleBackColor = true;
         this.bttnApplyMatching.Click += new System.EventHandler(this.bttnApplyMatching_Click);
         this.bttnApplyMatching.MouseEnter += new System.EventHandler(this.lblSource_MouseEnter);
         this.bttnApplyMatching.MouseLeave += new System.EventHandler(this.lblSource_MouseLeave);
         // 
         // lblSource
         // 
         this.lblSource.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.lblSource.AutoEllipsis = true;
         this.lblSource.Location = new System.Drawing.Point(100, 0);
         this.lblSource.Name = "lblSource";
         this.lblSource.Size = new System.Drawing.Size(112, 21);
         this.lblSource.TabIndex = 1;
         this.lblSource.Text = "label1";
         this.lblSource.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
         this.ttToolTips.SetToolTip(this.lblSource, "Set source for this visualizer only");
         this.lblSource.UseCompatibleTextRendering = true;
         this.lblSource.Click += new System.EventHandler(this.lblSource_Click);
         this.lblSource.MouseEnter += new System.EventHandler(this.lblSource_MouseEnter);
         this.lblSource.MouseLeave += new System.EventHandler(this.lblSource_MouseLeave);
         // 
         // bttnApplyCurrent
         // 
         this.bttnApplyCurrent.Image = global::ZENVAREL.SerialEngine.UI.Properties.Resources.ApplyConnection_Current;
         this.bttnApplyCurrent.Location = new System.Drawing.Point(66, 1);
         this.bttnApplyCurrent.Name = "bttnApplyCurrent";
         this.bttnApplyCurrent.Size = new System.Drawing.Size(30, 21);
         this.bttnApplyCurrent.TabIndex = 2;
         this.ttToolTips.SetToolTip(this.bttnApplyCurrent, "Set source for this visualizer only");
         this.bttnApplyCurrent.UseVisualStyleBackColor = true;
         this.bttnApplyCurrent.Click += new System.EventHandler(this.bttnApplyCurrent_Click);
         this.bttnApplyCurrent.MouseEnter += new System.EventHandler(this.lblSource_MouseEnter);
         this.bttnApplyCurrent.MouseLeave += new System.EventHandler(this.lblSource_MouseLeave);
         // 
         // ccSourceMenuItem
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.bttnApplyCurrent);
         this.Controls.Add(this.lblSource);
         this.Controls.Add(this.bttnApplyMatching);
         this.Controls.Add(this.bttnApplyAll);
         this.Name = "ccSourceMenuItem";
         this.Size = new System.Drawing.Size(212, 21);
         this.ResumeLayout(false);

      }

      #endregion

      private System.Windows.Forms.Button bttnApplyAll;
      private System.Windows.Forms.Button bttnApplyMatching;
      private System.Windows.Forms.Label lblSource;
      private System.Windows.Forms.ToolTip ttToolTips;
      private System.Windows.Forms.Button bttnApplyCurrent;
   }
}
