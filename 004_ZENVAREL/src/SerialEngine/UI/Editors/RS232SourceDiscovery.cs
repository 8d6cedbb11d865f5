/*
 * Builds a fresh list of RS232 creators on each call. A generic default entry comes first,
 * followed by one entry per serial port name that the port manager reports. With no port manager,
 * the list holds only the default entry.
 */
using ZENVAREL.SerialEngine.UI.Properties;
using System.Collections.Generic;
using System.Linq;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    class RS232SourceDiscovery : ICreatableSources
    {
        private readonly IPortManager m_PortManager;

        public RS232SourceDiscovery(IPortManager pm)
        {
            m_PortManager = pm;
        }

        public List<SourceCreator> GetCreatableSourcesSnapshot()
        {
            var sources = new List<SourceCreator>
            {
                new GeneralSourceCreator<SharedRS232Port>(Resources.RS232_Default)
            };

            if (m_PortManager != null)
            {
                sources.AddRange(
                    from porthandle in m_PortManager.GetSerialPortNames(false, false, false, null)
                    select new CreateRS232Source( porthandle.Name ));
            }
            return sources;
        }
    }
}
