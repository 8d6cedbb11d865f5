/*
 * Thrown for an endpoint that cannot be used as a destination, keeping that endpoint.
 */
using System;

namespace ZENVAREL.SerialEngine
{
    public class InvalidDestinationException : Exception
	{
		public IEndPointAddress EndPoint { get; }

		public InvalidDestinationException(IEndPointAddress ep)
			: base(string.Format("{0} is not a valid destination", ep))
		{
			EndPoint = ep;
		}
	}
}
