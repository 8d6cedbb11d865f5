/*
 * Extends the port event data with a flag telling handlers whether the named port is now
 * available.
 */
namespace ZENVAREL.SerialEngine
{
    public class PortDescriptionChangedEventArgs : PortEventArgs
    {
        public bool Available { get; }

        public PortDescriptionChangedEventArgs(RS232PortName Port, bool bAvailable) : base(Port)
        {
            Available = bAvailable;
        }
    }
}
