using ZENVAREL.SerialEngine;
using System;
using System.Collections.Generic;

namespace ZENVAREL.Protocols
{
	/// <summary>
	/// Analog of <see cref="MultiDataProcessorManager{TEndPointSelector}"/> for use with single-channel communication.
	/// </summary>
	/// <remarks>
	/// 	<para>Use this class to handle input from a <see cref="ZENVAREL.SerialEngine.SerialSource">serial source</see> or socket
	/// 	that hosts a single logical channel. Feed the data through the
	/// 	<see cref="Process"/> method.</para>
	/// 	<para>The main difference between this class and <see cref="MultiDataProcessorManager{TEndPointSelector}"/> is that all responses
	///		are dispatched to the same device. This means that all communication is done at once, and there
	///		can be only one communication at a time.</para>
	/// </remarks>
	/// <seealso cref="MultiDataProcessorManager{TEndPointSelector}"/>
	/// <seealso cref="DataProcessor"/>
	public class SingleDataProcessorManager : IDataProcessorManager, IDisposable, IRawDataProcessor, IDataProcessorManagerDiagnostics
	{
		private readonly SerialSource m_Source;
		private readonly ProtocolManager m_ProtocolManager;
		private readonly DataDestinationManager m_SourceDataHandlers;
		private readonly DataProcessor m_Processor;
		private readonly MessageDispatcher m_Dispatcher;
		private bool m_bDisposed = false;
		private readonly ProtocolIdTracker m_InstalledProtocols = new ProtocolIdTracker();

		/// <summary>
		///		Creates an instance of the data manager linked to the specified source.
		/// </summary>
		/// <param name="Source">Serial source or a socket wrapper that will serve as a source of data.</param>
		/// <param name="Protocols">Protocol manager implementation.</param>
		/// <param name="bReadOnly">If true, the device will be treated as a read-only.</param>
		public SingleDataProcessorManager(SerialSource Source, ProtocolManager Protocols, bool bReadOnly=false)
		{
			m_Source = Source ?? throw new ArgumentNullException(nameof(Source));
			m_ProtocolManager = Protocols ?? throw new ArgumentNullException(nameof(Protocols));
			// Wraps the protocol manager's global handlers; the same object is handed to the
			// endpoint context and to pluggable protocol installs.
			m_SourceDataHandlers = new DataDestinationManager(Protocols.GlobalDataHandlers);

			// The context, dispatcher and processor must exist before InitializeProtocols below,
			// which receives the processor and the installed-protocol tracker.
			DataContext DefaultContext = new DataContext(new SingleChannelEndPoint(m_Source, bReadOnly), m_SourceDataHandlers);
			m_Dispatcher = new MessageDispatcher();
			m_Processor = new DataProcessor(DefaultContext, m_Dispatcher);

			Protocols.InitializeProtocols(m_Processor, Source, m_InstalledProtocols);
		}

		/// <summary>
		/// Releases the resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!m_bDisposed)
			{
				if (disposing)
				{
					// Only the processor is disposed here; the source, protocol manager and
					// dispatch targets are left to their owners.
					m_Processor.Dispose();
				}
				m_bDisposed = true;
			}
		}

		/// <summary>
		/// Checks if this object is disposed. If it is, throws <see cref="ObjectDisposedException"/>.
		/// Call this for every public method and every public property/event
		/// </summary>
		protected void ThrowIfDisposed()
		{
			if (m_bDisposed)
			{
				throw new ObjectDisposedException("SingleDataProcessorManager");
			}
		}

		/// <inheritdoc cref="IDataProcessorManager.KnownEndPoints"/>
		public IReadOnlyCollection<IEndPointAddress> KnownEndPoints
		{
			get
			{
				ThrowIfDisposed();
				// A new one-element array on every call, so callers cannot alter internal state.
				return new IEndPointAddress[] { m_Processor.Address };
			}
		}

		/// <inheritdoc cref="IDataProcessorManager.SourceDataDestinations"/>
		public DataDestinationManager SourceDataDestinations
		{
			get
			{
				ThrowIfDisposed();
				return m_SourceDataHandlers;
			}
		}

