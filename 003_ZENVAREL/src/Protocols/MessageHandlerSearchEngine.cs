using System;
using System.Reflection;
using ZENVAREL.SerialEngine.Protocols;

namespace ZENVAREL.Protocols
{
    public class MessageHandlerSearchEngine
    {
        private readonly string m_strBasePath;
        private readonly Type m_RequiredInterface;

        public MessageHandlerSearchEngine(Type RequiredInterface, string strBasePath = null)
        {
            // A null base path becomes empty, which every path starts with, so all loaded
            // assemblies are searched.
            m_strBasePath = strBasePath ?? string.Empty;
            m_RequiredInterface = RequiredInterface ?? throw new ArgumentNullException(nameof(RequiredInterface));
        }

        /// <summary>
        /// Use this to search the loaded code for assemblies with our attributes.  This should be
        /// done at startup.
        /// </summary>
        public void FindHandlers(Action<MessageHandlerAttribute, Type> FoundHandler)
        {
            foreach (var LoadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // This is a plain string prefix test, so it is case-sensitive and
                // culture-sensitive. A dynamic assembly has no location and is skipped.
                if (!LoadedAssembly.IsDynamic && LoadedAssembly.Location.StartsWith(m_strBasePath))
                {
                    FindHandlers(FoundHandler, LoadedAssembly);
                }
            }
        }

        public void FindHandlers(Action<MessageHandlerAttribute, Type> FoundHandler, Assembly assembly)
        {
            // Only public types are scanned; an internal handler class is never found.
            foreach (var ReferencedAssemblyTypes in assembly.GetExportedTypes())
            {
                if (ReferencedAssemblyTypes.IsClass 
                    && m_RequiredInterface.IsAssignableFrom(ReferencedAssemblyTypes))
                {
                    // Inherited attributes are included here, so a subclass can pick up its base
                    // class's handler attribute.
                    var Attributes = ReferencedAssemblyTypes.GetCustomAttributes(typeof(MessageHandlerAttribute), true);

                    foreach (MessageHandlerAttribute HandlerAttribute in Attributes)
                    {
                        // A class can carry attributes for several handler types; only the one
                        // matching the required interface is reported.
                        if (m_RequiredInterface.Equals(HandlerAttribute.HandlerType))
                        {
                            FoundHandler(HandlerAttribute, ReferencedAssemblyTypes);
                        }
                    }
                }
            }
        }
    }
}
