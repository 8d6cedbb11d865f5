/*
 * Carries the newly set internet address as event data for destination changes.
 */
using System;

namespace ZENVAREL.SerialEngine
{
    public class DestinationChangedEventArgs : EventArgs
	{
		public IInternetAddress Destination { get; }

		public DestinationChangedEventArgs(IInternetAddress NewDestination)
		{
			Destination = NewDestination;
		}
	}
}
