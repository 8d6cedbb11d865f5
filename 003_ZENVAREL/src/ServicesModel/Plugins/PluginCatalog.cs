using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVAREL.ServicesModel.Plugins
{
    /// <summary>
    /// The program's plug-ins, in the order they were added, each enabled or not.
    /// </summary>
    public class PluginCatalog
    {
        private readonly List<KeyValuePair<object, bool>> m_Plugins = new List<KeyValuePair<object, bool>>();

        public void Add(object Plugin, bool bEnabled)
        {
            m_Plugins.Add(new KeyValuePair<object, bool>(Plugin ?? throw new ArgumentNullException(nameof(Plugin)), bEnabled));
        }

        /// <summary>
        /// The enabled plug-ins that implement T, in catalogue order.
        /// </summary>
        public IEnumerable<T> SelectEnabledPlugins<T>()
        {
            return m_Plugins.Where(x => x.Value).Select(x => x.Key).OfType<T>().ToList();
        }
    }
}
