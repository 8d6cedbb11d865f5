/*
 * Disposable sink for raw byte blocks, such as the blocks DataProcessorBridge forwards to it.
 */
using ZENVAREL.SerialEngine;
using System;

namespace ZENVAREL.Protocols
{
    public interface IRawDataProcessor : IDisposable
    {
        void Process(Byte[] abyData);
    }
}
