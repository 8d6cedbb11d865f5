using ZENVAREL.Protocols;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Diagnostic view of a source.
    /// </summary>
    public interface ISerialSourceDiagnostics
    {
        /// <summary>
        /// Diagnostic view of the data processor manager behind the source.
        /// </summary>
        IDataProcessorManagerDiagnostics DataProcessorManager { get; }
    }
}
