/*
 * Carries the TCP connection progress state as event data, with a readable text form of that
 * state.
 */
using System;

namespace ZENVAREL.SerialEngine
{
    public class ConnectionProgressChangedEventArgs : EventArgs
	{
		public TcpConnectionProgress CurrentState { get; }

		public ConnectionProgressChangedEventArgs(TcpConnectionProgress s)
		{
			CurrentState = s;
		}

		/// <summary>
		/// Maps each known progress state to fixed text, and any other enum value to "Unknown".
		/// </summary>
		public override string ToString()
		{
			switch (CurrentState)
			{
				case TcpConnectionProgress.ResolvingHostName:
					return "Resolving name";
				case TcpConnectionProgress.HostNameResolved:
					return "Host name resolved";
				case TcpConnectionProgress.Connecting:
					return "Connecting";
				case TcpConnectionProgress.Connected:
					return "Connected";
				case TcpConnectionProgress.Disconnected:
					return "Disconnected";
				default:
					return "Unknown";
			}
		}
	}
}
