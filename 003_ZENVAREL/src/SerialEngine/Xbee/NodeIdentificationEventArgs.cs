/*
 * Event data carrying a node identification string. Only this assembly can create it, through the
 * internal constructor.
 */
using System;

namespace ZENVAREL.SerialEngine.Xbee
{
    public class NodeIdentificationEventArgs : EventArgs
    {
        public string NodeIdentification { get; }


        internal NodeIdentificationEventArgs(string strNodeIdentification)
        {
            NodeIdentification = strNodeIdentification;
        }
    }
}
