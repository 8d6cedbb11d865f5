using ZENVAREL.Protocols;
using System;

namespace ZENVAREL.SerialEngine.Protocols
{
    /// <summary>
    /// Create a bridge between a crossing stream of decoders.
    /// </summary>
    /// <remarks>
    /// <para>Provide a mechanism for data in one stream to become part of another stream.</para>
    /// </remarks>
    internal class DataProcessorBridge : IMessageDecoder
    {
        /// <summary>
        /// The processor that receives every packet this bridge is given.
        /// </summary>
        private readonly IRawDataProcessor m_Destination;
        private bool disposedValue;

        public DataProcessorBridge(IRawDataProcessor Destination)
        {
            // A null destination is rejected here, so ProcessPacket never has to check for it.
            this.m_Destination = Destination ?? throw new ArgumentNullException("Destination");
        }

        #region IMessageDecoder Members

        string IMessageDecoder.Id => "ZENVAREL.DataProcessorBridge";

        /// <summary>
        /// The packet is passed on unchanged and in the same call, so the decoded output of one
        /// stream becomes raw input of another.
        /// </summary>
        void IMessageDecoder.ProcessPacket(byte[] abyNewPacket)
        {
            m_Destination.Process(abyNewPacket);
        }

        #endregion
        #region IDisposable Support
     

        /// <summary>
        /// Only sets the flag; the bridge does not dispose the destination, which stays owned by
        /// whoever passed it in.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
