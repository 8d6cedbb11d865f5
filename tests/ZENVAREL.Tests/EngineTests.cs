/*
 * Exercises the serial engine through a new Composition for each test, which xUnit disposes when
 * that test ends. Most tests connect a LoopbackSource, whose writes come back as received data,
 * and then check what reached the registered destinations. The nested types at the end supply the
 * decoder, message handler, pluggable protocol and installers that those tests register.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using Xunit;
using ZENVAREL.Install;
using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using ZENVAREL.Protocols.DataInterface;
using ZENVAREL.Protocols.MessageConversion;
using ZENVAREL.SerialEngine;
using ZENVAREL.SerialEngine.Protocols;
using ZENVAREL.ServicesModel.Plugins;
using ZENVAREL.Shell;

namespace ZENVAREL.Tests
{
	public class EngineTests : IDisposable
	{
		private readonly Composition m_App = new Composition();

		public void Dispose() => m_App.Dispose();

		private LoopbackSource ConnectedLoopback()
		{
			var Source = m_App.SourceManager.CreateSource<LoopbackSource>();
			// Blocks until the connect finishes; a failure is thrown wrapped in an
			// AggregateException.
			Source.ConnectAsync().Wait();
			return Source;
		}

		[Fact]
		public void LoopbackGivesBackWhatIsWritten()
		{
			var Source = ConnectedLoopback();
			var Data = Received.On(Source);
			Source.Write(new byte[] { 1, 2, 3 }, 0, 3);
			Assert.Equal(new byte[] { 1, 2, 3 }, Data.Next().Value);
			// Offset 1 and count 2 of {9, 5, 6, 9} select {5, 6}.
			Source.Write(new byte[] { 9, 5, 6, 9 }, 1, 2);
			Assert.Equal(new byte[] { 5, 6 }, Data.Next().Value);

			Source.Disconnect();
			Source.Write(new byte[] { 4 }, 0, 1);
			// After a disconnect, a write produces no received data.
			Assert.True(Data.Empty());
		}

		[Fact]
		public void ManagerCreatesAddsRemovesAndOrdersSources()
		{
			var Manager = m_App.SourceManager;
			var First = Manager.CreateSource<SharedUDPPort>();
			Assert.Equal("UDP Port", First.DisplayName);
			// The first source created becomes the default source.
			Assert.Same(First, Manager.DefaultSource);

			// The factory builds the source with the given id but does not add it to the manager.
			var Saved = m_App.SourceFactory.CreateSource(LoopbackSource.TypeId, 4242);
			Assert.IsType<LoopbackSource>(Saved);
			Assert.Equal(4242, Saved.Id);
			Manager.AddSource(Saved);
			// A second source with id 4242 is refused, as is an unknown type id below.
			Assert.Throws<SerialEngineException>(() => Manager.AddSource(m_App.SourceFactory.CreateSource(LoopbackSource.TypeId, 4242)));
			Assert.Throws<SerialEngineException>(() => m_App.SourceFactory.CreateSource("NoSuchSource"));

			Manager.ReorderSources(new List<SerialSource> { Saved, First });
			Assert.Equal(new[] { Saved, First }, Manager.SortedSources.ToArray());

			Manager.RemoveSource(First);
			// Removing the default source makes the remaining source the default.
			Assert.Same(Saved, Manager.DefaultSource);
			Assert.False(Manager.TryGetSource(First.Id, out _));

			// A connected source is not removed.
			Saved.ConnectAsync().Wait();
			Manager.RemoveSource(Saved);
			Assert.True(Manager.TryGetSource(4242, out _));
		}

		[Fact]
		public void AConnectAskedForWhileOneIsPendingLeavesThatOneCancellable()
		{
			var Source = new SlowLoopback(m_App.ProtocolManager);
			m_App.SourceManager.AddSource(Source);
			var First = Source.ConnectAsync();
			// A second connect while the first is still pending fails at once with
			// SerialConnectionException.
			Assert.Throws<SerialConnectionException>(() => Source.ConnectAsync().GetAwaiter().GetResult());
			Source.CancelConnection();
			// ContinueWith swallows the cancellation so that Wait doesn't throw; Wait gives up
			// after 5000 ms.
			Assert.True(First.ContinueWith(t => { }).Wait(5000), "the pending connect was not cancelled");
			Assert.True(First.IsCanceled);
			Assert.False(Source.IsConnected);
		}

		[Fact]
		public void DemandConnectionReleasesPortsAndReconnectPortsRestoresThem()
		{
			var Source = ConnectedLoopback();
			// A demand for "COM7" alone leaves the loopback connected, while "COM7, *" closes it
			// and returns its id for ReconnectPorts.
			Assert.Empty(m_App.SourceManager.DemandConnection("COM7"));
			Assert.True(Source.IsConnected);

			var Closed = m_App.SourceManager.DemandConnection("COM7, *");
			Assert.Equal(new[] { Source.Id }, Closed);
			Assert.False(Source.IsConnected);

			m_App.SourceManager.ReconnectPorts(Closed);
			Assert.True(Source.IsConnected);
		}

		[Fact]
		public void EncodersAndTheTransmitQueueSendThroughTheSource()
		{
			var Source = ConnectedLoopback();
			var Data = Received.On(Source);
			var Context = Source.DefaultDataContext;

			Assert.True(Source.DataDestinations.Invoke<IASCIIDestination>(x => x.Send(Context, "hello")));
			Assert.Equal("hello", Data.Text(5));

			Source.DataDestinations.Invoke<IBase64Destination>(x => x.Send(Context, new byte[] { 0xFF, 0x00 }));
			var Framed = Data.Next().Value;
			Assert.Equal(ASCII.STX, Framed.First());
			Assert.Equal(ASCII.ETX, Framed.Last());
			// The bytes 0xFF, 0x00 encode as "/wA=", so the frame is STX, those four characters,
			// then ETX: six bytes in all.
			Assert.Equal(new byte[] { 0xFF, 0x00 }, Convert.FromBase64String(Encoding.ASCII.GetString(Framed, 1, Framed.Length - 2)));

			var Queue = new TransmitQueueDestination(Source, Context);
			Queue.Queue(new IMessage[] { new ASCIIMessage("one", false, false, false), new ASCIIMessage("two", false, false, false) });
			// Two queued messages arrive as one text in queue order.
			Assert.Equal("onetwo", Data.Text(6));

			// Sends slower than the queue's tick still go one at a time and in order.
			var Slow = new SlowSender();
			// The echo still arrives at 601, so this sender is added alongside the context's
			// existing binary destination.
			Context.DataDestinations.Register<IBinaryDestination>(Slow);
			Queue.Queue(new IMessage[] { new ASCIIMessage("a", false, false, false), new ASCIIMessage("b", false, false, false), new ASCIIMessage("c", false, false, false) });
			Assert.Equal("abc", Data.Text(3));
			// Polls for up to 100 × 50 ms, five seconds, for the three slow sends.
			for (int i = 0; i < 100 && Slow.Sent.Count < 3; i++)
				System.Threading.Thread.Sleep(50);
			Assert.Equal(new[] { "a", "b", "c" }, Slow.Sent);
			Assert.False(Slow.Overlapped);
		}

		/// <summary>
		/// Takes 120 ms per send and records the text of each send in the order received.
		/// </summary>
		private class SlowSender : IBinaryDestination
		{
			public readonly List<string> Sent = new List<string>();
			public bool Overlapped;
			private int m_nBusy;

			public void Send(IDataContext Context, byte[] abyData)
			{
				// The counter goes above 1 only if a send starts while another is running; once
				// set, Overlapped stays true.
				Overlapped |= System.Threading.Interlocked.Increment(ref m_nBusy) > 1;
				System.Threading.Thread.Sleep(120);
				lock (Sent)
					Sent.Add(Encoding.ASCII.GetString(abyData));
				System.Threading.Interlocked.Decrement(ref m_nBusy);
			}

			/// <summary>
			/// Message sends are ignored; only binary sends are recorded.
			/// </summary>
			public void Send(IDataContext Context, IMessage Msg) { }
		}

		[Fact]
		public void APluggableProtocolInstallsItsDecoderOnNewSourcesAndReportsErrors()
		{
			var Errors = new Errors();
			m_App.ProtocolManager.GlobalDataHandlers.Register<IErrorDestination>(Errors);
			m_App.ProtocolManager.RegisterMessageDecoder<BracesDecoder>();
			m_App.ProtocolManager.RegisterPluggableProtocol(new BracesProtocol(), true);

			var Source = ConnectedLoopback();
			var Messages = new List<string>();
			Source.DataDestinations.Register<IBracedMessage>(new BracedMessages(Messages));

			Source.Write(Encoding.ASCII.GetBytes("x{ab}{c"), 0, 7);
			Source.Write(Encoding.ASCII.GetBytes("d}{}{!}"), 0, 7);
			// The two writes join: "{c" and "d}" give "cd". The leading x and the empty braces
			// give no message, and "{!}" gives the decode error below.
			Assert.Equal(new[] { "ab", "cd" }, Messages);
			Assert.Equal("bad message", Errors.Next());

			// The handler search goes past a dynamic assembly.
			System.Reflection.Emit.AssemblyBuilder.DefineDynamicAssembly(new System.Reflection.AssemblyName("Dynamic"), System.Reflection.Emit.AssemblyBuilderAccess.Run);
			var Found = new List<Type>();
			// Only BracedMessages carries the MessageHandler attribute for IBracedMessage, so it
			// is the single type found.
			new MessageHandlerSearchEngine(typeof(IBracedMessage)).FindHandlers((a, t) => Found.Add(t));
			Assert.Equal(new[] { typeof(BracedMessages) }, Found);
		}

		[Fact]
		public void PluginCatalogRunsOnlyTheEnabledInstallers()
		{
			var Catalog = new PluginCatalog();
			var Enabled = new Installer("PluginSource");
			Catalog.Add(Enabled, true);
			Catalog.Add(new Installer("DisabledSource"), false);

			Catalog.InstallProtocols(m_App.ProtocolManager, m_App.Services);
			Catalog.InstallSources(m_App.SourceFactory, m_App.Services);

			// The disabled installer is added to the catalog but never run, so its source id stays
			// unknown to the factory.
			Assert.Equal(1, Enabled.ProtocolsInstalled);
			Assert.IsType<LoopbackSource>(m_App.SourceFactory.CreateSource("PluginSource"));
			Assert.Throws<SerialEngineException>(() => m_App.SourceFactory.CreateSource("DisabledSource"));
		}

		[Fact]
		public void SavedSourcesLoadBackWithIdNameOrderAndDefault()
		{
			var Loopback = m_App.SourceManager.CreateSource<LoopbackSource>();
			Loopback.DisplayName = "Echo";
			var Merged = m_App.SourceManager.CreateSource<SharedMergedSource>();
			Merged.ChangeSources(new[] { Loopback });
			m_App.SourceManager.ReorderSources(new List<SerialSource> { Merged, Loopback });
			m_App.SourceManager.DefaultSource = Merged;
			m_App.SourceManager.AutoConnectSourceIds = new[] { Loopback.Id };

			// The assertions run against the Composition passed in, which is expected to have the
			// same ids, display name, order, default, auto-connect ids and merged membership.
			Restart.SaveAndLoad(m_App, Other =>
			{
				Assert.True(Other.SourceManager.TryGetSource(Loopback.Id, out var Echo));
				Assert.Equal("Echo", Echo.DisplayName);
				Assert.True(Other.SourceManager.TryGetSource(Merged.Id, out var MergedBack));
				Assert.Equal(new SerialSource[] { MergedBack, Echo }, Other.SourceManager.SortedSources.ToArray());
				Assert.Same(MergedBack, Other.SourceManager.DefaultSource);
				Assert.Equal(new[] { Loopback.Id }, Other.SourceManager.AutoConnectSourceIds);
				Assert.True(((SharedMergedSource)MergedBack).Includes(Echo));
			});
		}

		[Fact]
		public void ClearingAProviderOfAConnectedSourceReportsTheChange()
		{
			var Provider = new SerialSourceProvider { Source = ConnectedLoopback() };
			var States = new List<ConnectionState>();
			Provider.ConnectionStateChanged += (s, e) => States.Add(e.ConnectionState);
			Provider.Source = null;
			// Clearing the source of a connected provider reports exactly one state change.
			Assert.Single(States);
		}

		public interface IBracedMessage
		{
			void Message(string strText);
		}

		/// <summary>
		/// This attribute is what the handler search at 646 looks for.
		/// </summary>
		[MessageHandler(typeof(IBracedMessage))]
		public class BracedMessages : IBracedMessage
		{
			private readonly List<string> m_Messages;
			public BracedMessages(List<string> Messages) { m_Messages = Messages; }
			public void Message(string strText) => m_Messages.Add(strText);
		}

		[MessageDecoder(DecoderId, "Braces")]
		public class BracesDecoder : MessageDecoder
		{
			/// <summary>
			/// The protocol at 738 names this id to have the decoder installed.
			/// </summary>
			public const string DecoderId = "Test.Braces";
			private readonly DelimitedMessageExtractor m_Extractor = new DelimitedMessageExtractor(false);

			public BracesDecoder(IDataContext Context, IMessageDispatcher Dispatcher) : base(DecoderId, Context, Dispatcher)
			{
				m_Extractor.DispatchPacket += Packet =>
				{
					string strText = Encoding.ASCII.GetString(Packet);
					// "!" is reported as a decode error instead of being dispatched.
					if (strText == "!")
						NotifyDecodeError(new InvalidDataException("bad message"));
					else
						Dispatch<IBracedMessage>((x, c) => x.Message(strText));
				};
			}

			public override void ProcessPacket(byte[] NewPacket) => m_Extractor.ProcessPacket(NewPacket);
		}

		private class BracesProtocol : IPluggableProtocolInstaller
		{
			public string Id => "Braces";
			/// <summary>
			/// Compatible with every source, so every new source gets the decoder.
			/// </summary>
			public bool IsCompabible(SerialSource ss) => true;
			public void InstallGlobalConfiguration(ProtocolManager pm) { }
			public IEnumerable<string> GetRequiredMessageDecoders(SerialSource ss) => new[] { BracesDecoder.DecoderId };
			public void InstallSourceDestinations(SerialSource ss, DataDestinationManager Destinations, IServiceContainer SourceServices) { }
			public void InstallEndPointDestinations(SerialSource ss, IDataContext dc, DataDestinationManager Destinations) { }
			public void UninstallEndPointDestinations(SerialSource ss, IDataContext dc, DataDestinationManager Destinations) { }
			public void UninstallSourceDestinations(SerialSource ss, DataDestinationManager Destinations, IServiceContainer SourceServices) { }
			public void UninstallGlobalConfiguration(ProtocolManager pm) { }
		}

		private class Installer : IProtocolInstaller, ISourceInstaller
		{
			private readonly string m_strSourceId;
			public int ProtocolsInstalled;
			public Installer(string strSourceId) { m_strSourceId = strSourceId; }
			public void InstallProtocols(ProtocolManager ProtocolManager, IServiceProvider Services) => ProtocolsInstalled++;
			/// <summary>
			/// Registers the source id with two factories: one that makes a new LoopbackSource, and
			/// one that rebuilds a LoopbackSource with a given id.
			/// </summary>
			public void InstallSource(SerialSourceFactory SourceFactory, IServiceProvider OtherServices) =>
				SourceFactory.RegisterSource(m_strSourceId, pm => new LoopbackSource(pm), (pm, nId) => new LoopbackSource(pm, nId));
		}
	}
}
