/*
 * Builds the program's form around a Composition: the constructor lays out the menus, toolbar and
 * split view, wires every handler, loads the project, and then adds a panel and editor pair for
 * each source. The toolbar edits and connects one SharedRS232Port held by m_SerialConnection,
 * which is picked at start or made at the first connect. m_Monitor follows the manager's default
 * source, and the window registers itself on that source as an IBinaryDataReceived destination.
 * Received bytes are appended to txtReceived, and Send queues the typed text back through a
 * TransmitQueueDestination. On closing, the ids of connected sources are stored and the project is
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MLH.CoreInterface;
using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using ZENVAREL.Protocols.DataInterface;
using ZENVAREL.SerialEngine;
using ZENVAREL.SerialEngine.Protocols;
using ZENVAREL.SerialEngine.UI;
using ZENVAREL.SerialEngine.UI.Editors;

namespace ZENVAREL.Shell
{
    /// <summary>
    /// The program's window: the serial toolbar, the Add, Source and Help menus, each source's
    /// compact panel and editor, and a monitor of the chosen source. Source events arrive on other
    /// threads; the window changes its controls on its own thread.
    /// </summary>
    public class MainWindow : Form, IBinaryDataReceived
    {
        private readonly Composition m_App;
        private readonly RS232Connection m_SerialConnection;
        /// <summary>
        /// Holds the monitored source; its SourceChanged event, handled by Monitor_SourceChanged,
        /// moves this window's receive registration and name handler to the new source.
        /// </summary>
        private readonly SerialSourceProvider m_Monitor = new SerialSourceProvider();
        /// <summary>
        /// Each source's compact panel and editor, kept so that both can be taken out of pnlSources
        /// and disposed when the source is removed.
        /// </summary>
        private readonly Dictionary<SerialSource, Control[]> m_SourceControls = new Dictionary<SerialSource, Control[]>();
        /// <summary>
        /// Made lazily by bttnSend_Click and replaced whenever the context to send to differs from
        /// m_QueueContext; Monitor_SourceChanged nulls m_QueueContext, so the first send after a
        /// change of source builds a new queue.
        /// </summary>
        private TransmitQueueDestination m_TransmitQueue;
        private IDataContext m_QueueContext;
        /// <summary>
        /// Context of the latest data from the monitored source; it is set on the UI thread, and
        /// Send uses it only when the source has no default context.
        /// </summary>
        private IDataContext m_LastReceivedContext;
        private IntPtr m_hPortNotifications;
        /// <summary>
        /// True only while ShowSerialSource writes the source's values into the toolbar, so the
        /// selectors' change handlers don't write them straight back into the source.
        /// </summary>
        private bool m_bShowingSerialSource;

        private readonly ToolStripPortSelector tsPort = new ToolStripPortSelector();
        private readonly ToolStripBaudRateSelector tsBaudRate = new ToolStripBaudRateSelector();
        private readonly ToolStripButtonConnect tsConnect = new ToolStripButtonConnect();
        private readonly ToolStripMenuItem mnuAdd = new ToolStripMenuItem("&Add");
        private readonly ToolStripMenuItem mnuSource = new ToolStripMenuItem("&Source");
        private readonly SplitContainer Split = new SplitContainer { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel pnlSources = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private readonly Label lblMonitor = new Label { Dock = DockStyle.Top, Text = "Monitor: no source" };
        private readonly TextBox txtReceived = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Name = "txtReceived" };
        private readonly TextBox txtSend = new TextBox { Dock = DockStyle.Fill, Name = "txtSend" };
        private readonly Button bttnSend = new Button { Dock = DockStyle.Right, Text = "Send", Name = "bttnSend" };

        public MainWindow(Composition App)
        {
            m_App = App ?? throw new ArgumentNullException(nameof(App));
            m_SerialConnection = new RS232Connection(App.Components);
            Text = "ZENVAREL" + (App.ProjectPath == null ? "" : " - " + App.ProjectPath);
            ClientSize = new Size(900, 560);

            var mnuHelp = new ToolStripMenuItem("&Help");
            mnuHelp.DropDownItems.Add("&License Agreement", null, (s, e) => frmLicense.ShowLicense(this));
            var Menu = new MenuStrip { Items = { mnuAdd, mnuSource, mnuHelp } };
            var Tools = new ToolStrip { Items = { tsPort, tsBaudRate, tsConnect } };
            var pnlSend = new Panel { Dock = DockStyle.Bottom, Height = 24, Controls = { txtSend, bttnSend } };
            Split.Panel1.Controls.Add(pnlSources);
            // WinForms docks from the last control in the collection to the first: lblMonitor
            // takes the top, pnlSend the bottom, and txtReceived, at index 0, fills what is left.
            Split.Panel2.Controls.AddRange(new Control[] { txtReceived, pnlSend, lblMonitor });
            // Same docking order: the menu is docked first at the very top, the toolbar below it,
            // and Split fills the rest.
            Controls.AddRange(new Control[] { Split, Tools, Menu });
            MainMenuStrip = Menu;
            // Pressing Enter in txtSend clicks Send.
            AcceptButton = bttnSend;

            m_App.ProtocolManager.GlobalDataHandlers.Register<IErrorDestination>(new SerialErrorDestination(this));
            BuildAddMenu();
            // Rebuilt on every opening as well as once now, so the menu lists the creators offered
            // at that moment.
            mnuAdd.DropDownOpening += (s, e) => BuildAddMenu();
            mnuSource.DropDownOpening += (s, e) => BuildSourceMenu();
            // A selector change reaches the source only when the user makes it, and only after the
            // toolbar has a serial source; values chosen before then are applied by
            // tsConnect_Click.
            tsPort.SelectedIndexChanged += (s, e) => { if (!m_bShowingSerialSource && m_SerialConnection.Source is SharedRS232Port Serial) Serial.PortName = tsPort.SelectedPort; };
            tsBaudRate.SelectedIndexChanged += (s, e) => { if (!m_bShowingSerialSource && m_SerialConnection.Source is SharedRS232Port Serial) Serial.BaudRate = tsBaudRate.SelectedBaudRate; };
            tsConnect.Click += tsConnect_Click;
            // Connection events may come from another thread, so the button state is set through
            // OnUIThread.
            m_SerialConnection.ConnectionStateChanged += (s, e) => OnUIThread(() => tsConnect.Checked = e.IsConnected);
            m_Monitor.SourceChanged += Monitor_SourceChanged;
            bttnSend.Click += bttnSend_Click;

            // Loaded before the panels and editors are built, so they show the saved settings.
            if (m_App.ProjectPath != null)
            {
                using (var Store = new ProjectStore(m_App.ProjectPath))
                    m_App.Load(Store);
            }
            // Sources present after loading get their controls from the loop below; only sources
            // added later arrive through NewSource.
            m_App.SourceManager.NewSource += (s, e) => OnUIThread(() => AddSourceControls(e.Source));
            m_App.SourceManager.RemovedSource += (s, e) => OnUIThread(() => RemoveSourceControls(e.Source));
            m_App.SourceManager.DefaultSourceChanged += (s, e) => OnUIThread(() => m_Monitor.Source = e.Source);
            foreach (var Source in m_App.SourceManager.SortedSources)
                AddSourceControls(Source);
            m_Monitor.Source = m_App.SourceManager.DefaultSource;
            // With no plain SharedRS232Port in the project, the toolbar stays without a source
            // until the first connect creates one.
            if (FirstSerialSource() is SharedRS232Port FirstSerial)
                SetSerialSource(FirstSerial);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Starts at 460 pixels; FitSourceList can only widen it, never narrow it.
            Split.SplitterDistance = 460;
            FitSourceList();
            if (m_App.ProjectPath != null)
                m_App.ConnectStartupSources();
        }

        /// <summary>
        /// Saves the sources into the project; those connected now connect at the next start.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (m_App.ProjectPath != null)
            {
                // Example: if sources 1 and 3 are connected and 2 is not, the list stored is [1,
                // 3].
                m_App.SourceManager.AutoConnectSourceIds = m_App.SourceManager.Sources.Where(x => x.IsConnected).Select(x => x.Id).ToList();
                using (var Store = new ProjectStore(m_App.ProjectPath))
                {
                    m_App.Save(Store);
                    Store.Commit();
                }
            }
            // Releases the handle obtained in OnHandleCreated.
            m_App.PortManager.UnregisterNotifications(m_hPortNotifications);
            DisposeItems(mnuSource);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Needs the window handle, so it is done here; the handle is kept for unregistering on
            // closing.
            m_hPortNotifications = m_App.PortManager.RegisterNotifications(this);
        }

        protected override void WndProc(ref Message m)
        {
            // m_App is null until the constructor has set it, so any message that arrives before
            // then goes straight to the base.
            m_App?.PortManager.FilterDeviceChangeNotifiedMessages(ref m);
            base.WndProc(ref m);
        }

        private void OnUIThread(Action fnAction)
        {
            // BeginInvoke posts the action and returns without waiting; actions posted from one
            // thread run in the order they were posted.
            if (InvokeRequired)
                BeginInvoke(fnAction);
            else
                fnAction();
        }

        /// <summary>
        /// Rebuilt when opened, so that a port plugged in since is offered.
        /// </summary>
        private void BuildAddMenu()
        {
            DisposeItems(mnuAdd);
            // foreach gives each iteration its own Creator, so every item creates through its own
            // creator; the new source then reaches the window through NewSource.
            foreach (var Creator in m_App.SourceEditorManager.GetCreatableSources().SelectMany(x => x.GetCreatableSourcesSnapshot()))
                mnuAdd.DropDownItems.Add(Creator.Label, null, (s, e) => Creator.Create(m_App.SourceManager, m_App.SourceEditorManager.Site));
        }

        /// <summary>
        /// One item per source; each of its choices makes the source the default source, which the
        /// monitor shows.
        /// </summary>
        private void BuildSourceMenu()
        {
            DisposeItems(mnuSource);
            foreach (var Source in m_App.SourceManager.SortedSources)
            {
                var Item = new ToolStripSourceItem(Source, m_Monitor.Source);
                // Setting DefaultSource moves the monitor through the DefaultSourceChanged handler
                // added in the constructor; ApplyAll and ApplyMatching also just choose the source
                // here.
                EventHandler fnChoose = (s, e) => { m_App.SourceManager.DefaultSource = Source; mnuSource.DropDown.Close(); };
                Item.Click += fnChoose;
                Item.ApplyAll += fnChoose;
                Item.ApplyMatching += fnChoose;
                mnuSource.DropDownItems.Add(Item);
            }
        }

        /// <summary>
        /// Items left to the finalizer would be disposed after the display has gone (Mono).
        /// </summary>
        private static void DisposeItems(ToolStripMenuItem Menu)
        {
            // The items are copied into a list first because disposing an item removes it from its
            // owner's DropDownItems, which would change the collection during enumeration.
            foreach (var Old in Menu.DropDownItems.Cast<ToolStripItem>().ToList())
                Old.Dispose();
        }

        private void AddSourceControls(SerialSource Source)
        {
            Control Panel;
            // `is` also accepts types derived from SharedRS232Port, unlike the exact type test in
            // FirstSerialSource.
            if (Source is SharedRS232Port Serial)
                Panel = new ccSerialSourcePanel(Serial);
            else if (Source is SharedUDPPort Udp)
                Panel = new ccUDPSourcePanel(Udp);
            else
                Panel = new ccGenericSourcePanel(Source);
            var Editor = m_App.SourceEditorManager.CreateAdvancedPanelFor(Source).UI;
            m_SourceControls[Source] = new[] { Panel, Editor };
            // The panel goes above the editor, after all earlier sources, in the top-down flow.
            pnlSources.Controls.AddRange(m_SourceControls[Source]);
            // Before the handle exists, OnLoad fits the list once for every source added so far.
            if (IsHandleCreated)
                FitSourceList();
        }

        /// <summary>
        /// Widens the source list to its widest panel or editor (Mono's larger font widens them).
        /// </summary>
        private void FitSourceList()
        {
            // DefaultIfEmpty(0) keeps Max from throwing on an empty list. Example: a widest
            // control 300 pixels wide with margins of 3 and 3 gives 306.
            int nWidth = pnlSources.Controls.Cast<Control>().Select(c => c.Width + c.Margin.Horizontal).DefaultIfEmpty(0).Max();
            // Continuing the example with a 17-pixel scroll bar: 323 is less than 460, so the
            // distance stays at 460; a width of 500 would widen it to 517.
            Split.SplitterDistance = Math.Max(Split.SplitterDistance, nWidth + SystemInformation.VerticalScrollBarWidth);
        }

        private void RemoveSourceControls(SerialSource Source)
        {
            // A source with no controls recorded here is passed over.
            if (m_SourceControls.TryGetValue(Source, out var aControls))
            {
                m_SourceControls.Remove(Source);
                foreach (var c in aControls)
                {
                    pnlSources.Controls.Remove(c);
                    c.Dispose();
                }
            }
            // Clears the toolbar's source so that the next connect picks another serial source or
            // makes a new one.
            if (m_SerialConnection.Source == Source)
                m_SerialConnection.SetSource(null);
        }

        /// <summary>
        /// The serial source the toolbar sets: the first serial source, or one made through the
        /// manager when there is none, at the first connect.
        /// </summary>
        private SharedRS232Port GetSerialSource()
        {
            if (m_SerialConnection.Source == null)
                SetSerialSource(FirstSerialSource() ?? m_App.SourceManager.CreateSource<SharedRS232Port>());
            // The cast holds because only SetSerialSource assigns the connection's source here,
            // and always with a SharedRS232Port.
            return (SharedRS232Port)m_SerialConnection.Source;
        }

        /// <summary>
        /// An exact type match, so types derived from SharedRS232Port are never chosen.
        /// </summary>
        private SharedRS232Port FirstSerialSource() =>
            m_App.SourceManager.Sources.FirstOrDefault(x => x.GetType() == typeof(SharedRS232Port)) as SharedRS232Port;

        /// <summary>
        /// The toolbar shows the port and baud rate of the source it sets, also when they are
        /// changed in its editor.
        /// </summary>
        private void SetSerialSource(SharedRS232Port Source)
        {
            m_SerialConnection.SetSource(Source);
            tsConnect.Checked = Source.IsConnected;
            // These handlers stay on the source; they redraw from whatever m_SerialConnection
            // holds when they fire.
            Source.RS232PortChanged += (s, e) => OnUIThread(ShowSerialSource);
            Source.BaudRateChanged += (s, e) => OnUIThread(ShowSerialSource);
            ShowSerialSource();
        }

        private void ShowSerialSource()
        {
            if (m_SerialConnection.Source is SharedRS232Port Serial)
            {
                m_bShowingSerialSource = true;
                tsPort.SelectedPort = Serial.PortName;
                tsBaudRate.SelectedBaudRate = Serial.BaudRate;
                m_bShowingSerialSource = false;
            }
        }

        /// <summary>
        /// async void, so every exception from the connect is caught below; none may escape to the
        /// caller.
        /// </summary>
        private async void tsConnect_Click(object sender, EventArgs e)
        {
            // Read first: a source made here resets the toolbar to its own port and baud rate.
            var PortName = tsPort.SelectedPort;
            var nBaudRate = tsBaudRate.SelectedBaudRate;
            var Source = GetSerialSource();
            // Written every time, so a port or rate chosen before any serial source existed, which
            // the selector handlers ignored, still applies.
            Source.PortName = PortName;
            Source.BaudRate = nBaudRate;
            try
            {
                // The button toggles: a connected source is disconnected, otherwise a connect is
                // awaited.
                if (Source.IsConnected)
                    Source.Disconnect();
                else
                    await Source.ConnectAsync();
            }
            catch (Exception ex)
            {
                // Failures go to the global handlers, which include the error destination
                // registered in the constructor.
                m_App.ProtocolManager.GlobalDataHandlers.NotifyException(ex);
            }
        }

        private void Monitor_SourceChanged(object sender, SerialSourceEventArgs e)
        {
            // Unregisters from every source, because the event gives only the new source;
            // afterwards at most one source feeds the monitor.
            foreach (var Source in m_App.SourceManager.Sources)
            {
                Source.DataDestinations.Remove<IBinaryDataReceived>(this);
                Source.DisplayNameChanged -= Monitor_DisplayNameChanged;
            }
            // Contexts of the old source must not be used to send to the new one.
            m_QueueContext = m_LastReceivedContext = null;
            lblMonitor.Text = "Monitor: " + (e.Source?.DisplayName ?? "no source");
            if (e.Source != null)
            {
                e.Source.DataDestinations.Register<IBinaryDataReceived>(this);
                e.Source.DisplayNameChanged += Monitor_DisplayNameChanged;
            }
        }

        private void Monitor_DisplayNameChanged(object sender, DisplayNameChangedEventArgs e)
        {
            // Only the monitored source keeps this handler, so the sender is that source.
            OnUIThread(() => lblMonitor.Text = "Monitor: " + ((SerialSource)sender).DisplayName);
        }

        /// <summary>
        /// Sends to the source's default destination; a source without one, such as a TCP server,
        /// answers the sender of the last data received.
        /// </summary>
        private void bttnSend_Click(object sender, EventArgs e)
        {
            var Source = m_Monitor.Source;
            // Example: a source with a default context sends there; one without, such as a TCP
            // server, uses the last sender; with neither, nothing is sent and the text stays in
            // the box.
            var Context = Source?.DefaultDataContext ?? m_LastReceivedContext;
            if (Context == null)
                return;
            // A reference comparison; a different context gets its own queue.
            if (m_QueueContext != Context)
            {
                m_TransmitQueue = new TransmitQueueDestination(Source, Context);
                m_QueueContext = Context;
            }
            m_TransmitQueue.Queue(new ASCIIMessage(txtSend.Text, false, false, true));
            txtSend.Clear();
        }

        /// <summary>
        /// Data received from the monitored source.
        /// </summary>
        void IBinaryDataReceived.ProcessData(IDataContext Context, byte[] NewPacket)
        {
            // Decoded on the receiving thread. CRLF is first turned into LF so it doesn't become
            // two line breaks: "a\r\nb\n" becomes "a\nb\n" and then has Environment.NewLine after
            // a and after b.
            string strText = Encoding.ASCII.GetString(NewPacket).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            OnUIThread(() =>
            {
                // Set on the UI thread, where bttnSend_Click reads it.
                m_LastReceivedContext = Context;
                txtReceived.AppendText(strText);
            });
        }
    }
}
