using System;
using System.Net;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public class EndPointChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The EndPoint that is the destination that now represents the edited endpoint.
        /// </summary>
        public IInternetAddress EndPoint { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZENVAREL.SerialEngine.UI.Editors.EndPointChangedEventArgs"></see> class by
        /// specifying the address of the destination endpoint.
        /// </summary>
        public EndPointChangedEventArgs(IInternetAddress ep)
        {
            // Rejected here so subscribers can read the get-only EndPoint without a null check.
            EndPoint = ep ?? throw new ArgumentNullException("ep");
        }
    }
}
