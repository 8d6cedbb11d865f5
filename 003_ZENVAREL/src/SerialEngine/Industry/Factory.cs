/*
 * Keeps a registry that maps string ids to types. Before a type is stored, reflection checks that
 * it implements TInterface and carries a TAttribute. Register reads the id and name from the first
 * such attribute and stores them with the type in a Machine record. Find, MachineExists, Machines
 * and Remove then look up, list or drop entries by that id. Every read and write of the dictionary
 * goes through the same lock object, so registration and lookup can run from different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVAREL.SerialEngine.Industry
{
    // This attribute is applied to the various converters to allow them to describe themselves to the factory.
    public class CreatableAttribute : Attribute
    {
        public String Id { get; set; }
        public String Name { get; set; }

        /// <summary>
        /// Protected, so only a derived attribute class can set the id and name.
        /// </summary>
        protected CreatableAttribute(String strId, String strName)
        {
            this.Id = strId;
            this.Name = strName;
        }
    }

    public interface IFactory
    {
        String Register(Type Converter);
    }

    public class FactoryException : Exception
    {
        public FactoryException(String strMessage) : base(strMessage) {}
    }

    class ThreadSafeFactory<TAttribute, TInterface> : IFactory
        where TAttribute : CreatableAttribute
        where TInterface : class
    {

        public String Register(Type NewMachineType)
        {
            if (!typeof(TInterface).IsAssignableFrom(NewMachineType))
            {
                throw new FactoryException(String.Format("{0} does not have a {1} interface so it is not a valid tool", NewMachineType, typeof(TAttribute)));
            }

            // Inherit is false, so an attribute applied only to a base class does not count here.
            var Attributes = NewMachineType.GetCustomAttributes(typeof(TAttribute), false);
            if (Attributes.Length == 0)
            {
                throw new FactoryException(String.Format("{0} does not have a {1} applied so it is not a valid tool", NewMachineType, typeof(TAttribute)));
            }

            var attr = (TAttribute)Attributes[0];

            lock (m_oLock)
            {
                // Indexer assignment: registering a second type under an id already in use
                // replaces the first entry instead of throwing.
                m_Machines[attr.Id] = new Machine<TAttribute>
                {
                    Properties = attr,
                    ConverterType = NewMachineType
                };

                return attr.Id;
            }
        }

        public Machine<TAttribute> Find (string strId)
        {
            lock (m_oLock)
            {
                if (m_Machines.TryGetValue(strId, out var ccs))
                {
                    return ccs;
                }

                return null;
            }
        }

        private readonly Object m_oLock = new Object();
        private readonly Dictionary<String, Machine<TAttribute>> m_Machines = new Dictionary<string, Machine<TAttribute>>();

        /// <summary>
        /// Returns a new list copied under the lock, so callers can enumerate it while other
        /// threads register or remove entries.
        /// </summary>
        public List<String> Machines
        {
            get
            {
                lock (m_oLock)
                {
                    return m_Machines.Keys.ToList();
                }
            }
        }

        public Boolean MachineExists (String strId)
        {
            lock (m_oLock)
            {
                return m_Machines.ContainsKey(strId);
            }
        }

        public void Remove (string strId)
        {
            lock (m_oLock)
            {
                m_Machines.Remove(strId);
            }
        }
    }

    public class Machine<TAttribute> where TAttribute : CreatableAttribute
    {
        public TAttribute Properties { get; set; }
        public Type ConverterType { get; set; }
    }
}
