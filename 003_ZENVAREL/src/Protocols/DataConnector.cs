using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Registration of an interface that can be called back for data
    /// </summary>
    internal class DataConnector : IDataConnector
    {
        public string Name { get; internal set; }

        public Type RegisteredType { get; }

        public object Object { get; }

        public DataConnector(string strName, Type t, object o)
        {
            Name = strName;
            RegisteredType = t;
            Object = o;
        }

        public override string ToString()
        {
            // Prints type, then object, then name in brackets; the placeholder order differs from
            // the argument order.
            return string.Format("{0}:{2} ({1})", RegisteredType, Name, Object);
        }
    }
}
