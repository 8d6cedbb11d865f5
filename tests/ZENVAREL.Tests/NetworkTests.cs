/*
 * Tests the TCP client, TCP server, UDP and merged sources against plain sockets on the loopback
 * address. Each test uses its own Composition, which Dispose releases. The helpers find free
 * ports, read with five-second timeouts and poll conditions, so a stalled source fails an
 * assertion instead of hanging. Received data comes as packets whose key is the data context, and
 * replies go back through that context's destinations. The last test saves and reloads the sources
 * to check that their settings survive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine;
using ZENVAREL.Shell;

namespace ZENVAREL.Tests
{
	public class NetworkTests : IDisposable
	{
		private static readonly IPAddress Local = IPAddress.Loopback;
		private readonly Composition m_App = new Composition();

		public void Dispose() => m_App.Dispose();

		/// <summary>
		/// Binds port 0 to get a system-chosen port and releases it at once. The port is free when
		/// returned, but nothing holds it for the source that binds it later.
		/// </summary>
		private static int FreeTcpPort()
		{
			var l = new TcpListener(Local, 0);
			l.Start();
			int nPort = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return nPort;
		}

		private static int FreeUdpPort()
		{
			using (var u = new UdpClient(new IPEndPoint(Local, 0)))
				return ((IPEndPoint)u.Client.LocalEndPoint).Port;
		}

		private static byte[] Bytes(string s) => Encoding.ASCII.GetBytes(s);

		/// <summary>
		/// A stream read may return fewer bytes than asked for, so this loops until nLength bytes
		/// arrive. A stall longer than five seconds makes Read throw.
		/// </summary>
		private static string ReadText(NetworkStream s, int nLength)
		{
			var aby = new byte[nLength];
			s.ReadTimeout = 5000;
			for (int n = 0; n < nLength;)
				n += s.Read(aby, n, nLength - n);
			return Encoding.ASCII.GetString(aby);
		}

		private static string ReadText(UdpClient u)
		{
			// If no datagram arrives within five seconds, the test fails with "nothing sent".
			var Task = u.ReceiveAsync();
			Assert.True(Task.Wait(5000), "nothing sent");
			return Encoding.ASCII.GetString(Task.Result.Buffer);
		}

		/// <summary>
		/// Polls every 20 ms for up to five seconds, then evaluates the condition once more so the
		/// assertion reflects the final state.
		/// </summary>
		private static void WaitFor(Func<bool> fnDone)
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			while (!fnDone() && sw.ElapsedMilliseconds < 5000)
				Thread.Sleep(20);
			Assert.True(fnDone());
		}

		private static void Reply(IDataContext Context, string s)
		{
			// Sends through the binary destinations registered on the context. The assertion fails
			// if Invoke returns false.
			Assert.True(Context.DataDestinations.Invoke<IBinaryDestination>(x => x.Send(Context, Bytes(s))));
		}

		[Fact]
		public void TcpClientTalksByAddressAndByNameAndDisconnectsWhenTheServerCloses()
		{
			var Listener = new TcpListener(Local, 0);
			Listener.Start();
			try
			{
				int nPort = ((IPEndPoint)Listener.LocalEndpoint).Port;
				// The same exchange runs twice on one listener: once to the raw loopback address
				// and once through resolving "localhost".
				foreach (var Address in new IInternetAddress[] { RawIPAddress.LocalHost(nPort), new DNSAddress("localhost", nPort) })
				{
					var Source = m_App.SourceManager.CreateSource<SharedTCPClientPort>();
					Source.Destination = Address;
					var Data = Received.On(Source);
					Source.ConnectAsync().Wait();
					// The accept uses a timeout so that a source that never connected fails the
					// test instead of blocking it.
					var Accept = Listener.AcceptTcpClientAsync();
					Assert.True(Accept.Wait(5000), "no connection");
					using (var Peer = Accept.Result)
					{
						var Stream = Peer.GetStream();
						Stream.Write(Bytes("ping"), 0, 4);
						var Packet = Data.Next();
						Assert.Equal("ping", Encoding.ASCII.GetString(Packet.Value));
						Reply(Packet.Key, "pong");
						Assert.Equal("pong", ReadText(Stream, 4));
						Assert.Equal(ConnectionState.Connected, Source.ConnectionState);
					}
					// Disposing Peer closes the server end, and the source must notice this and
					// reach Disconnected within the polling window.
					WaitFor(() => Source.ConnectionState == ConnectionState.Disconnected);
				}

				// Closed and opened again at once, the new connection stays up.
				var Again = m_App.SourceManager.CreateSource<SharedTCPClientPort>();
				Again.Destination = RawIPAddress.LocalHost(nPort);
				Again.ConnectAsync().Wait();
				// Old stays accepted while Again disconnects and reconnects. The listener
				// therefore sees a second, separate connection.
				using (var Old = Listener.AcceptTcpClient())
				{
					WaitFor(() => Again.ConnectionProgress == TcpConnectionProgress.Connected);
					Again.Disconnect();
					Again.ConnectAsync().Wait();
					using (var Peer = Listener.AcceptTcpClient())
					{
						WaitFor(() => Again.ConnectionProgress == TcpConnectionProgress.Connected);
						// The pause gives any late effect of closing the first connection time to
						// show, before checking that the new connection is still Connected.
						Thread.Sleep(300);
						Assert.Equal(ConnectionState.Connected, Again.ConnectionState);
						Again.Write(Bytes("more"), 0, 4);
						Assert.Equal("more", ReadText(Peer.GetStream(), 4));
					}
				}
			}
			finally
			{
				Listener.Stop();
			}
		}

		[Fact]
		public void TcpServerTagsDataWithTheClientAndRepliesToIt()
		{
			var Server = m_App.SourceManager.CreateSource<SharedTCPServerPort>();
			Server.PortNumber = FreeTcpPort();
			var Data = Received.On(Server);
			var Opened = new List<IPEndPoint>();
			var Closed = new List<IPEndPoint>();
			Server.NewConnection += (s, e) => Opened.Add(e.RemoteAddress);
			Server.ConnectionClosed += (s, e) => Closed.Add(e.RemoteAddress);
			Server.ConnectAsync().Wait();
			try
			{
				IPEndPoint Me;
				using (var Client = new TcpClient())
				{
					Client.Connect(Local, Server.PortNumber);
					Me = (IPEndPoint)Client.Client.LocalEndPoint;
					var Stream = Client.GetStream();
					Stream.Write(Bytes("hi"), 0, 2);
					var Packet = Data.Next();
					Assert.Equal("hi", Encoding.ASCII.GetString(Packet.Value));
					// The packet's endpoint carries the client's own local endpoint, which
					// identifies which client sent the data.
					Assert.Equal(new RawIPAddress(Me), Packet.Key.EndPoint.Address);
					Reply(Packet.Key, "yes");
					Assert.Equal("yes", ReadText(Stream, 3));
					// NewConnection fired exactly once, with the same endpoint the client
					// connected from.
					Assert.Equal(new[] { Me }, Opened);
				}
				// ConnectionClosed is raised after the client is disposed and may arrive later,
				// hence the wait.
				WaitFor(() => Closed.Count == 1);
				Assert.Equal(Me, Closed[0]);
			}
			finally
			{
				Server.Disconnect();
			}
		}

		[Fact]
		public void UdpReceivesPerSenderSendsToTheDestinationAndRepliesToASender()
		{
			var Source = m_App.SourceManager.CreateSource<SharedUDPPort>();
			// FreeUdpPort returns an int, and the source takes the port as a ushort.
			Source.PortNumber = (ushort)FreeUdpPort();
			using (var First = new UdpClient(new IPEndPoint(Local, 0)))
			using (var Second = new UdpClient(new IPEndPoint(Local, 0)))
			{
				// First is the default destination for writes. Second only ever sends to the
				// source.
				Source.DefaultDestination = new RawIPAddress((IPEndPoint)First.Client.LocalEndPoint);
				var Data = Received.On(Source);
				Source.ConnectAsync().Wait();
				try
				{
					var To = new IPEndPoint(Local, Source.PortNumber);
					First.Send(Bytes("one"), 3, To);
					var FromFirst = Data.Next();
					Second.Send(Bytes("two"), 3, To);
					var FromSecond = Data.Next();
					Assert.Equal("two", Encoding.ASCII.GetString(FromSecond.Value));
					Assert.Equal(new RawIPAddress((IPEndPoint)Second.Client.LocalEndPoint), FromSecond.Key.EndPoint.Address);
					// Each sender gets its own context, so the keys of the two packets differ.
					Assert.NotSame(FromFirst.Key, FromSecond.Key);

					Source.Write(Bytes("to-dest"), 0, 7);
					Assert.Equal("to-dest", ReadText(First));
					// Writing through the packet's endpoint answers Second, not the default
					// destination First.
					FromSecond.Key.EndPoint.Write(Bytes("back"));
					Assert.Equal("back", ReadText(Second));
				}
				finally
				{
					Source.Disconnect();
				}
			}
		}

		[Fact]
		public void MergedSourceGetsDataOfEitherMemberAndFollowsTheirState()
		{
			var A = m_App.SourceManager.CreateSource<LoopbackSource>();
			var B = m_App.SourceManager.CreateSource<LoopbackSource>();
			var Merged = m_App.SourceManager.CreateSource<SharedMergedSource>();
			Merged.ChangeSources(new[] { A, B });
			var Data = Received.On(Merged);
			// With no member connected, the merged source reports Disconnected.
			Assert.Equal(ConnectionState.Disconnected, Merged.ConnectionState);

			A.ConnectAsync().Wait();
			// With one of two members connected, the state is PartlyConnected, and with both,
			// Connected.
			Assert.Equal(ConnectionState.PartlyConnected, Merged.ConnectionState);
			A.Write(Bytes("a"), 0, 1);
			Assert.Equal("a", Data.Text(1));

			B.ConnectAsync().Wait();
			Assert.Equal(ConnectionState.Connected, Merged.ConnectionState);
			B.Write(Bytes("b"), 0, 1);
			Assert.Equal("b", Data.Text(1));

			Merged.Disconnect();
			// Disconnecting the merged source returns it to Disconnected, although both members
			// had been connected.
			Assert.Equal(ConnectionState.Disconnected, Merged.ConnectionState);
		}

		[Fact]
		public void FailedOpensReportAnErrorAndLeaveTheSourceDisconnected()
		{
			var Errors = new Errors();
			m_App.ProtocolManager.GlobalDataHandlers.Register<IErrorDestination>(Errors);
			var Client = m_App.SourceManager.CreateSource<SharedTCPClientPort>();
			// Nothing listens on the port from FreeTcpPort, so the connect is expected to fail and
			// report an error.
			Client.Destination = RawIPAddress.LocalHost(FreeTcpPort());
			Client.ConnectAsync().Wait();
			Assert.NotNull(Errors.Next());
			WaitFor(() => !Client.IsConnected);

			// Taken keeps the port bound, so the server source cannot listen on it.
			var Taken = new TcpListener(Local, 0);
			Taken.Start();
			try
			{
				var Server = m_App.SourceManager.CreateSource<SharedTCPServerPort>();
				Server.PortNumber = ((IPEndPoint)Taken.LocalEndpoint).Port;
				Server.ConnectAsync().Wait();
				Assert.NotNull(Errors.Next());
				Assert.False(Server.IsConnected);
			}
			finally
			{
				Taken.Stop();
			}
		}

		[Fact]
		public void DisconnectingConnectedTcpSourcesReportsNoError()
		{
			var Errors = new Errors();
			m_App.ProtocolManager.GlobalDataHandlers.Register<IErrorDestination>(Errors);
			var Listener = new TcpListener(Local, 0);
			Listener.Start();
			var Client = m_App.SourceManager.CreateSource<SharedTCPClientPort>();
			Client.Destination = RawIPAddress.LocalHost(((IPEndPoint)Listener.LocalEndpoint).Port);
			var Server = m_App.SourceManager.CreateSource<SharedTCPServerPort>();
			Server.PortNumber = FreeTcpPort();
			var Opened = new ManualResetEventSlim();
			Server.NewConnection += (s, e) => Opened.Set();
			Server.ConnectAsync().Wait();
			using (var Peer = new TcpClient())
			{
				Client.ConnectAsync().Wait();
				var Accepted = Listener.AcceptTcpClient();
				Peer.Connect(Local, Server.PortNumber);
				Assert.True(Opened.Wait(5000));
				WaitFor(() => Client.ConnectionProgress == TcpConnectionProgress.Connected);
				Client.Disconnect();
				Server.Disconnect();
				// Waits 500 ms for any error. If one appears, its text is shown as the failure
				// message.
				Assert.False(Errors.Messages.TryTake(out var strError, 500), strError);
				Accepted.Close();
			}
			Listener.Stop();
		}

		[Fact]
		public void NetworkSourcesLoadBackWithPortDestinationAndName()
		{
			var Client = m_App.SourceManager.CreateSource<SharedTCPClientPort>();
			Client.DisplayName = "Client";
			Client.Destination = new DNSAddress("localhost", 5001);
			var Server = m_App.SourceManager.CreateSource<SharedTCPServerPort>();
			Server.DisplayName = "Server";
			Server.PortNumber = 5002;
			var Udp = m_App.SourceManager.CreateSource<SharedUDPPort>();
			Udp.DisplayName = "Udp";
			Udp.PortNumber = 5003;
			Udp.DefaultDestination = RawIPAddress.LocalHost(5004);
			var Merged = m_App.SourceManager.CreateSource<SharedMergedSource>();
			Merged.DisplayName = "Both";
			Merged.ChangeSources(new SerialSource[] { Client, Udp });

			// Saves m_App and hands the callback another Composition, Other, in which each source
			// is looked up by its saved Id.
			Restart.SaveAndLoad(m_App, Other =>
			{
				// Finds the reloaded source with the same Id, checks that its display name
				// survived, and asserts its type.
				T Back<T>(SerialSource s) where T : SerialSource
				{
					Assert.True(Other.SourceManager.TryGetSource(s.Id, out var b));
					Assert.Equal(s.DisplayName, b.DisplayName);
					return Assert.IsType<T>(b);
				}
				Assert.Equal(new DNSAddress("localhost", 5001), Back<SharedTCPClientPort>(Client).Destination);
				Assert.Equal(5002, Back<SharedTCPServerPort>(Server).PortNumber);
				var UdpBack = Back<SharedUDPPort>(Udp);
				Assert.Equal(5003, UdpBack.PortNumber);
				Assert.Equal(RawIPAddress.LocalHost(5004), UdpBack.DefaultDestination);
				var MergedBack = Back<SharedMergedSource>(Merged);
				// Membership is checked against the reloaded member instances, not the originals.
				Assert.True(MergedBack.Includes(Back<SharedTCPClientPort>(Client)) && MergedBack.Includes(UdpBack));
			});
		}
	}
}
