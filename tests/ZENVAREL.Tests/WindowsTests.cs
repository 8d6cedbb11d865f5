/*
 * Drives the windows controls through reflection on a form that is really shown, with a full
 * composition behind them. Each test gets its own instance, composition and host form, which
 * Dispose releases. F reads private control fields; On raises the protected On-event methods that
 * user input would; Show, Edit and Until host controls and pump messages; Modal acts on a dialog
 * from a timer that ticks inside the dialog's own message loop. The tests cover the toolbar items,
 * the source menu item, compact panels, address editors, the error window, the advanced editors
 * and the dialogs they open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IPAddressControlLib;
using Xunit;
using ZENVAREL.SerialEngine;
using ZENVAREL.SerialEngine.UI;
using ZENVAREL.SerialEngine.UI.Editors;
using ZENVAREL.Shell;

namespace ZENVAREL.Tests
{
	/// <summary>
	/// The windows part driven through its controls on a shown form, with the program's parts joined.
	/// </summary>
	public class WindowsTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with a composition that
		/// has no sources.
		/// </summary>
		private readonly Composition m_App = new Composition();
		/// <summary>
		/// Every control a test shows is added to this one form; disposing the form also disposes
		/// them.
		/// </summary>
		private readonly Form m_Form = new Form { ClientSize = new Size(460, 400) };
		/// <summary>
		/// Written from the timer tick inside a modal loop and checked by Modal once the dialog has
		/// closed; it starts null for each test.
		/// </summary>
		private Exception m_DialogFault;

		public void Dispose()
		{
			m_Form.Dispose();
			m_App.Dispose();
		}

		private SerialSourceManager Sources => m_App.SourceManager;

		/// <summary>
		/// A private field (a control) by name, looked up through the base classes.
		/// </summary>
		private static T F<T>(object o, string strName)
		{
			// Each base type is searched in turn because GetField never returns a private field
			// declared in a base class; for example, a control declared in a shared editor base
			// class is found from its subclass.
			for (var t = o.GetType(); t != null; t = t.BaseType)
			{
				var fi = t.GetField(strName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (fi != null)
					return (T)fi.GetValue(o);
			}
			// A named exception rather than a null cast when no type in the chain declares the
			// field.
			throw new MissingFieldException(o.GetType().Name, strName);
		}

		/// <summary>
		/// Raises what WinForms raises on user input: a click, a committed pick, focus leaving.
		/// </summary>
		private static void On(object c, string strEvent)
		{
			// The exact single-EventArgs overload is asked for, so "Click" reaches
			// OnClick(EventArgs) and "SelectionChangeCommitted" reaches
			// OnSelectionChangeCommitted; DoEvents afterwards lets any posted work finish before
			// the test reads state.
			c.GetType().GetMethod("On" + strEvent, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EventArgs) }, null)
				.Invoke(c, new object[] { EventArgs.Empty });
			Application.DoEvents();
		}

		/// <summary>
		/// Returns the control so a call can be chained, as Edit does with BringToFront.
		/// </summary>
		private T Show<T>(T c) where T : Control
		{
			m_Form.Controls.Add(c);
			m_Form.Show();
			Application.DoEvents();
			return c;
		}

		private ISourceEditor Edit(SerialSource Source)
		{
			var Editor = m_App.SourceEditorManager.CreateAdvancedPanelFor(Source);
			// Editors overlap on the one form, so the newest is brought to the front of the
			// z-order.
			Show(Editor.UI).BringToFront();
			return Editor;
		}

		/// <summary>
		/// A five-second limit measured by a stopwatch; messages are pumped between checks and the
		/// final check is asserted.
		/// </summary>
		private static void Until(Func<bool> fnDone)
		{
			var sw = Stopwatch.StartNew();
			while (!fnDone() && sw.ElapsedMilliseconds < 5000)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(fnDone());
		}

		/// <summary>
		/// Acts on the modal dialog once it shows (the timer ticks in the dialog's own loop); a
		/// failed assertion cancels the dialog and is kept for Modal to rethrow.
		/// </summary>
		private void Modal<TForm>(Button Opener, Action<TForm> fnAct) where TForm : Form
		{
			// A WinForms timer ticks on the UI thread, and PerformClick below does not return
			// until the dialog closes, so the ticks run inside the dialog's ShowDialog loop.
			using (var t = new System.Windows.Forms.Timer { Interval = 50 })
			{
				t.Tick += (s, e) =>
				{
					var f = Application.OpenForms.OfType<TForm>().FirstOrDefault(x => x.Visible);
					if (f == null)
						return;
					// Stopped before acting so fnAct runs once even if it pumps messages itself.
					t.Stop();
					// Setting DialogResult on a modal form closes it, so a failing check still
					// lets PerformClick return; the exception is rethrown through the assertion
					// below.
					try { fnAct(f); }
					catch (Exception ex) { m_DialogFault = ex; f.DialogResult = DialogResult.Cancel; }
				};
				t.Start();
				Opener.PerformClick();
			}
			// ToString puts the full exception text, with its stack, into the failure message.
			Assert.Null(m_DialogFault?.ToString());
		}

		/// <summary>
		/// The windows part's resources and settings (internal; its InternalsVisibleTo is not emitted).
		/// </summary>
		private static object Property(string strClass, string strName, object o = null)
		{
			// With an object the property is read from its type; without one the class is found by
			// name in the windows assembly, so Property("Settings", "Default") reads the static
			// settings object and Property(null, "RS232BaudRates", that object) reads a property
			// of it.
			var t = o?.GetType() ?? typeof(ccPortCombo).Assembly.GetType("ZENVAREL.SerialEngine.UI.Properties." + strClass);
			return t.GetProperty(strName, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		/// <summary>
		/// The port combo's first child control is taken as its list.
		/// </summary>
		private static ComboBox PortList(ccPortCombo c) => (ComboBox)c.Controls[0];

		private static void Pick(ComboBox c, Func<object, bool> fnWhich, bool bCommit = true)
		{
			// First throws if no item matches; with bCommit false only SelectedItem changes, as
			// code would set it, and no committed pick is raised.
			c.SelectedItem = c.Items.Cast<object>().First(fnWhich);
			if (bCommit)
				On(c, "SelectionChangeCommitted");
		}

		/// <summary>
		/// Port items are compared through their Name field, found by F through base types.
		/// </summary>
		private static bool IsPort(object Item, PtyPair Pair) => F<RS232PortName>(Item, "Name").Port == Pair.PortName;

		[Fact]
		public void ToolbarListsPortsAndBaudRatesAndItsConnectImageFollowsChecked()
		{
			using (var Pair = new PtyPair())
			{
				var Ports = new ToolStripPortSelector();
				var Rates = new ToolStripBaudRateSelector();
				var Connect = new ToolStripButtonConnect();
				var Strip = new ToolStrip();
				Strip.Items.AddRange(new ToolStripItem[] { Ports, Rates, Connect });
				Show(Strip);
				// The selector lists ports as they exist when it is made; a pair made later shows
				// only after DropDown raises a refresh.
				Assert.Contains(Pair.PortName, Ports.Items.Cast<RS232PortName>().Select(x => x.Port));
				using (var Later = new PtyPair())
				{
					On(Ports, "DropDown");
					Assert.Contains(Later.PortName, Ports.Items.Cast<RS232PortName>().Select(x => x.Port));
				}

				// The baud rate list must be exactly the rates held in the windows part's
				// settings, in the same order.
				Assert.Equal(((System.Collections.Specialized.StringCollection)Property(null, "RS232BaudRates", Property("Settings", "Default"))).Cast<string>().Select(int.Parse), Rates.Items.Cast<int>());
				Assert.Equal(9600, Rates.SelectedBaudRate);
				// 100000 is not in the list, and reading back gives 115200.
				Rates.SelectedBaudRate = 100000;
				Assert.Equal(115200, Rates.SelectedBaudRate);

				// The placeholders are blank, so the image is checked for being replaced.
				var Before = Connect.Image;
				Connect.Checked = true;
				Assert.NotSame(Before, Connect.Image);
			}
		}

		[Fact]
		public void SourceItemRaisesItsEventsAndShowsTheCurrentSourceInBold()
		{
			// Current is the source the menu treats as current; only the item made for it shows
			// bold.
			var Current = Sources.CreateSource<LoopbackSource>();
			var Other = Sources.CreateSource<SharedUDPPort>();
			var Item = new ToolStripSourceItem(Other, Current);
			var CurrentItem = new ToolStripSourceItem(Current, Current);
			var Strip = new ToolStrip();
			Strip.Items.AddRange(new ToolStripItem[] { Item, CurrentItem });
			Show(Strip);

			var Raised = new List<string>();
			Item.Click += (s, e) => Raised.Add("Click " + (s == Item));
			Item.ApplyAll += (s, e) => Raised.Add("ApplyAll " + (s == Item));
			Item.ApplyMatching += (s, e) => Raised.Add("ApplyMatching " + (s == Item));
			// Clicking the label and the apply-current button both raise the item's Click, giving
			// the two "Click True" entries.
			On(F<Label>(Item.Control, "lblSource"), "Click");
			F<Button>(Item.Control, "bttnApplyCurrent").PerformClick();
			F<Button>(Item.Control, "bttnApplyAll").PerformClick();
			F<Button>(Item.Control, "bttnApplyMatching").PerformClick();
			Assert.Equal(new[] { "Click True", "Click True", "ApplyAll True", "ApplyMatching True" }, Raised);

			Assert.Equal(Other.Id, Item.Tag);
			Assert.Equal(Other.DisplayName, F<Label>(Item.Control, "lblSource").Text);
			Assert.False(F<Label>(Item.Control, "lblSource").Font.Bold);
			Assert.True(F<Label>(CurrentItem.Control, "lblSource").Font.Bold);
		}

		[Fact]
		public void CompactPanelsConnectPickAPortAndEditTheDestination()
		{
			using (var Pair = new PtyPair())
			{
				var Serial = Sources.CreateSource<SharedRS232Port>();
				var SerialPanel = Show(new ccSerialSourcePanel(Serial));
				// No commit is raised, yet the source's port follows the selection.
				Pick(PortList(F<ccPortCombo>(SerialPanel, "ccPort")), x => IsPort(x, Pair), false);
				Assert.Equal(Pair.PortName, Serial.PortName.Port);

				var Udp = Sources.CreateSource<SharedUDPPort>();
				// Binding to port 0 gets an unused port from the OS; the client is disposed at
				// once so the source can bind that port.
				using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
					Udp.PortNumber = (ushort)((IPEndPoint)u.Client.LocalEndPoint).Port;
				var UdpPanel = Show(new ccUDPSourcePanel(Udp));
				var Types = F<ComboBox>(UdpPanel, "cbAddressType");
				// The address type items are the editor controls themselves, so the DNS editor's
				// text box is read from the selected item.
				Pick(Types, x => x is ccDNSEndPoint);
				F<TextBox>(Types.SelectedItem, "txtServer").Text = "localhost";
				Assert.Equal("localhost", Assert.IsType<DNSAddress>(Udp.DefaultDestination).Server);

				var Loop = Sources.CreateSource<LoopbackSource>();
				var LoopPanel = Show(new ccGenericSourcePanel(Loop));

				// Each compact panel connects and disconnects its own source through its check
				// box, and both the box and the source must follow.
				foreach (var (Panel, Source) in new (Control, SerialSource)[] { (SerialPanel, Serial), (UdpPanel, Udp), (LoopPanel, Loop) })
				{
					var Connect = F<CheckBox>(Panel, "chkConnect");
					On(Connect, "Click");
					Until(() => Source.IsConnected && Connect.Checked);
					// Only while the UDP source is connected is its address type list disabled.
					Assert.Equal(Source != Udp, Types.Enabled);
					On(Connect, "Click");
					Until(() => !Source.IsConnected && !Connect.Checked);
				}
				Assert.True(Types.Enabled);
			}

			// A panel made while its source connects shows it connecting, then connected.
			var Slow = new SlowLoopback(m_App.ProtocolManager);
			Sources.AddSource(Slow);
			// The connect starts before the panel exists, so the panel must read the Connecting
			// state when it is made and show itself checked.
			var Pending = Slow.ConnectAsync();
			var SlowConnect = F<CheckBox>(Show(new ccGenericSourcePanel(Slow)), "chkConnect");
			Assert.True(SlowConnect.Checked);
			Slow.Go();
			// Go releases the slow connect; five seconds is the limit for the pending task.
			Assert.True(Pending.Wait(5000));
			Until(() => Slow.IsConnected && SlowConnect.Checked);
		}

		[Fact]
		public void PanelLabelsKeepTheSourcesNameWhenItsPortChanges()
		{
			var Udp = Sources.CreateSource<SharedUDPPort>();
			var Server = Sources.CreateSource<SharedTCPServerPort>();
			var UdpLabel = F<Label>(Show(new ccUDPSourcePanel(Udp)), "lblSourceName");
			var ServerLabel = F<Label>(Show(new ccGenericSourcePanel(Server)), "lblSourceName");

			// Port changes come first to show that the labels keep the display name and then
			// follow a rename.
			Udp.PortNumber = 8889;
			Server.PortNumber = 11001;
			Assert.Equal(Udp.DisplayName, UdpLabel.Text);
			Assert.Equal(Server.DisplayName, ServerLabel.Text);
			Udp.DisplayName = "Bench";
			Server.DisplayName = "Rig";
			Assert.Equal(new[] { "Bench", "Rig" }, new[] { UdpLabel.Text, ServerLabel.Text });
		}

		[Fact]
		public void MixedAddressEditorSwitchesEditorsAndReportsTheEndPointTypedIn()
		{
			var Types = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
			var Editor = new ccMixedAddressEditor { Selector = Types, Location = new Point(0, 30), Size = new Size(330, 23) };
			var Seen = new List<IInternetAddress>();
			Editor.EndPointChanged += (s, e) => Seen.Add(e.EndPoint);
			Show(Types);
			Show(Editor);

			// Showing the program's address raises nothing back.
			Editor.Edit(RawIPAddress.LocalHost(5000));
			var IP = Assert.IsType<ccIPEndPoint>(Types.SelectedItem);
			Assert.Empty(Seen);

			// Switching to the DNS editor keeps port 5000, so typing the server gives
			// localhost:5000.
			Pick(Types, x => x is ccDNSEndPoint);
			F<TextBox>(Types.SelectedItem, "txtServer").Text = "localhost";
			var Dns = Assert.IsType<DNSAddress>(Seen.Last());
			Assert.Equal(("localhost", 5000), (Dns.Server, Dns.Port));

			Pick(Types, x => x is ccIPEndPoint);
			Assert.Equal("127.0.0.1:5000", Assert.IsType<RawIPAddress>(Seen.Last()).EndPoint.ToString());
			var Address = F<IPAddressControl>(IP, "ipDestination");
			Address.Text = "127.0.0.2";
			// The IP text is only reported once Validated is raised; the port box reports on its
			// value change alone.
			On(Address, "Validated");
			F<NumericUpDown>(IP, "numDestinationPort").Value = 5001;
			Assert.Equal(new[] { "127.0.0.2:5000", "127.0.0.2:5001" }, Seen.Skip(Seen.Count - 2).Select(x => ((RawIPAddress)x).EndPoint.ToString()));
			Address.Text = "127.0.0.1";
			On(Address, "Validated");
			Assert.Equal("127.0.0.1:5001", ((RawIPAddress)Seen.Last()).EndPoint.ToString());
			// The same IP editor instance is reused each time its type is picked again.
			Assert.Same(IP, Editor.Controls[0]);
		}

		[Fact]
		public void ErrorDestinationShowsErrorsInOneWindowThatShowsAgainAfterClosing()
		{
			Show(new Label());
			// The destination is given the host form, which becomes the owner of its error window.
			var Destination = new SerialErrorDestination(m_Form);
			var Loop = Sources.CreateSource<LoopbackSource>();
			Destination.RaiseError("first");
			// One error comes from the UI thread and one from a worker with an end point, so both
			// calling paths are covered.
			var Worker = new Thread(() => Destination.RaiseError(Loop.DefaultDataEndPoint, "second"));
			Worker.Start();
			Worker.Join();

			using (var Window = F<frmCommunicationError>(Destination, "m_frmErrorWindow"))
			{
				var Lines = F<ListBox>(Window, "lstErrors").Items;
				// Polled with Until, pumping messages, rather than read at once after Join.
				Until(() => Lines.Count == 2);
				Assert.True(Window.Visible);
				Assert.Same(m_Form, Window.Owner);
				// Without an end point the line ends in two spaces then the message; with one it
				// ends in the end point's name, a colon and the message.
				Assert.EndsWith("  first", (string)Lines[0]);
				Assert.EndsWith(Loop.DefaultDataEndPoint.DisplayName + ": second", (string)Lines[1]);

				// Closing hides the window: a later error shows the same instance again with all
				// three lines.
				Window.Close();
				Application.DoEvents();
				Assert.False(Window.Visible);
				Destination.RaiseError("third");
				Assert.True(Window.Visible);
				Assert.Equal(3, Lines.Count);
				Assert.Same(Window, F<frmCommunicationError>(Destination, "m_frmErrorWindow"));
			}
		}

		[Fact]
		public void XBeeAdvancedButtonChangesTheSourcesConfiguration()
		{
			var XBee = Sources.CreateSource<SharedXbeePort>();
			var Editor = Assert.IsType<ccXBee>(Edit(XBee));
			int nModified = 0;
			Editor.SourceModified += (s, e) => nModified++;

			Modal<frmRS232Configuration>(F<Button>(Editor, "bttnAdvanced"), f =>
			{
				// A baud rate that is not a number keeps the dialog open.
				F<ComboBox>(f, "cbBaudRate").Text = "fast";
				F<Button>(f, "bttnOK").PerformClick();
				Assert.True(f.Visible);

				F<ComboBox>(f, "cbBaudRate").Text = "57600";
				F<NumericUpDown>(f, "numDataBits").Value = 7;
				F<ComboBox>(f, "cbParity").SelectedItem = Parity.Even;
				F<ComboBox>(f, "cbStopBits").SelectedItem = StopBits.Two;
				F<ComboBox>(f, "cbHandshake").SelectedItem = Handshake.RequestToSend;
				F<CheckBox>(f, "chkDTR").Checked = false;
				F<Button>(f, "bttnOK").PerformClick();
			});

			var c = XBee.Configuration;
			// Unchecking DTR ends up as DisableDTR true, while DisableRTS stays false.
			Assert.Equal(new object[] { 57600, 7, Parity.Even, StopBits.Two, Handshake.RequestToSend, true, false },
				new object[] { c.BaudRate, c.DataBits, c.Parity, c.StopBits, c.Handshaking, c.DisableDTR, c.DisableRTS });
			// The editor's own baud combo picks up the rate set in the dialog.
			Assert.Equal(57600, F<ComboBox>(Editor, "cbBaudRate").SelectedItem);
			Assert.True(nModified > 0);
		}

		[Fact]
		public void AnEditorsConnectClickStaysBehindTheLicenceGate()
		{
			var Loop = Sources.CreateSource<LoopbackSource>();
			var Connect = F<ccConnectButton>(Edit(Loop), "ccConnectButton1");
			// The button is enabled, yet its click neither connects nor stays checked.
			Assert.True(Connect.Enabled);
			On(Connect, "Click");
			Assert.False(Loop.IsConnected);
			Assert.Equal(CheckState.Unchecked, Connect.CheckState);

			// Connected elsewhere, the button follows, also where it may not start a connect, and
			// disconnecting is not gated.
			Connect.CanConnect = false;
			Assert.False(Connect.Enabled);
			Loop.ConnectAsync().Wait();
			Until(() => Connect.Checked && Connect.Enabled);
			On(Connect, "Click");
			Assert.False(Loop.IsConnected);
		}

		[Fact]
		public void CreatableSourcesListEveryKindAndEveryPortAndEachAddsASource()
		{
			using (var Pair = new PtyPair())
			{
				// Each creatable source list is flattened into one list of creators, one per kind
				// and one per serial port.
				var Creators = m_App.SourceEditorManager.GetCreatableSources().SelectMany(x => x.GetCreatableSourcesSnapshot()).ToList();
				var astrKinds = new[] { "Serial Port", "XBee Radio", "UDP Port", "TCP Server", "TCP Client", "Merged Sources", "Loopback" };
				Assert.Equal(astrKinds.OrderBy(x => x), Creators.Select(x => x.Label).Where(astrKinds.Contains).OrderBy(x => x));
				// The count is the seven kinds plus one entry for each serial port name the port
				// manager returns.
				Assert.Equal(astrKinds.Length + m_App.PortManager.GetSerialPortNames(false, false, false, null).Count, Creators.Count);

				// Each creator adds one source; the app starts empty, so the created sources are
				// exactly the manager's sources.
				var Made = Creators.ToDictionary(x => x, x => x.Create(Sources, m_App.SourceEditorManager.Site));
				Assert.Equal(Made.Values.OrderBy(x => x.Id), Sources.Sources.OrderBy(x => x.Id));
				Assert.Equal(new[] { typeof(SharedRS232Port), typeof(SharedXbeePort), typeof(SharedUDPPort), typeof(SharedTCPServerPort), typeof(SharedTCPClientPort), typeof(SharedMergedSource), typeof(LoopbackSource) },
					astrKinds.Select(s => Made.Single(x => x.Key.Label == s).Value.GetType()));
				// The port entry whose label holds the pair's name makes a serial source already
				// set to that port.
				var OnPair = (SharedRS232Port)Made.Single(x => x.Key.Label.Contains(Pair.PortName)).Value;
				Assert.Equal(Pair.PortName, OnPair.PortName.Port);
			}
		}

		[Fact]
		public void EditorsOfEveryKindEditTheirSourceAndRemoveIt()
		{
			using (var Pair = new PtyPair())
			{
				var Serial = Sources.CreateSource<SharedRS232Port>();
				var Udp = Sources.CreateSource<SharedUDPPort>();
				var Server = Sources.CreateSource<SharedTCPServerPort>();
				var Client = Sources.CreateSource<SharedTCPClientPort>();
				var Loop = Sources.CreateSource<LoopbackSource>();
				var Editors = new SerialSource[] { Serial, Udp, Server, Client, Loop }.Select(Edit).ToList();
				Assert.Equal(new[] { typeof(ccRS232), typeof(ccUDP), typeof(ccTCPServer), typeof(ccTCPClient), typeof(ccLoopback) }, Editors.Select(x => x.GetType()));
				var Modified = new HashSet<object>();
				Editors.ForEach(x => x.SourceModified += (s, e) => Modified.Add(s));

				var RS232 = Editors[0];
				// The serial editor's connect button stays disabled until a port is picked.
				Assert.False(F<ccConnectButton>(RS232, "ccConnectButton1").Enabled);
				Pick(PortList(F<ccPortCombo>(RS232, "ccPort")), x => IsPort(x, Pair));
				Assert.Equal(Pair.PortName, Serial.PortName.Port);
				Assert.True(F<ccConnectButton>(RS232, "ccConnectButton1").Enabled);
				Pick(F<ComboBox>(RS232, "cbBaudRate"), x => (int)x == 57600);
				Assert.Equal(57600, Serial.BaudRate);
				// A baud rate set on the source shows as text in the editor's combo.
				Serial.BaudRate = 19200;
				Assert.Equal("19200", F<ComboBox>(RS232, "cbBaudRate").Text);

				F<NumericUpDown>(Editors[1], "numPort").Value = 9100;
				Assert.Equal(9100, Udp.PortNumber);
				var Types = F<ComboBox>(Editors[1], "cbAddressType");
				Pick(Types, x => x is ccDNSEndPoint);
				F<TextBox>(Types.SelectedItem, "txtServer").Text = "localhost";
				Assert.Equal("localhost", Udp.DefaultDestination.Server);

				F<NumericUpDown>(Editors[2], "numPort").Value = 11002;
				Assert.Equal(11002, Server.PortNumber);

				// A new client editor starts with the IP editor selected.
				var IP = (ccIPEndPoint)F<ComboBox>(Editors[3], "cbAddressType").SelectedItem;
				F<NumericUpDown>(IP, "numDestinationPort").Value = 4321;
				Assert.Equal(4321, Assert.IsType<RawIPAddress>(Client.Destination).Port);

				foreach (var Editor in Editors)
				{
					F<TextBox>(Editor, "txtName").Text = "Renamed";
					Assert.Equal("Renamed", Editor.Source.DisplayName);
					Editor.Source.DisplayName = "Named elsewhere";
					// The rename made on the source is waited for with Until before the remove
					// click.
					Until(() => F<TextBox>(Editor, "txtName").Text == "Named elsewhere");
					F<Button>(Editor, "bttnRemove").PerformClick();
					Assert.DoesNotContain(Editor.Source, Sources.Sources);
				}
				// Modified holds each sender once, so every editor must have raised SourceModified
				// at least once.
				Assert.Equal(Editors.Count, Modified.Count);
			}
		}

		[Fact]
		public void MergedEditorMakesTheTickedSourcesTheMembers()
		{
			var First = Sources.CreateSource<LoopbackSource>();
			var Second = Sources.CreateSource<LoopbackSource>();
			// A second merged source is made so the dialog's list can be checked to hold only the
			// loopbacks.
			Sources.CreateSource<SharedMergedSource>();
			var Merged = Sources.CreateSource<SharedMergedSource>();
			var Editor = Assert.IsType<ccMergedSourcesEditor>(Edit(Merged));

			Modal<frmSelectSources>(F<Button>(Editor, "bttnSelect"), f =>
			{
				var List = F<CheckedListBox>(f, "clbSources");
				Assert.Equal(new[] { First, Second }, List.Items.Cast<SerialSource>());
				// Only the second item, Second, is ticked, so only it becomes a member.
				List.SetItemChecked(1, true);
				F<Button>(f, "bttnOK").PerformClick();
			});

			Assert.True(Merged.Includes(Second));
			Assert.False(Merged.Includes(First));
			Assert.Equal(Merged.PortDisplayName, F<Label>(Editor, "lblSources").Text);
			Assert.Contains(Second.DisplayName, Merged.PortDisplayName);
		}
	}
}
