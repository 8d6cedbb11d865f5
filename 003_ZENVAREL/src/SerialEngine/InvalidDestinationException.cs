using System;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Raised for an end point that cannot be used as a destination.
    /// </summary>
    public class InvalidDestinationException : Exception
	{
		public IEndPointAddress EndPoint { get; }

		/// <summary>
		/// The end point is used only in the message; the EndPoint property is never set here.
		/// </summary>
		public InvalidDestinationException(IEndPointAddress ep)
			: base(string.Format("{0} is not a valid destination", ep))
		{
		}
	}
}
