/*
 * Loads message encoders from DLLs in the top level of a directory and registers each one with a
 * DataConnectionManager. Each encoder is created with its attribute's Id as the constructor
 * argument. When the attribute asks for global registration, it is filed under every interface it
 * lists, using that Id as its name.
 */
using System;
using NLog;
using System.IO;
using ZENVAREL.Factory;
using System.Collections.Generic;


namespace ZENVAREL.Protocols
{ 
    public class MessageEncoderManager
    {
        private readonly DataConnectionManager m_DataDestinations;

        public MessageEncoderManager(DataConnectionManager DataDestinations)
        {
            m_DataDestinations = DataDestinations ?? throw new ArgumentNullException(nameof(DataDestinations));
        }
        public void RegisterEncoders(string strBasePath)
        {
            RegisterEncoders(new ImplementationSearchEngine<IMessageEncoder, MessageEncoderAttribute>(true, false)
                .Search(strBasePath, "dll", SearchOption.TopDirectoryOnly));
        }
        private void RegisterEncoderCallback(Type EncoderType, MessageEncoderAttribute Metadata)
        {
            // An instance is created even if no interface ends up registered, for example when
            // RegisterAsGlobalDestination is false.
            object obj = Activator.CreateInstance(EncoderType, Metadata.Id);
            foreach (var intfce in Metadata.SupportedInterfaces)
            {
                // Skips an interface when an entry with the same Id and interface already exists,
                // so loading the same encoder twice does not register it twice under that
                // interface.
                if (Metadata.RegisterAsGlobalDestination && !m_DataDestinations.ContainsAny(Metadata.Id, intfce))
                {
                    m_DataDestinations.Register(Metadata.Id,intfce, obj);
                }
            }
        }

        public void RegisterEncoders(IEnumerable<Implementation<IMessageEncoder, MessageEncoderAttribute>> encoders)
        {
            foreach(var x in encoders)
            {
                RegisterEncoderCallback(x.Implementer, x.Attributes);
            }
        }
    }
}
