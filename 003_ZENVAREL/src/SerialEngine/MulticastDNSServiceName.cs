/*
 * Holds a host name and a service type, both turned from null into empty text, and compares them
 * by ordinal string equality. It can also act as an equality comparer for other instances,
 * delegating to their own Equals and GetHashCode.
 */
using System.Collections.Generic;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
	/// This class encapsulated a Multicast DNS Service string, and lets us compare
	/// with another.
	/// </summary>
	public class MulticastDNSServiceName : IEqualityComparer<MulticastDNSServiceName>
	{
		public string HostName { get; }
		public string ServiceType { get; }

		public MulticastDNSServiceName(string strHostName, string strType)
		{
			HostName = strHostName ?? string.Empty;
			ServiceType = strType ?? string.Empty;
		}

		#region IEqualityComparer<MulticastDNSServiceName> Members

		/// <summary>
		/// Two nulls, or a single null, compare as unequal here; otherwise the instance Equals
		/// decides.
		/// </summary>
		public bool Equals(MulticastDNSServiceName x, MulticastDNSServiceName y)
		{
			return x != null && y != null && x.Equals(y);
		}

		public int GetHashCode(MulticastDNSServiceName obj)
		{
			return obj.GetHashCode();
		}

		#endregion

		/// <summary>
		/// Hashes the same "host.type" text that ToString returns, so equal instances hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return (HostName + "." + ServiceType).GetHashCode();
		}

        public bool Equals(MulticastDNSServiceName Test)
		{
			return HostName.Equals(Test.HostName) && ServiceType.Equals(Test.ServiceType);
		}

		public override string ToString()
		{
			return HostName + "." + ServiceType;
		}
	}
}
