/*
 * Carries the remote IP endpoint of a connection as event data.
 */
using System;
using System.Net;

namespace ZENVAREL.SerialEngine
{
    public class ConnectionEventArgs : EventArgs
	{
		public IPEndPoint RemoteAddress { get; }

		public ConnectionEventArgs(IPEndPoint ra)
		{
			RemoteAddress = ra;
		}
	}
}
