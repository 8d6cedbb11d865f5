using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// A specific data endpoint of a SerialEngine source.
    /// </summary>
    public interface IDataContext
    {
        /// <summary>
        /// Is this context writeable.
        /// </summary>
        Boolean Writeable { get; }

        /// <summary>
        /// Compare this context to another to determine equality.
        /// </summary>
        /// <param name="Test">Context to compare to.</param>
        /// <returns>TRUE if the two contexts are identity.</returns>
        Boolean Equals(IDataContext Test);

        /// <summary>
        /// End point for this context.
        /// </summary>
        IDataEndPoint EndPoint { get; }

        /// <summary>
        /// List of destinations for context specific data sources.
        /// </summary>
        DataDestinationManager DataDestinations { get; }
    }
}
