/*
 * Tests name resolution through mDNS. The environment variable ZENVAREL_MDNS_SERVICES is pointed
 * at a temporary file of "host service address port" lines, which serve as the advertised
 * services. The variable is set before the Composition is built and cleared after it is disposed.
 * The tests cover a TCP client and a UDP port reaching local sockets by service name, an error for
 * an unlisted host, and the endpoint editor listing services and hosts and raising the chosen one.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine;
using ZENVAREL.SerialEngine.UI.Editors;
using ZENVAREL.Services;
using ZENVAREL.Shell;

namespace ZENVAREL.Tests
{
	public class MDNSTests : IDisposable
	{
		private readonly string m_strFile = Path.GetTempFileName();
		private readonly Composition m_App;

		public MDNSTests()
		{
			// Set before the Composition is created, so it is already in place while the
			// application starts.
			Environment.SetEnvironmentVariable("ZENVAREL_MDNS_SERVICES", m_strFile);
			m_App = new Composition();
		}

		public void Dispose()
		{
			m_App.Dispose();
			Environment.SetEnvironmentVariable("ZENVAREL_MDNS_SERVICES", null);
			File.Delete(m_strFile);
		}

		private static byte[] Bytes(string s) => Encoding.ASCII.GetBytes(s);

		/// <summary>
		/// Calls the protected method named "On" plus the event name, for example OnDropDown for
		/// "DropDown", to raise the event as the UI would.
		/// </summary>
		private static void Raise(Control c, string strEvent) =>
			c.GetType().GetMethod("On" + strEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });

		[Fact]
		public void TcpClientAndUdpReachAnAdvertisedService()
		{
			// Port 0 lets the system choose a free port, which is then written into the services
			// file.
			var Listener = new TcpListener(IPAddress.Loopback, 0);
			Listener.Start();
			using (var Peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			try
			{
				// Both lines use the host "bench" and differ only in service type, so resolution
				// has to match on the service as well as the host.
				File.WriteAllLines(m_strFile, new[] {
					$"bench _telnet._tcp 127.0.0.1 {((IPEndPoint)Listener.LocalEndpoint).Port}",
					$"bench _echo._udp 127.0.0.1 {((IPEndPoint)Peer.Client.LocalEndPoint).Port}" });
				var Source = m_App.SourceManager.CreateSource<SharedTCPClientPort>();
				Source.Destination = new MulticastDNSAddress("bench", "_telnet._tcp");
				var Data = Received.On(Source);
				Source.ConnectAsync().Wait();
				using (var Client = Listener.AcceptTcpClient())
				{
					var Stream = Client.GetStream();
					Stream.Write(Bytes("ping"), 0, 4);
					Assert.Equal("ping", Data.Text(4));
					Source.Write(Bytes("pong"), 0, 4);
					var aby = new byte[4];
					Stream.ReadTimeout = 5000;
					Assert.Equal(4, Stream.Read(aby, 0, 4));
					Assert.Equal("pong", Encoding.ASCII.GetString(aby));
					Source.Disconnect();
				}

				var Udp = m_App.SourceManager.CreateSource<SharedUDPPort>();
				Udp.PortNumber = 0;
				Udp.DefaultDestination = new MulticastDNSAddress("bench", "_echo._udp");
				Udp.ConnectAsync().Wait();
				Udp.Write(Bytes("hi"), 0, 2);
				Udp.Disconnect();
				// The source was already disconnected, but UDP datagrams wait in the bound peer
				// socket's buffer, so starting the receive now still gets "hi".
				var Got = Peer.ReceiveAsync();
				Assert.True(Got.Wait(5000), "nothing sent");
				Assert.Equal("hi", Encoding.ASCII.GetString(Got.Result.Buffer));
			}
			finally
			{
				Listener.Stop();
			}
		}

		[Fact]
		public void UnknownNameReportsUnableToResolve()
		{
			File.WriteAllText(m_strFile, "bench _telnet._tcp 127.0.0.1 23\n");
			var Errors = new Errors();
			m_App.ProtocolManager.GlobalDataHandlers.Register<IErrorDestination>(Errors);
			var Source = m_App.SourceManager.CreateSource<SharedTCPClientPort>();
			Source.Destination = new MulticastDNSAddress("other", "_telnet._tcp");
			Source.ConnectAsync().Wait();
			// The error text names the host and service joined by a dot.
			Assert.Equal("Unable to resolve other._telnet._tcp", Errors.Next());
			Assert.False(Source.IsConnected);
		}

		[Fact]
		public void EditorListsServicesAndHostsAndRaisesTheChosenOne()
		{
			File.WriteAllLines(m_strFile, new[] { "bench _telnet._tcp 127.0.0.1 23", "meter _modbus._tcp 127.0.0.1 502", "lab _telnet._tcp 127.0.0.1 2323" });
			// Starts browsing on the mDNS service taken from the global services before the editor
			// is built.
			AppServices.GetService<IMDNSService>().AutoStartBrowsing();
			using (var frm = new Form())
			{
				var Editor = new ccMDNSEndPoint();
				frm.Controls.Add(Editor);
				frm.Show();
				IInternetAddress Chosen = null;
				Editor.EndPointChanged += (s, e) => Chosen = e.EndPoint;
				var Service = (ComboBox)Editor.Controls.Find("cbService", true)[0];
				var Remote = (ComboBox)Editor.Controls.Find("cbRemote", true)[0];

				Raise(Service, "DropDown");
				// The file has two _telnet._tcp entries, yet only one item appears, in first-seen
				// order, so duplicate services are merged.
				Assert.Equal(new[] { "_telnet._tcp", "_modbus._tcp" }, Service.Items.Cast<string>());
				Service.SelectedIndex = 0;
				Raise(Remote, "DropDown");
				// Hosts are limited to the chosen service, so "meter", which offers only
				// _modbus._tcp, is absent.
				Assert.Equal(new[] { "bench", "lab" }, Remote.Items.Cast<MulticastDNSServiceName>().Select(x => x.HostName));
				Remote.SelectedIndex = 1;
				// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so it is
				// raised here to make the editor fire EndPointChanged.
				Raise(Remote, "SelectionChangeCommitted");
				Assert.Equal(new MulticastDNSAddress("lab", "_telnet._tcp"), Chosen);

				// Without an mDNS service the Service link does nothing.
				m_App.Services.RemoveService(typeof(IMDNSService));
				var Link = (LinkLabel)Editor.Controls.Find("llService", true)[0];
				// The click carries a null link. The step passes as long as the handler throws
				// nothing when the service is gone.
				typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Link, new object[] { new LinkLabelLinkClickedEventArgs(null) });
			}
		}
	}
}
