/*
 * Shows and drives a serial source's connection through a checkbox drawn as a button. Assigning a
 * source, either directly or by taking it from a parent that implements ISourceEditor, subscribes
 * to ConnectionStateChanged. Each state change then goes through UpdateState, which maps the state
 * to a check state, a caption and an image. While the source is connecting, UpdateState also runs
 * a 250 ms timer that cycles four frames. A click acts on the button's current CheckState:
 * Unchecked connects, Checked disconnects and Indeterminate cancels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZENVAREL.ErrorHandling;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public class ccConnectButton : CheckBox
    {
        /// <summary>
        /// Replace this only through the Source property, so the old source's handler is removed
        /// before the new one is added.
        /// </summary>
        SerialSource m_Source;
        /// <summary>
        /// Counts connecting-animation frames. UpdateState resets it to 0 and each GetImage call
        /// for Connecting increments it, so the frames run 1, 2, 3, 4, 1 and so on.
        /// </summary>
        protected int m_nAnimationPhase;
        bool m_bCanConnect = true;
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the tick handler can set Image
        /// directly.
        /// </summary>
        readonly Timer m_tmrAnimation = new Timer();
        public ccConnectButton()
        {
            Appearance = Appearance.Button;
            // A click never toggles the check state itself; CheckState changes only when
            // UpdateState reacts to the source.
            AutoCheck = false;
            AutoSize = true;
            Image = Properties.Resources.Disconnected;
            ImageAlign = ContentAlignment.MiddleLeft;
            Location = new Point(3, 30);
            Margin = new Padding(0);
            Name = "chkConnect";
            Size = new Size(73, 23);
            TabIndex = 39;
            base.Text = "Connect";
            TextImageRelation = TextImageRelation.ImageBeforeText;
            UseVisualStyleBackColor = true;
            Click += ccConnectButton_Click;
            // Lets the button pick up its source from an enclosing editor once it is placed in
            // one.
            ParentChanged += ccConnectButton_ParentChanged;

            m_tmrAnimation.Interval = 250;
            m_tmrAnimation.Tick += tmrAnimation_Tick;

            // No source is set yet, so this disables the button.
            UpdateControls();
        }

        void tmrAnimation_Tick(object sender, EventArgs e)
        {
            // Advances one frame per tick. UpdateState shows frame 1 (phase 0), and the first tick
            // then shows frame 2.
            Image = GetImage(ConnectionState.Connecting);
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is stopped before disposal so no Tick fires on a disposed control, and
            // detaching means the source stops calling into this button.
            m_tmrAnimation.Enabled = false;
            m_tmrAnimation.Dispose();
            DetachEvents();
            base.Dispose(disposing);
        }

        void AttachEvents()
        {
            if (m_Source != null)
            {
                m_Source.ConnectionStateChanged += Source_ConnectionStateChanged;
                // Brings the display in line with the source's current state, which no event would
                // report.
                UpdateState(m_Source.ConnectionState);
            }
        }

        void DetachEvents()
        {
            if (m_Source != null)
            {
                m_Source.ConnectionStateChanged -= Source_ConnectionStateChanged;
            }
        }

        [DefaultValue(true)]
        [Description("Indicates whether connections are possible")]
        public bool CanConnect
        {
            get => m_bCanConnect;
            set
            {
                m_bCanConnect = value;
                UpdateControls();
            }
        }

        protected void UpdateControls()
        {
            // With CanConnect false, a Connected source still leaves the button enabled so the
            // user can disconnect, while a Disconnected source disables it.
            Enabled = m_Source != null && (m_bCanConnect || (m_Source.ConnectionState != ConnectionState.Disconnected));
        }

        void UpdateState(ConnectionState cs)
        {
            // The animation restarts from frame 1 each time a Connecting state arrives, even if
            // one was already running.
            if (cs == ConnectionState.Connecting)
            {
                m_nAnimationPhase = 0;
                m_tmrAnimation.Enabled = true;
            }
            else
            {
                m_tmrAnimation.Enabled = false;
            }

            // The click handler later reads this value, so it is what decides whether a click
            // connects, disconnects or cancels.
            CheckState = GetCheckState(cs);
            base.Text = GetText(cs);
            Image = GetImage(cs);
        }

        protected CheckState GetCheckState(ConnectionState cs)
        {
            switch (cs)
            {
                case ConnectionState.Disconnected: return CheckState.Unchecked;
                case ConnectionState.Connected: return CheckState.Checked;
                case ConnectionState.SomeConnected: return CheckState.Checked;
                case ConnectionState.Connecting: return CheckState.Indeterminate;
                default: throw new ArgumentOutOfRangeException(nameof(cs));
            }
        }

        protected virtual string GetText(ConnectionState cs)
        {
            switch (cs)
            {
                case ConnectionState.Disconnected: return Properties.Resources.SRC_Connect;
                case ConnectionState.Connected: return Properties.Resources.SRC_Disconnect;
                case ConnectionState.SomeConnected: return Properties.Resources.SRC_Disconnect;
                case ConnectionState.Connecting: return Properties.Resources.SRC_Connecting;
                default: throw new ArgumentOutOfRangeException(nameof(cs));
            }
        }

        protected virtual Bitmap GetImage(ConnectionState cs)
        {
            switch (cs)
            {
                case ConnectionState.Disconnected: return Properties.Resources.Disconnected;
                case ConnectionState.Connected: return Properties.Resources.Connected;
                case ConnectionState.SomeConnected: return Properties.Resources.SomeConnected16;
                case ConnectionState.Connecting:
                    // Post-increment: the phase comes from the old counter value, and the next
                    // call sees the advanced one.
                    var phase = m_nAnimationPhase++ % 4;
                    switch(phase)
                    {
                        case 0: return Properties.Resources.Connecting1;
                        case 1: return Properties.Resources.Connecting2;
                        case 2: return Properties.Resources.Connecting3;
                        case 3: default: return Properties.Resources.Connecting4;
                    }
                default: throw new ArgumentOutOfRangeException(nameof(cs));
            }
        }

        async void ccConnectButton_Click(object sender, EventArgs e)
        {
            // With no source, this refresh disables the button and the click does nothing.
            if (m_Source == null)
            {
                UpdateControls();
                return;
            }

            try
            {
                switch (CheckState)
                {
                    case CheckState.Unchecked:
                        var logLevelManger = AppServices.GetRequiredService<ILogLevelManager>();
                        // A connect is attempted only when both checks pass; otherwise the click
                        // silently has no effect.
                        if (ImplementationCheck.IsGenuine(logLevelManger) && logLevelManger.IsEnabled())
                        {
                            await m_Source.ConnectAsync();
                        }
                        break;
                    case CheckState.Checked:
                        m_Source.Disconnect();
                        break;
                    case CheckState.Indeterminate:
                        m_Source.CancelConnection();
                        break;
                }
            }
            catch (System.IO.IOException ex)
            {
                var message = ex.Message;
                // Only for this exact HResult is a hint about the baud rate added to the message
                // shown.
                if (ex.HResult == -2147024809)
                {
                    message = ex.Message + " The baud rate may be invalid";
                }

                MessageBox.Show(this, message);
            }
            catch (Exception ex) when (ex is ApplicationException || ex is UnauthorizedAccessException)
            {
                // A registered reporting engine is used when one exists; otherwise the report
                // falls back to GlobalErrorHandler.
                var errorReportingEngine = AppServices.GetService<IErrorReportingEngine>();
                if (errorReportingEngine != null)
                {
                    errorReportingEngine.Report(ex, true);
                    return;
                }
                GlobalErrorHandler.ReportError(ex, true);
            }
        }

        public SerialSource Source
        {
            get => m_Source;
            set
            {
                // The old source is detached first so its events stop reaching this button.
                // Assigning null only detaches and then disables the button.
                DetachEvents();
                m_Source = value;
                AttachEvents();
                UpdateControls();
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get => base.Text;
            // Writes are ignored, so callers and the designer cannot override the caption; only
            // UpdateState sets it, through base.Text.
            set
            {
                // no action
            }
        }

        void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
        {
            // The state is read from the event's source rather than from m_Source.
            UpdateState(e.Source.ConnectionState);
            UpdateControls();
        }

        void ccConnectButton_ParentChanged(object sender, EventArgs e)
        {
            // A source is adopted only when none is set, so one that was assigned explicitly
            // survives reparenting.
            if (m_Source == null)
            {
                var editor = Parent as ISourceEditor;
                if (editor != null)
                {
                    Source = editor.Source;
                }
            }
        }
    }
}
