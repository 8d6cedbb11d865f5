using System;
using System.Windows.Forms;
using System.Drawing;
namespace ZENVAREL.SerialEngine.UI.Editors
{
    partial class ccUDPSourcePanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSourceName = new System.Windows.Forms.Label();
            cbAddressType = new System.Windows.Forms.ComboBox();
            ccMixedAddressEditor1 = new ccMixedAddressEditor();
            chkConnect = new System.Windows.Forms.CheckBox();

            base.SuspendLayout();
            base.pnlSeparator.Location = new System.Drawing.Point(400, 0);
            this.lblSourceName.AutoSize = true;
            this.lblSourceName.BackColor = System.Drawing.SystemColors.Control;
            this.lblSourceName.Location = new System.Drawing.Point(59, 1);
            this.lblSourceName.Name = "lblSourceName";
            this.lblSourceName.Size = new System.Drawing.Size(84, 13);
            this.lblSourceName.TabIndex = 9;
            this.lblSourceName.Text = "My UDP Device";
            cbAddressType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbAddressType.Location = new Point(62, 17);
            cbAddressType.Name = "cbAddressType";
            cbAddressType.Size = new Size(59, 21);
            cbAddressType.TabIndex = 56;
            ccMixedAddressEditor1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ccMixedAddressEditor1.AvailableAddressTypes = EndPointAddressTypes.All;
            ccMixedAddressEditor1.EnableIPBroadcastButton = true;
            ccMixedAddressEditor1.Location = new Point(127, 16);
            ccMixedAddressEditor1.Name = "ccMixedAddressEditor1";
            ccMixedAddressEditor1.Selector = cbAddressType;
            ccMixedAddressEditor1.Size = new Size(268, 23);
            ccMixedAddressEditor1.TabIndex = 59;
            ccMixedAddressEditor1.EndPointChanged += new EventHandler<EndPointChangedEventArgs>(this.ccMixedAddressEditor1_EndPointChanged);
            chkConnect.Appearance = Appearance.Button;
            chkConnect.AutoCheck = false;
            chkConnect.AutoSize = true;
            chkConnect.FlatAppearance.BorderSize = 0;
            chkConnect.FlatAppearance.CheckedBackColor = Color.Transparent;
            chkConnect.FlatAppearance.MouseOverBackColor = Color.Transparent;
            chkConnect.FlatStyle = FlatStyle.Flat;
            chkConnect.Image = Properties.Resources.Labelled_Connected;
            chkConnect.Location = new Point(2, 1);
            chkConnect.Margin = new Padding(0);
            chkConnect.Name = "chkConnect";
            chkConnect.Size = new Size(54, 38);
            chkConnect.TabIndex = 60;
            chkConnect.UseVisualStyleBackColor = true;
            chkConnect.Click += new EventHandler(chkConnect_Click);

            base.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // 
            //ccUDPSourcePanel
            // 
            base.Controls.Add(chkConnect);
            base.Controls.Add(this.ccMixedAddressEditor1);
            base.Controls.Add(this.cbAddressType);
            base.Controls.Add(this.lblSourceName);
            base.Name = "ccUDPSourcePanel";
            base.Size = new System.Drawing.Size(403, 41);
            Controls.SetChildIndex(pnlSeparator, 0);
            Controls.SetChildIndex(lblSourceName, 0);
            Controls.SetChildIndex(cbAddressType, 0);
            Controls.SetChildIndex(ccMixedAddressEditor1, 0);
            Controls.SetChildIndex(chkConnect, 0);
            base.ResumeLayout(false);
            base.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblSourceName;
        private System.Windows.Forms.ComboBox cbAddressType;
        private ccMixedAddressEditor ccMixedAddressEditor1;
        private CheckBox chkConnect;
    }
}
