/*
 * Gives the connect button a flat, borderless, image-only look. The base constructor has already
 * run, and these assignments replace its plain image and caption. Overriding GetText and GetImage
 * changes only what UpdateState displays; the timer, the click handling and the enabling rules
 * stay in the base class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public class ccConnectButtonLabelled : ccConnectButton
    {
        public ccConnectButtonLabelled()
        {
            Appearance = Appearance.Button;
            AutoCheck = false;
            AutoSize = true;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.CheckedBackColor = Color.Transparent;
            FlatAppearance.MouseOverBackColor = Color.Transparent;
            FlatStyle = FlatStyle.Flat;
            Image = Properties.Resources.Labelled_Disconnected;
            ImageAlign = ContentAlignment.MiddleLeft;
            Location = new Point(3, 30);
            Margin = new Padding(0);
            Name = "chkConnect";
            Size = new Size(73, 23);
            TabIndex = 39;
            // This goes through base.Text because the overridden Text setter ignores writes.
            base.Text = string.Empty; 
            TextImageRelation = TextImageRelation.ImageBeforeText;
            UseVisualStyleBackColor = true;

            UpdateControls();
        }

        /// <summary>
        /// Base UpdateState uses this value as the caption, so the button shows no text in any
        /// state.
        /// </summary>
        protected override string GetText(ConnectionState cs)
        {
            return string.Empty;
        }

        protected override Bitmap GetImage(ConnectionState cs)
        {
            switch(cs)
            {
                case ConnectionState.Disconnected: return Properties.Resources.Labelled_Disconnected;
                case ConnectionState.Connected: return Properties.Resources.Labelled_Connected;
                case ConnectionState.SomeConnected: return Properties.Resources.Labelled_SomeConnected;
                case ConnectionState.Connecting:
                    // Uses the same counter as the base class, which the base resets and the base
                    // timer ticks, giving the same four-frame cycle with labelled images.
                    var phase = m_nAnimationPhase++ % 4;
                    switch(phase)
                    {
                        case 0: return Properties.Resources.Labelled_Connecting1;
                        case 1: return Properties.Resources.Labelled_Connecting2;
                        case 2: return Properties.Resources.Labelled_Connecting3;
                        case 3: default: return Properties.Resources.Labelled_Connecting4;
                    }
                default: throw new ArgumentOutOfRangeException(nameof(cs));
            }
        }
    }
}
