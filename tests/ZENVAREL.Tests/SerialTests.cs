/*
 * Tests RS-232 sources using socat pseudo-terminal pairs. One end is linked under /dev with a name
 * the port manager lists as a serial port, and the test opens the other end as the device. The
 * tests cover port listing with its add and remove events, descriptions and device ids, sending,
 * receiving and reconnecting, a vanished port disconnecting its source, and saving and loading
 * port settings. The port manager raises its events and notices removals only when the ports are
 * listed, so the tests list ports at chosen points.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;
using ZENVAREL.Persistence;
using ZENVAREL.Protocols.DataInterface;
using ZENVAREL.SerialEngine;
using ZENVAREL.Services;
using ZENVAREL.Shell;

namespace ZENVAREL.Tests
{
	/// <summary>
	/// A socat pseudo-terminal pair: PortName is listed as a serial port, Peer is the device's end.
	/// </summary>
	public sealed class PtyPair : IDisposable
	{
		/// <summary>
		/// Combined with the process id, this gives every pair unique link names, even across test
		/// processes running at the same time.
		/// </summary>
		private static int s_nCount;
		private readonly Process m_Socat;
		private SerialPort m_Peer;

		public PtyPair()
		{
			string strId = Process.GetCurrentProcess().Id + "_" + Interlocked.Increment(ref s_nCount);
			PortName = "/dev/ttyUSB_zv" + strId;
			PeerName = Path.Combine(Path.GetTempPath(), "zvpeer" + strId);
			// Each pty is raw with echo off, so bytes pass through unchanged and nothing written
			// is echoed back. The link options create the two named paths.
			m_Socat = Process.Start(new ProcessStartInfo("socat", $"-d -d pty,raw,echo=0,link={PortName} pty,raw,echo=0,link={PeerName}")
				{ UseShellExecute = false, RedirectStandardError = true });
			// Standard error is redirected and drained by an empty handler, so socat never blocks
			// on a full pipe.
			m_Socat.ErrorDataReceived += (s, e) => { };
			m_Socat.BeginErrorReadLine();
			// Waits up to 100 × 20 ms = 2 s for both links to appear.
			for (int i = 0; i < 100 && !(File.Exists(PortName) && File.Exists(PeerName)); i++)
				Thread.Sleep(20);
			Assert.True(File.Exists(PortName) && File.Exists(PeerName), "socat made no pair");
		}

		public string PortName { get; }

		public string PeerName { get; }

		/// <summary>
		/// The other end, opened on first use; reads time out after five seconds.
		/// </summary>
		public SerialPort Peer
		{
			get
			{
				if (m_Peer == null)
				{
					m_Peer = new SerialPort(PeerName, 115200) { ReadTimeout = 5000 };
					m_Peer.Open();
				}
				return m_Peer;
			}
		}

		[DllImport("libc", SetLastError = true)]
		private static extern int kill(int nPid, int nSignal);

		/// <summary>
		/// Ends socat with SIGTERM, so it removes both links.
		/// </summary>
		public void Dispose()
		{
			m_Peer?.Dispose();
			m_Peer = null;
			if (!m_Socat.HasExited)
			{
				kill(m_Socat.Id, 15);
				// Kills the process outright if it has not ended two seconds after SIGTERM.
				if (!m_Socat.WaitForExit(2000))
					m_Socat.Kill();
			}
			m_Socat.Dispose();
			// The links are deleted in case they outlive socat.
			File.Delete(PortName);
			File.Delete(PeerName);
		}
	}

	public class SerialTests : IDisposable
	{
		private readonly Composition m_App = new Composition();

		public void Dispose() => m_App.Dispose();

		/// <summary>
		/// Uses 115200 baud to match the Peer end and returns the source already connected.
		/// </summary>
		private SharedRS232Port ConnectedSource(PtyPair Pair)
		{
			var Source = m_App.SourceManager.CreateSource<SharedRS232Port>();
			Source.PortName = new RS232PortName(Pair.PortName);
			Source.BaudRate = 115200;
			Source.ConnectAsync().Wait();
			return Source;
		}

		/// <summary>
		/// Exposes the protected SetDescription so a test can attach a description and device id to
		/// a listed port.
		/// </summary>
		private class DescribedPorts : PortManager
		{
			public void Describe(string strPort, string strDescription, string strDeviceId) => SetDescription(strPort, strDescription, strDeviceId);
		}

		private class SentBlocks : IBinaryDataSent
		{
			public readonly List<string> Sent = new List<string>();
			public void ProcessData(byte[] SentData) => Sent.Add(Encoding.ASCII.GetString(SentData));
		}

		/// <summary>
		/// Listing ports also raises PortAdded and PortRemoved for changes since the previous
		/// listing.
		/// </summary>
		private List<string> Ports() => m_App.PortManager.GetSerialPortNames(false, false, false, null).Select(x => x.Name.Port).ToList();

		[Fact]
		public void PortListingShowsAPairAndReportsItsComingAndGoing()
		{
			// On this platform the start makes no arbiter and goes on.
			Assert.Null(m_App.ConnectionArbiter);
			Assert.Null(m_App.Services.GetService(typeof(IExternalConnectionArbiter)));

			var Added = new List<string>();
			var Removed = new List<string>();
			m_App.PortManager.PortAdded += (s, e) => Added.Add(e.Port.Port);
			m_App.PortManager.PortRemoved += (s, e) => Removed.Add(e.Port.Port);
			// The first listing sets the baseline, so the pair created next shows up as added.
			Ports();

			string strPort;
			using (var Pair = new PtyPair())
			{
				strPort = Pair.PortName;
				Assert.Contains(strPort, Ports());
				Assert.Contains(strPort, Added);
				Assert.DoesNotContain(strPort, Removed);

				// A description and device id that the platform reports are listed with the port.
				using (var Described = new DescribedPorts())
				{
					// The port is listed once first so that it is known before its description is
					// set.
					Described.GetSerialPortNames(false, false, false, null);
					Described.Describe(strPort, "Bench meter", "USB\\VID_0403");
					var Name = Described.GetSerialPortNames(false, false, false, null).Single(x => x.Name.Port == strPort).Name;
					Assert.Equal(("Bench meter", "USB\\VID_0403"), (Name.Description, Name.DeviceId));
				}
			}

			Assert.DoesNotContain(strPort, Ports());
			Assert.Contains(strPort, Removed);
		}

		[Fact]
		public void ASerialSourceReceivesSendsAndReconnectsWithoutLoss()
		{
			using (var Pair = new PtyPair())
			{
				var Source = ConnectedSource(Pair);
				Assert.True(Source.IsConnected);
				var Data = Received.On(Source);

				Pair.Peer.Write("hello\n");
				Assert.Equal("hello\n", Data.Text(6));
				var Sent = new SentBlocks();
				Source.DataDestinations.Register<IBinaryDataSent>(Sent);
				// Offset 1 and count 6 send "world\n" and skip both brackets.
				Source.Write(Encoding.ASCII.GetBytes("[world\n]"), 1, 6);
				Assert.Equal("world", Pair.Peer.ReadLine());
				// The sent-data handler receives exactly the block that was written, newline
				// included.
				Assert.Equal(new[] { "world\n" }, Sent.Sent);

				// Mono's read on a closed port lives on and may take the next line, so three rounds.
				for (int i = 0; i < 3; i++)
				{
					Source.Disconnect();
					Assert.False(Source.IsConnected);
					Source.ConnectAsync().Wait();
					Pair.Peer.Write("again" + i + "\n");
					Assert.Equal("again" + i + "\n", Data.Text(7));
				}
				// After the three rounds, no extra data remains queued.
				Assert.True(Data.Empty());
			}
		}

		[Fact]
		public void ARemovedPortDisconnectsItsSource()
		{
			// The port manager is the same instance the global services return, which the source
			// relies on to learn of removals.
			Assert.Same(m_App.PortManager, AppServices.GetService<IPortManager>());
			SharedRS232Port Source;
			using (var Pair = new PtyPair())
			{
				Assert.Contains(Pair.PortName, Ports());
				Source = ConnectedSource(Pair);
				Assert.True(Source.IsConnected);
			}

			// The pair is gone, but the source stays connected until the next listing notices the
			// removal.
			Assert.True(Source.IsConnected);
			Ports();
			Assert.False(Source.IsConnected);
		}

		[Fact]
		public void ASavedSerialSourceLoadsBackWithPortBaudRateAndConfiguration()
		{
			using (var Pair = new PtyPair())
			{
				var Source = m_App.SourceManager.CreateSource<SharedRS232Port>();
				Source.PortName = new RS232PortName(Pair.PortName);
				// All values differ from their defaults, so each one that survives shows it was
				// saved.
				Source.Configuration = new RS232PortConfiguration { BaudRate = 115200, DataBits = 7, Parity = Parity.Even, StopBits = StopBits.Two, Handshaking = Handshake.XOnXOff, DisableDTR = true };

				Restart.SaveAndLoad(m_App, Other =>
				{
					Assert.True(Other.SourceManager.TryGetSource(Source.Id, out var Back));
					var Loaded = Assert.IsType<SharedRS232Port>(Back);
					Assert.True(Loaded.PortName.Equals(Source.PortName));
					Assert.Equal(115200, Loaded.BaudRate);
					var Config = Loaded.Configuration;
					// DisableRTS was never set and comes back false.
					Assert.Equal(new object[] { 7, Parity.Even, StopBits.Two, Handshake.XOnXOff, true, false },
						new object[] { Config.DataBits, Config.Parity, Config.StopBits, Config.Handshaking, Config.DisableDTR, Config.DisableRTS });
					Loaded.ConnectAsync().Wait();
					Assert.True(Loaded.IsConnected);
					Loaded.Disconnect();
				});

				// Saved with user settings only, the port loads back and the configuration stays.
				string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zvp");
				try
				{
					using (var Store = new ProjectStore(strFile))
					{
						// Saves the source with user scope only into a separate file.
						using (var Writer = new StoreWriter(Store.GetContainer("serial"), PersistentScope.User))
							Source.Save(Writer);
						Store.Commit();
					}
					var Other = m_App.SourceManager.CreateSource<SharedRS232Port>();
					using (var Store = new ProjectStore(strFile))
						Other.Load(new StoreReader(Store.GetContainer("serial")));
					Assert.True(Other.PortName.Equals(Source.PortName));
					// The baud rate comes back as the default configuration's value, not the
					// 115200 set on Source.
					Assert.Equal(new RS232PortConfiguration().BaudRate, Other.BaudRate);
				}
				finally
				{
					File.Delete(strFile);
				}
			}
		}
	}
}
