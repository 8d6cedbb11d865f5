using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// A DataDestinationManager that is combined with a DataEndPoint
    /// </summary>
    public class DataContext : IDataContext
    {
        /// <summary>
        /// Creates a new data context that pulls options from an endpoint and a destination list.
        /// </summary>
        /// <param name="ep"></param>
        /// <param name="dd"></param>
        public DataContext(IDataEndPoint ep, DataDestinationManager dd)
        {
            // Both parts are required; a context without an endpoint or destinations cannot be
            // built.
            EndPoint = ep ?? throw new ArgumentNullException(nameof(ep));
            DataDestinations = dd ?? throw new ArgumentNullException(nameof(dd));
        }


        public IDataEndPoint EndPoint { get; }

        public DataDestinationManager DataDestinations { get; }

        public bool Writeable
        {
            get
            {
                return EndPoint.Writeable;
            }
        }

        /// <summary>
        /// Equality is by identity, so two contexts over the same endpoint and destinations are not
        /// equal.
        /// </summary>
        public bool Equals(IDataContext Test)
        {
            return ReferenceEquals(this, Test);
        }
    }
}
