/*
 * Plays the radio against an XBee source over a pseudo-terminal pair. The constructor opens both
 * directions of the peer end, starts a background reader that queues every byte the source writes,
 * connects the source at 9600 and subscribes to NewDevice. Send writes hex frames as the radio,
 * Expect compares the next bytes the source wrote with an expected frame, and Frame builds a frame
 * with length, checksum and escaping from its data bytes. The tests check what the protocol
 * handler raises and counts for received data, node discovery, local and remote commands, and
 * broken frames.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;
using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine;
using ZENVAREL.SerialEngine.Xbee;
using ZENVAREL.Shell;

namespace ZENVAREL.Tests
{
	/// <summary>
	/// An XBee source on one end of a socat pseudo-terminal pair; the test plays the radio (API
	/// mode, AP=2) on the other end.
	/// </summary>
	public class XBeeTests : IDisposable
	{
		/// <summary>
		/// Sent twice in the first test and as the good frame after the broken ones; with its last
		/// byte replaced it gives the bad-checksum frame.
		/// </summary>
		private const string HelloFrame = "7E 00 7D 31 90 00 7D 33 A2 00 40 A1 B2 C3 12 34 01 48 65 6C 6C 6F 29";
		private static readonly XBeeDeviceAddress Node = new XBeeDeviceAddress(0x0013A20040A1B2C3UL);
		/// <summary>
		/// Differs from Node only in the top bit of the low 32-bit half of the address.
		/// </summary>
		private static readonly XBeeDeviceAddress HighNode = new XBeeDeviceAddress(0x0013A200C0A1B2C3UL);

		private readonly Composition m_App = new Composition();
		private readonly PtyPair m_Pair = new PtyPair();
		/// <summary>
		/// A buffer size of 1 makes FileStream unbuffered, so each write reaches the
		/// pseudo-terminal at once and each read returns what has arrived.
		/// </summary>
		private readonly FileStream m_PeerIn, m_PeerOut;
		private readonly BlockingCollection<byte> m_FromSource = new BlockingCollection<byte>();
		private readonly BlockingCollection<XBeeDevice> m_NewDevices = new BlockingCollection<XBeeDevice>();
		private readonly SharedXbeePort m_Source;
		private readonly IXBeeProtocolHandler m_XBee;

		public XBeeTests()
		{
			// If the constructor throws there is no instance for xUnit to dispose, so what was
			// opened is disposed here before rethrowing.
			try
			{
				m_PeerIn = new FileStream(m_Pair.PeerName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
				m_PeerOut = new FileStream(m_Pair.PeerName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
				// The reader starts before the source connects, so every byte the source writes
				// from the start is queued.
				new Thread(ReadPeer) { IsBackground = true }.Start();

				m_Source = m_App.SourceManager.CreateSource<SharedXbeePort>();
				m_Source.PortName = new RS232PortName(m_Pair.PortName);
				m_Source.BaudRate = 9600;
				m_Source.ConnectAsync().Wait();
				// The cast throws if the source's service provider offers no XBee protocol
				// handler.
				m_XBee = (IXBeeProtocolHandler)m_Source.Services.GetService(typeof(IXBeeProtocolHandler));
				m_XBee.NewDevice += (s, e) => m_NewDevices.Add(e.Device);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public void Dispose()
		{
			m_App.Dispose();
			// The null checks cover a constructor that failed before the streams were opened;
			// closing the read stream ends ReadPeer through its catch.
			m_PeerIn?.Dispose();
			m_PeerOut?.Dispose();
			m_Pair.Dispose();
		}

		[Fact]
		public void NodeDataReachesEachNodesProcessorAndWritesGoBackToTheNode()
		{
			var Data = Received.On(m_Source);
			var Status = new BlockingCollection<ReceivedTransmitStatusEventArgs>();
			m_XBee.TransmitStatusMessageReceived += (s, e) => Status.Add(e);

			Send(HelloFrame);
			Send(HelloFrame);
			Send(Frame("90 00 13 A2 00 C0 A1 B2 C3 56 78 41 48 69"));
			var Contexts = new List<IDataContext>();
			foreach (var Expected in new[] { "Hello", "Hello", "Hi" })
			{
				var Packet = Data.Next();
				Assert.Equal(Expected, Encoding.ASCII.GetString(Packet.Value));
				Contexts.Add(Packet.Key);
			}
			// The second context comes from the same node as the first, and the third from
			// HighNode.
			Assert.Equal<IEndPointAddress>(Node, Contexts[1].EndPoint.Address);
			Assert.Equal<IEndPointAddress>(HighNode, Contexts[2].EndPoint.Address);
			// NewDevice once per node, with the node's address.
			Assert.Equal(Node, NextDevice().Address);
			var High = NextDevice();
			Assert.Equal(HighNode, High.Address);
			Assert.Equal(eDeviceType.EndDevice, High.type);
			Assert.False(m_NewDevices.TryTake(out _, 300));

			// The node's end point sends a transmit request (0x10); the radio's status is counted.
			Contexts[0].EndPoint.Write(new byte[] { 1, 2 });
			Expect(Frame("10 01 00 13 A2 00 40 A1 B2 C3 FF FE 00 00 01 02"));
			Send("7E 00 07 8B 01 7D 5D 84 00 00 01 71");
			Assert.True(Status.TryTake(out var Answer, 5000));
			Assert.Equal(XBeeConst.ETransmitStatus.SUCCESS, Answer.Packet.DeliveryStatus);
			var Stats = m_XBee.GetStatsSnapshot();
			// Four valid packets are the three receive frames and the transmit status; three of
			// them are remote frames.
			Assert.Equal(new[] { 4, 3, 1, 1 }, new[] { Stats.ValidPacketsReceived, Stats.RemoteFramesReceived, Stats.Tx_DeliverySuccess, Stats.Tx_AddressDiscovered });
		}

		[Fact]
		public void NodeDiscoveryRaisesEachAnsweringNode()
		{
			int nInitiated = 0;
			m_XBee.NodeDiscoveryInitiated += (s, e) => nInitiated++;
			m_XBee.BeginNodeDiscovery();
			// NodeDiscoveryInitiated is raised before BeginNodeDiscovery returns.
			Assert.Equal(1, nInitiated);
			Expect(Frame("08 01 4E 44"));
			Send("7E 00 1A 88 01 4E 44 00 12 34 00 7D 33 A2 00 40 A1 B2 C3 41 42 00 FF FE 01 00 C1 05 10 1E 1E");
			Send(Frame("88 01 4E 44 00 56 78 00 13 A2 00 C0 A1 B2 C3 43 44 00 12 34 02 00 C1 05 10 1E"));

			var Router = NextDevice();
			Assert.Equal(Node, Router.Address);
			Assert.Equal(eDeviceType.Router, Router.type);
			Assert.Equal("AB", Router.sNodeIdentifier);
			Assert.Equal(eDeviceLocation.southbound, Router.location);
			var End = NextDevice();
			Assert.Equal(HighNode, End.Address);
			Assert.Equal(eDeviceType.EndDevice, End.type);
			Assert.Equal("CD", End.sNodeIdentifier);
			// Both answering nodes are kept as known addresses.
			Assert.Equal(2, m_XBee.XbeeAddresses.Count());
		}

		[Fact]
		public void QueriesRaiseWhatTheRadioAnswersAndSetPanIdWritesIt()
		{
			var Answers = new BlockingCollection<object>();
			m_XBee.SerialNumberReceived += (s, e) => Answers.Add(e.SerialNumber.Value);
			m_XBee.NodeIdentificationReceived += (s, e) => Answers.Add(e.NodeIdentification);
			m_XBee.OperatingPanIdReceived += (s, e) => Answers.Add(e.PanId);

			m_XBee.QuerySerialNumber();
			Expect(Frame("08 01 53 4C"));
			Send("7E 00 09 88 01 53 4C 00 40 A1 B2 C3 81");
			Assert.Equal(0x40A1B2C3UL, Next(Answers));

			m_XBee.QueryNodeIdentification();
			Expect(Frame("08 01 4E 49"));
			Send(Frame("88 01 4E 49 00 41 42"));
			Assert.Equal("AB", Next(Answers));

			m_XBee.QueryOperatingPanId();
			Expect(Frame("08 01 4F 50"));
			Send(Frame("88 01 4F 50 00 00 00 00 00 00 00 12 34"));
			Assert.Equal(0x1234UL, Next(Answers));

			// Setting the PAN id sends two frames, one after the other, and both are expected in
			// that order.
			m_XBee.SetPanId(0x1234);
			Expect(Frame("08 01 49 44 12 34"));
			Expect(Frame("08 01 57 52"));
		}

		[Fact]
		public void RemoteAnswersAndModemStatusAreRaisedAndBadOrShortFramesAreNot()
		{
			var Data = Received.On(m_Source);
			var Remote = new BlockingCollection<ReceivedRemoteCommandResponsePacket>();
			m_XBee.RemoteCommandResponseMessageReceived += (s, e) => Remote.Add(e.Packet);
			int nResets = 0;
			// A subscriber may wait on another thread that asks the manager.
			m_XBee.NodeReset += (s, e) => { if (System.Threading.Tasks.Task.Run(() => m_XBee.GetStatsSnapshot()).Wait(2000)) nResets++; };

			m_Source.SendRemoteDeviceCommand(Node, "D1", new byte[] { 5 }, false);
			Expect(Frame("17 01 00 13 A2 00 40 A1 B2 C3 FF FE 02 44 31 05"));
			Send(Frame("97 01 00 13 A2 00 40 A1 B2 C3 12 34 44 31 00 05"));
			Assert.True(Remote.TryTake(out var Answer, 5000));
			Assert.Equal(Node, Answer.SourceAddress);
			Assert.Equal("D1", Answer.Command);
			Assert.Equal(new byte[] { 5 }, Answer.CommandData);

			// The stats below count one node reset, and this is the only modem status frame the
			// test sends.
			Send("7E 00 02 8A 00 75");
			// A wrong checksum, then short SL, ND, transmit status and remote answers: the read
			// goes on and the next good frame arrives alone.
			Send(HelloFrame.Substring(0, HelloFrame.Length - 2) + "28");
			Send(Frame("88 01 53 4C 00 40 A1"));
			Send(Frame("88 01 4E 44 00 12 34"));
			Send(Frame("8B 01"));
			Send(Frame("97 01 00 13"));
			Send(HelloFrame);
			Assert.Equal("Hello", Encoding.ASCII.GetString(Data.Next().Value));
			// Empty waits 300 ms, so nothing from the broken frames may reach the data handlers in
			// that time.
			Assert.True(Data.Empty());
			Assert.True(Remote.TryTake(out var Short, 5000));
			// The short remote answer is still raised, with no command data.
			Assert.Equal(new byte[0], Short.CommandData);

			var Stats = m_XBee.GetStatsSnapshot();
			Assert.Equal(1, nResets);
			// Of all the frames after the first remote answer, only the short transmit status
			// counts as a failed delivery, and only the remote answer counts as a remote frame.
			Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Stats.Modem_NodeReset, Stats.PacketChecksumErrors, Stats.Tx_DeliveryFailed, Stats.RemoteFramesReceived });
			Assert.Equal(Node, NextDevice().Address);
			// Node must be raised once here and no other device may follow.
			Assert.False(m_NewDevices.TryTake(out _, 100));
		}

		private XBeeDevice NextDevice()
		{
			Assert.True(m_NewDevices.TryTake(out var Device, 5000), "no NewDevice");
			return Device;
		}

		private static object Next(BlockingCollection<object> Answers)
		{
			Assert.True(Answers.TryTake(out var Answer, 5000), "no answer");
			return Answer;
		}

		/// <summary>
		/// An escaped API frame (hex) around the frame data (hex): start, length, data, checksum.
		/// </summary>
		private static string Frame(string strFrameData)
		{
			var abyData = Hex(strFrameData);
			var Body = new List<byte> { (byte)(abyData.Length >> 8), (byte)abyData.Length };
			Body.AddRange(abyData);
			// The sum is an int; the cast keeps the low byte, which is the same as subtracting the
			// low byte of the sum.
			Body.Add((byte)(0xFF - abyData.Sum(b => b)));
			// Length, data and checksum bytes that are 7E, 7D, 11 or 13 become 7D followed by the
			// byte XOR 0x20, so 13 becomes 7D 33; the start byte is added afterwards and never
			// escaped.
			var Escaped = Body.SelectMany(b => b == 0x7E || b == 0x7D || b == 0x11 || b == 0x13 ? new[] { 0x7D, b ^ 0x20 } : new[] { (int)b });
			return "7E " + string.Join(" ", Escaped.Select(b => b.ToString("X2")));
		}

		private static byte[] Hex(string strHex) =>
			strHex.Split(' ').Select(s => Convert.ToByte(s, 16)).ToArray();

		/// <summary>
		/// The radio sends a frame to the source.
		/// </summary>
		private void Send(string strFrame)
		{
			var abyFrame = Hex(strFrame);
			m_PeerOut.Write(abyFrame, 0, abyFrame.Length);
			// Flush pushes the bytes out to the pseudo-terminal at once.
			m_PeerOut.Flush();
		}

		/// <summary>
		/// The next bytes the source sends to the radio are this frame.
		/// </summary>
		private void Expect(string strFrame)
		{
			var Got = new List<byte>();
			// Takes up to as many bytes as the expected frame holds, waiting up to five seconds
			// for each; on a timeout the shorter text fails the comparison, and bytes past the
			// frame stay queued for the next Expect.
			while (Got.Count < Hex(strFrame).Length && m_FromSource.TryTake(out var b, 5000))
				Got.Add(b);
			// Compared as uppercase hex with single spaces, the form Frame produces.
			Assert.Equal(strFrame, string.Join(" ", Got.Select(b => b.ToString("X2"))));
		}

		private void ReadPeer()
		{
			var abyBuffer = new byte[256];
			try
			{
				int nRead;
				// A zero-byte read ends the loop; disposing the stream during a read ends it
				// through the catch.
				while ((nRead = m_PeerIn.Read(abyBuffer, 0, abyBuffer.Length)) > 0)
					foreach (var b in abyBuffer.Take(nRead))
						m_FromSource.Add(b);
			}
			catch (Exception)
			{
				// The pair is gone.
			}
		}
	}
}
