/*
 * Null-safe equality for IDataContext keys: two nulls are equal, null hashes to 0, and otherwise
 * the contexts' own Equals and GetHashCode decide.
 */
using System.Collections.Generic;

namespace ZENVAREL.Protocols
{
    public class DataContextComparer : IEqualityComparer<IDataContext>
    {
        public bool Equals(IDataContext x, IDataContext y)
        {
            return (x == null && y == null) || (x != null && y != null && x.Equals(y));
        }

        public int GetHashCode(IDataContext obj)
        {
            return obj != null ? obj.GetHashCode() : 0;
        }
    }
}
