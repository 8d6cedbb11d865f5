using ZENVAREL.SerialEngine;
using System;
using System.Collections.Generic;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Manage a set of dynamically installed decoders.
    /// </summary>
    public interface IActiveDecoderManager : IDisposable
    {
        /// <summary>
        /// Returns whether the decoder was installed.
        /// </summary>
        bool InstallDecoder(String strDecoderId);
        void RemoveDecoder(String strDecoderId);

        IReadOnlyCollection<String> ActiveDecoders { get; }
    }
}