		/// <inheritdoc cref="IDataProcessorManager.DefaultDataContext"/>
		public IDataContext DefaultDataContext
		{
			get
			{
				ThrowIfDisposed();
				return m_Processor.Context;
			}
		}

		/// <inheritdoc cref="IDataProcessorManager.InstallProtocols(string[])"/>
		public void InstallProtocols(params string[] strProtocolId)
		{
			ThrowIfDisposed();

			// Duplicate ids in the argument collapse to one, and ids already installed are
			// skipped. A null array makes the HashSet constructor throw ArgumentNullException.
			var HashIds = new HashSet<string>(strProtocolId);
			HashIds.ExceptWith(m_InstalledProtocols.GetSnapshot()); // Only install the protocols that we don't have

			foreach (var strId in HashIds)
			{
				// The protocol manager takes a sequence of processors, so the single processor is
				// wrapped in a one-element array.
				IEnumerable<IDataProcessorSetup> Processors = new DataProcessor[] { m_Processor };
				if (m_ProtocolManager.InstallPluggableProtocols(strId, m_Source, m_SourceDataHandlers, m_Source.Services, Processors))
				{
					// Only ids whose install returned true are recorded, so a failed id is tried
					// again on the next call.
					m_InstalledProtocols.Add(strId);
				}
			}
		}

		/// <inheritdoc cref="IDataProcessorManager.NotifyConnectionError(Exception)"/>
		public void NotifyConnectionError(Exception ex)
		{
			ThrowIfDisposed();
			m_SourceDataHandlers.NotifyException(ex);
		}

		/// <summary>
		/// Processes a chunk of incoming data and dispatches it to the listeners.
		/// </summary>
		/// <param name="abyData">Data to be processed.</param>
		/// <remarks>
		/// 	<para>All incoming data <b> must </b> be fed through this method for correct parsing.</para>
		/// 	<para><paramref name="abyData"/> may be incomplete or contain data from multiple
		/// 	endpoints - in this case, this method will queue fragments of messages that need more data,
		///		and call protocol processors with the contents of the messages that contain all required fields.</para>
		/// 	<para>While the incoming data can be supplied in chunks, if the incoming <paramref name="abyData"/>
		///		contains more than one message, then it's better to supply that data in one chunk - this way all
		///		messages would be processed by the protocol processors together before <see cref="Process"/> returns,
		///		and you'd be able to process a list of outbound messages.</para>
		/// </remarks>
		/// <seealso cref="AddDispatchTarget(IDataProcessorManager)"/>
		/// <seealso cref="RemoveDispatchTarget(IDataProcessorManager)"/>
		public void Process(byte[] abyData)
		{
			m_Processor.Process(abyData);
		}

		/// <summary>
		/// Adds a target to the data dispatch queue. Called even if the
		/// message's source (i.e. slave) is not specified.
		/// </summary>
		/// <param name="Target">Data processing manager.</param>
		/// <remarks>
		///		<para>Every message this manager's decoders dispatch is also delivered to the target's
		///		<see cref="IDataProcessorManager.SourceDataDestinations"/>, with a context on the end point
		///		that received it.</para>
		/// </remarks>
		/// <seealso cref="RemoveDispatchTarget(IDataProcessorManager)"/>
		/// <seealso cref="Process(byte[])"/>
		public void AddDispatchTarget(IDataProcessorManager Target)
		{
			m_Dispatcher.Register(Target.SourceDataDestinations);
		}

		/// <summary>
		/// Removes a target from the packet dispatching queue.
		/// </summary>
		/// <param name="Target">Data processing manager.</param>
		public void RemoveDispatchTarget(IDataProcessorManager Target)
		{
			m_Dispatcher.Remove(Target.SourceDataDestinations);
		}

		IReadOnlyCollection<IDataProcessorDiagnostics> IDataProcessorManagerDiagnostics.DataProcessors
		{
			get
			{
				// Fresh array per call, mirroring KnownEndPoints.
				return new DataProcessor[] { m_Processor };
			}
		}
	}
}
