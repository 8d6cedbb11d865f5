/*
 * Presents a list of other serial sources as one source. Connecting or disconnecting fans out to
 * every listed source except itself. Its connection state is computed from how many of them are
 * connected. Membership comes from ChangeSources, which also runs after loading a list of source
 * ids. Each member's state, name and disposal events feed back into this source's own change
 * events. A disposed member drops out of the list on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZENVAREL.Protocols;
using ZENVAREL.Persistence;
using System.Xml;
using System.Threading.Tasks;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
	/// This merges other serial sources together into one source we can read data from and write
	/// to. This is for times when we talk to mixed ports, e.g. a section of the ports via a
	/// RS232 SourceAdapter, and another section over TCP.
	/// </summary>
	public class SharedMergedSource : SerialSource
	{
		public const string TypeId = "SharedMergeSource";
		private readonly List<SerialSource> m_Sources = new List<SerialSource>();
		private readonly SingleDataProcessorManager m_DataProcessor;

		public SharedMergedSource(ProtocolManager GlobalProtocolProvider)
			: base(TypeId, GlobalProtocolProvider.Services, ZENVAREL.SerialEngine.Properties.Resources.DefaultMergedSourceName)
		{
			m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, true);
		}

		protected internal SharedMergedSource(ProtocolManager GlobalProtocolProvider, int nId)
			: base(TypeId, GlobalProtocolProvider.Services, ZENVAREL.SerialEngine.Properties.Resources.DefaultMergedSourceName, nId)
		{
			m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, true);
		}

		/// <summary>
		/// Always throws, so this XML format cannot store a merged source.
		/// </summary>
		public override void Save(XmlWriter xmlOutput)
		{
			throw new NotSupportedException("Merged sources can not be saved in this file format. Save to a MegunoLink Package file, or remove the Merged Source before saving");
		}

		/// <summary>
		/// Looks up every listed id through the SerialSourceManager service. An unknown id throws
		/// before ChangeSources runs, so the current members stay unchanged on failure.
		/// </summary>
		public override void Load(XmlNode xnData)
		{
			var srcmgr = m_Services.GetService<SerialSourceManager>();
			if(srcmgr == null)
				throw new InvalidOperationException("No serial source manager");

			var nlids = xnData.SelectNodes("source-ids/id");
			var newsources = new List<SerialSource>();
			foreach(XmlNode xn in nlids)
			{
				int nid = XmlConvert.ToInt32(xn.InnerText);
                if (srcmgr.TryGetSource(nid, out var src))
                {
                    newsources.Add(src);
                }
                else
                {
                    throw new SerialEngineException(string.Format("Missing serial source with id {0}", nid));
                }
			}

			ChangeSources(newsources);
		}

		/// <summary>
		/// Only the member ids are stored, and only when the project configuration is being saved.
		/// </summary>
		public override void Save(IStoreWriter sw)
		{
			base.Save(sw);
			if(sw.SaveProjectConfiguration)
			{
				sw.ProjectSettings.Set("source-ids", m_Sources.Select(x => x.Id).ToList());
			}
		}

		/// <summary>
		/// When "source-ids" is absent the current members are kept as they are. As with the XML
		/// load, one missing id throws before any member changes.
		/// </summary>
		public override void Load(IStoreReader sr)
		{
			base.Load(sr);

			var ids = new List<int>();

			if(sr.ProjectSettings.TryGet("source-ids", ref ids))
			{
				var srcmgr = m_Services.GetService<SerialSourceManager>();
				if(srcmgr == null)
				{
					throw new SerialEngineException("Missing SerialSourceManager");
				}

				var newsources = new List<SerialSource>();
				foreach(int id in ids)
				{
				    if (srcmgr.TryGetSource(id, out var src))
				    {
				        newsources.Add(src);
				    }
				    else
				    {
				        throw new SerialEngineException(string.Format("Missing serial source with id {0}", id));
				    }
				}

				ChangeSources(newsources);
			}
		}

		public event EventHandler MergedSourcesChanged;

		private void RaiseMergedSourcesChanged()
		{
			EventHelper.Dispatch(MergedSourcesChanged, this);
		}

		/// <summary>
		/// Every old member is detached before the new ones are attached, so a source in both lists
		/// ends up hooked exactly once. Listeners hear MergedSourcesChanged first, then
		/// ConnectionStateChanged.
		/// </summary>
		public void ChangeSources(IEnumerable<SerialSource> Sources)
		{
			foreach(SerialSource src in m_Sources)
				DetachSource(src);

			m_Sources.Clear();

			foreach(SerialSource src in Sources)
			{
				AttachSource(src);
				m_Sources.Add(src);
			}

			RaiseMergedSourcesChanged();
			RaiseConnectionStateChanged();
		}

		public bool Includes(SerialSource s)
		{
			return m_Sources.Contains(s);
		}

		/// <summary>
		/// Hooks this source to the member's events and registers it as a dispatch target.
		/// DetachSource undoes each of these steps.
		/// </summary>
		private void AttachSource(SerialSource s)
		{
			s.ConnectionStateChanged += Source_ConnectionStateChanged;
			s.DisplayNameChanged += Source_DisplayNameChanged;
			s.Disposed += Source_Disposed;
			s.AddDispatchTarget(this);
		}

		private void DetachSource(SerialSource s)
		{
			s.ConnectionStateChanged -= Source_ConnectionStateChanged;
			s.DisplayNameChanged -= Source_DisplayNameChanged;
			s.Disposed -= Source_Disposed;
			s.RemoveDispatchTarget(this);
		}

		/// <summary>
		/// Only a sender that is a SerialSource is unhooked and removed. The state and membership
		/// events are raised in either case.
		/// </summary>
		private void Source_Disposed(object sender, EventArgs e)
		{
			var src = sender as SerialSource;
			if(src != null)
			{
				DetachSource(src);
				m_Sources.Remove(src);
			}

			RaiseConnectionStateChanged();
			RaiseMergedSourcesChanged();
		}

		private void Source_DisplayNameChanged(object sender, DisplayNameChangedEventArgs e)
		{
			RaiseMergedSourcesChanged();
		}

		private void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
		{
			RaiseConnectionStateChanged();
		}

		/// <summary>
		/// For example, members named "COM3" and "TCP" give "COM3, TCP". An empty list gives "no
		/// sources".
		/// </summary>
		public override string PortDisplayName
		{
			get
			{
				if(m_Sources.Any())
				{
					return string.Join(", ", m_Sources.Select(x => x.DisplayName));
				}

				return "no sources";
			}
		}

		/// <summary>
		/// With no members this is false, even though All on an empty list would be true.
		/// </summary>
		public override bool IsConnected => m_Sources.Any() && m_Sources.All(x => x.IsConnected);

        /// <summary>
        /// Example: with 3 members and 2 connected, the count is 2, which is not 0 and not 3, so
        /// the state is PartlyConnected. With no members the count is 0, so the state is
        /// Disconnected.
        /// </summary>
        public override ConnectionState ConnectionState
		{
			get
			{
				int nConnected = m_Sources.Sum(x => x.IsConnected ? 1 : 0);
				if(nConnected == 0)
					return ConnectionState.Disconnected;

				if(nConnected == m_Sources.Count)
					return ConnectionState.Connected;

				return ConnectionState.PartlyConnected;
			}
		}

		protected override IDataProcessorManager DataProcessorManager
		{
			get { return m_DataProcessor; }
		}

		/// <summary>
		/// Disconnects every member except this merged source itself, if it appears in its own
		/// list.
		/// </summary>
		protected override void CloseConnection()
		{
			m_Sources.ForEach(x => {if(!ReferenceEquals(x, this)) x.Disconnect();});
		}

		/// <summary>
		/// Starts ConnectAsync on every other member at once, and completes when all of them
		/// complete. Under Task.WhenAll, a failure in any member faults the returned task. An empty
		/// list completes at once.
		/// </summary>
		protected override Task OpenConnectionAsync(CancellationToken ctAbort)
		{
			return Task.WhenAll(m_Sources.Where(x => !ReferenceEquals(x, this)).Select(x => x.ConnectAsync()).ToArray());
		}
	}
}
