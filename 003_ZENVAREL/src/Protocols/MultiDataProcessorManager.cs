using ZENVAREL.SerialEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVAREL.Protocols
{
	/// <summary>
	/// Data manager that serves multiple endpoints sharing one source, each with its own data processor.
	/// </summary>
	/// <typeparam name="TEndPointSelector">Datatype used to specify data destination -
	/// e.g. System.Net.IPEndPoint or <see cref="ZENVAREL.SerialEngine.Xbee.XBeeDeviceAddress"/>.</typeparam>
	/// <remarks>
	/// 	<para>Use this data manager to handle incoming and outgoing data streams from
	///		multiple devices of similar nature - e.g. the clients of a TCP server port, the senders to a UDP
	///		port, or the remote radios behind an XBee port.</para>
	/// 	<para> To use, obtain a processor for an endpoint with <see cref="GetProcessor"/>.
	/// 	Then call <see cref="ZENVAREL.Protocols.DataProcessor.Process"/> to process all incoming data. </para>
	///		<para>The manager does not listen, connect or read by itself - the source that owns it does that
	///		and feeds it the data. </para>
	/// </remarks>
	/// <seealso cref="SingleDataProcessorManager"/>
	/// <seealso cref="DataProcessor"/>
	public class MultiDataProcessorManager<TEndPointSelector> : IDataProcessorManager, IDisposable, IDataProcessorManagerDiagnostics
		where TEndPointSelector : class
	{
		private bool m_bDisposed = false;
		private readonly SerialSource m_Source;
		private readonly ProtocolManager m_ProtocolManager;
		private readonly DataDestinationManager m_SourceDataHandlers;
		private readonly MessageDispatcher m_Dispatcher;
		private readonly Func<TEndPointSelector, IDataEndPoint> m_fnEndPointFactory;
		private readonly Dictionary<TEndPointSelector, DataProcessor> m_DataProcessors;
		private readonly bool m_bRequiresConnection;
		/// <summary>
		/// Guards m_DataProcessors and the protocol install sequence. The default destination has
		/// its own lock so reading it never waits on processor creation.
		/// </summary>
		private readonly object m_oLock = new object();
		private TEndPointSelector m_DefaultDestination;
		private readonly IEqualityComparer<TEndPointSelector> m_EndPointComparer;
		private readonly object m_oDefaultDestinationLock = new object();
		private readonly ProtocolIdTracker m_InstalledProtocols = new ProtocolIdTracker();

		/// <summary>
		///		Creates an instance of the data manager linked to the specified source.
		/// </summary>
		/// <param name="Source">Serial source that will serve as a source of data.</param>
		/// <param name="Protocols">Protocol manager implementation.</param>
		/// <param name="EndPointComparer">
		///		Endpoint comparer used to determine key equality in slave collection.<br/>
		///		This comparer is also used to determine if the primary slave has changed by calling SetDefaultDestination.
		/// </param>
		/// <param name="fnEndPointFactory">
		///		The endpoint factory that will be used to create new endpoints.
		/// </param>
		/// <param name="bRequiresConnection">Is the connection sync/async?</param>
		/// <exception cref="ArgumentNullException">An input parameter is null.</exception>
		public MultiDataProcessorManager(SerialSource Source, ProtocolManager Protocols, IEqualityComparer<TEndPointSelector> EndPointComparer, Func<TEndPointSelector, IDataEndPoint> fnEndPointFactory, bool bRequiresConnection)
		{
			m_Source = Source ?? throw new ArgumentNullException(nameof(Source));
			m_ProtocolManager = Protocols ?? throw new ArgumentNullException(nameof(Protocols));
			m_fnEndPointFactory = fnEndPointFactory ?? throw new ArgumentNullException(nameof(fnEndPointFactory));
			m_EndPointComparer = EndPointComparer ?? throw new ArgumentNullException(nameof(EndPointComparer));
			m_SourceDataHandlers = new DataDestinationManager(m_ProtocolManager.GlobalDataHandlers);
			m_Dispatcher = new MessageDispatcher();

			// Keys that the supplied comparer treats as equal share one processor.
			// SetDefaultDestination uses the same comparer, so both agree on what counts as the
			// same endpoint.
			m_DataProcessors = new Dictionary<TEndPointSelector, DataProcessor>(EndPointComparer);

			// When true, the default context and endpoint are only looked up and never created on
			// demand.
			m_bRequiresConnection = bRequiresConnection;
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
					// Taken with the same lock GetProcessor uses to add entries, so no processor
					// is added while the map is being disposed and cleared.
					lock (m_oLock)
					{
						foreach (var processor in m_DataProcessors.Values)
						{
							processor.Dispose();
						}
						m_DataProcessors.Clear();
					}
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
				throw new ObjectDisposedException("MultiDataProcessorManager");
			}
		}

		/// <inheritdoc cref="IDataProcessorManager.KnownEndPoints"/>
		public IReadOnlyCollection<IEndPointAddress> KnownEndPoints
		{
			get
			{
				lock (m_oLock)
				{
					ThrowIfDisposed();
					// Copied to a list inside the lock, so callers can enumerate it after the lock
					// is released.
					return m_DataProcessors.Values.Select(dp => dp.Address).ToList();
				}
			}
		}

		/// <summary>
		/// Primary slave device that will be dispatched if no specific slave address is specified.
		/// </summary>
		public TEndPointSelector DefaultDestination
		{
			get
			{
				lock (m_oDefaultDestinationLock)
				{
					return m_DefaultDestination;
				}
			}
		}

		/// <summary>
		/// If <see cref="DefaultDestination"/> is different, sets this property
		/// and returns true. Otherwise returns false.
		/// </summary>
		public bool SetDefaultDestination(TEndPointSelector NewDefault)
		{
			lock (m_oDefaultDestinationLock)
			{
				// The field starts out null, so the comparer must accept a null argument.
				// Returning false on equality lets callers act only on a real change.
				if (!m_EndPointComparer.Equals(m_DefaultDestination, NewDefault))
				{
					m_DefaultDestination = NewDefault;
					return true;
				}
			}
			return false;
		}

		/// <inheritdoc cref="IDataProcessorManager.DefaultDataContext"/>
		public IDataContext DefaultDataContext
		{
			get
			{
				// Read once through the locked property, so the null check and the lookup use the
				// same value.
				var EndPoint = DefaultDestination;
				if (EndPoint == null)
					return null;

				// With a connection-based source, a processor exists only once the endpoint has
				// connected, so this may return null instead of creating one.
				if (m_bRequiresConnection)
				{
					var Processor = FindProcessor(EndPoint);
					return Processor?.Context;
				}
				else
				{
					return GetProcessor(EndPoint).Context;
				}
			}
		}

		/// <summary>
		/// Gets the data endpoint of the current default destination.
		/// </summary>
		public IDataEndPoint DefaultDataEndPoint
		{
			get
			{
				var EndPoint = DefaultDestination;
				if (EndPoint == null)
					return null;

				if (m_bRequiresConnection)
				{
					var Processor = FindProcessor(EndPoint);
					return Processor?.DataEndPoint;
				}
				else
				{
					return GetProcessor(EndPoint).DataEndPoint;
				}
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

		/// <inheritdoc cref="IDataProcessorManager.InstallProtocols(string[])"/>
		public void InstallProtocols(params string[] strProtocolId)
		{
			ThrowIfDisposed();

			lock (m_oLock)
			{
				var HashIds = new HashSet<string>(strProtocolId);
				HashIds.ExceptWith(m_InstalledProtocols.GetSnapshot()); // Only install the protocols that we don't have

				foreach (var strId in HashIds)
				{
					// Covers only the processors that exist now. Processors created later receive
					// the same protocols through InitializeProtocols, using m_InstalledProtocols.
					// Holding m_oLock keeps a new processor from being added between the install
					// and the record.
					IEnumerable<IDataProcessorSetup> Processors = m_DataProcessors.Values;
					if (m_ProtocolManager.InstallPluggableProtocols(strId, m_Source, m_SourceDataHandlers, m_Source.Services, Processors))
					{
						m_InstalledProtocols.Add(strId);
					}
				}
			}
		}

		/// <summary>
		/// Gets the data processor that serves a particular endpoint. If one does not exist, dynamically creates it.
		/// </summary>
		/// <param name="EndPoint">Data endpoint.</param>
		/// <returns>Data processor.</returns>
		public DataProcessor GetProcessor(TEndPointSelector EndPoint)
		{
			ThrowIfDisposed();
			lock (m_oLock)
			{
				// A null EndPoint makes Dictionary.TryGetValue throw ArgumentNullException, unlike
				// FindProcessor, which returns null.
				if (m_DataProcessors.TryGetValue(EndPoint, out var ExistingProcessor))
				{
					return ExistingProcessor;
				}

				// If not found, create a new processor
				IDataEndPoint DataEndPoint = m_fnEndPointFactory(EndPoint);
				// Each endpoint gets its own destination manager layered on the shared source
				// handlers.
				var DestinationManager = new DataDestinationManager(m_SourceDataHandlers);
				var DefaultContext = new DataContext(DataEndPoint, DestinationManager);
				var Processor = new DataProcessor(DefaultContext, m_Dispatcher);
				// Protocols are initialized before the processor is stored, all under the lock, so
				// other threads never see a half-set-up processor. If the factory or the
				// initialization throws, nothing is added.
				m_ProtocolManager.InitializeProtocols(Processor, m_Source, m_InstalledProtocols);

				m_DataProcessors[EndPoint] = Processor;
				return Processor;
			}
		}

		/// <summary>
		/// Searches for and returns a processor that is mapped to a particular endpoint.
		/// </summary>
		/// <param name="EndPoint">Endpoint for which the processor is designated.</param>
		/// <returns>Existing processor instance, or null if one does not exist.</returns>
		/// <seealso cref="GetProcessor(TEndPointSelector)"/>
		public DataProcessor FindProcessor(TEndPointSelector EndPoint)
		{
			ThrowIfDisposed();
			if (EndPoint == null)
				return null;

			lock (m_oLock)
			{
				if (m_DataProcessors.TryGetValue(EndPoint, out var ExistingProcessor))
				{
					return ExistingProcessor;
				}
				return null;
			}
		}

		/// <summary>
		/// Removes a data processor assigned to a particular endpoint.
		/// </summary>
		/// <param name="EndPoint">Data endpoint.</param>
		public void ReleaseProcessor(TEndPointSelector EndPoint)
		{
			lock (m_oLock)
			{
				// An unknown endpoint is a no-op. The entry is removed before disposal, so lookups
				// never return a disposed processor.
				if (m_DataProcessors.TryGetValue(EndPoint, out var existing))
				{
					m_DataProcessors.Remove(EndPoint);
					existing.Dispose();
				}
			}
		}

		/// <inheritdoc cref="IDataProcessorManager.NotifyConnectionError(Exception)"/>
		public void NotifyConnectionError(Exception ex)
		{
			m_SourceDataHandlers.NotifyException(ex);
		}

		/// <summary>
		/// Adds a data handler object that will be called to receive incoming data and packets.
		/// </summary>
		/// <param name="Instance">Data destination object, registered as TDestination.</param>
		/// <param name="strName">Name of the instance.</param>
		public void RegisterDestination<TDestination>(TDestination Instance, string strName = null)
		{
			// Registers on the shared source handlers rather than on any single endpoint's
			// destination manager.
			m_SourceDataHandlers.Register(Instance, strName);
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
				lock (m_oLock)
				{
					// Snapshot array taken under the lock, so diagnostics can enumerate it while
					// processors are added or released.
					return m_DataProcessors.Values.Cast<IDataProcessorDiagnostics>().ToArray();
				}
			}
		}
	}
}
