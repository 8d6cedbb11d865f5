using System.Linq;
using System.Threading;
using ZENVAREL.Protocols;
using System.Threading.Tasks;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
	/// Represents a single output stream that gets re-fired on itself. Used
	/// to snoop something which only allows one port to be open.
	/// </summary>
	public class LoopbackSource : SerialSource
	{
		/// <summary>
		/// Plain flag set by open and close; there is no underlying port.
		/// </summary>
		private bool m_bConnected;
		private readonly SingleDataProcessorManager m_DataProcessor;
		public static string TypeId => "LoopbackStream";
		private const string DefaultSourceName = "Loopback";

		public LoopbackSource(ProtocolManager GlobalProtocolProvider)
			: base(TypeId, GlobalProtocolProvider.Services, DefaultSourceName)
		{
			// Same setup in both constructors; the false flag differs from the merged source,
			// which passes true.
			m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, false);
		}

		public LoopbackSource(ProtocolManager GlobalProtocolProvider, int nId)
			: base(TypeId, GlobalProtocolProvider.Services, DefaultSourceName, nId)
		{
			m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, false);
		}

		public override string PortDisplayName
		{
			get { return DisplayName; }
		}

		protected override IDataProcessorManager DataProcessorManager
		{
			get { return m_DataProcessor; }
		}

		/// <summary>
		/// Completes at once; there is nothing to open.
		/// </summary>
		protected override Task OpenConnectionAsync(CancellationToken ctAbort)
		{
			m_bConnected = true;
			return Task.CompletedTask;
		}

		protected override void CloseConnection()
		{
			m_bConnected = false;
		}

		public override bool IsConnected
		{
			get { return m_bConnected; }
		}

		/// <summary>
		/// Only removable while closed.
		/// </summary>
		public override bool CanRemove
		{
			get { return !m_bConnected; }
		}

		/// <summary>
		/// Written bytes are fed straight back in as received data: the nLength bytes from nOffset.
		/// Writes while closed are dropped.
		/// </summary>
		public override void Write(byte[] abyData, int nOffset, int nLength)
		{
			if(m_bConnected)
			{
				m_DataProcessor.Process(abyData.Skip(nOffset).Take(nLength).ToArray());
			}
		}
	}
}
