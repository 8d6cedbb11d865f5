/*
 * Holds named RS232 port configurations, either empty or loaded from an XML file. In that file,
 * each /serial-templates/rs232/templates/template element supplies a name attribute and the
 * settings that RS232PortConfiguration reads.
 */
using System.Collections.Generic;
using System.Xml;

namespace ZENVAREL.SerialEngine
{
    public class RS232PortConfigurationTemplates
    {
        Dictionary<string, RS232PortConfiguration> m_Templates;

        public RS232PortConfigurationTemplates()
        {
            m_Templates = new Dictionary<string, RS232PortConfiguration>();
        }

        public RS232PortConfigurationTemplates(string strTemplatePath) : this()
        {
            XmlDocument docTemplates = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            docTemplates.XmlResolver = null;
            docTemplates.Load(strTemplatePath);

            RS232PortConfiguration portConfig;
            string strName;
            foreach (XmlNode xnTemplate in docTemplates.SelectNodes("/serial-templates/rs232/templates/template"))
            {
                strName = xnTemplate.Attributes["name"].Value;
                portConfig = new RS232PortConfiguration(xnTemplate);
                // When names repeat, the first template wins and later ones are skipped rather
                // than throwing.
                if (!m_Templates.ContainsKey(strName)) { m_Templates.Add(strName, portConfig); }
            }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by callers alter this object's contents.
        /// </summary>
        public Dictionary<string, RS232PortConfiguration>   Templates => m_Templates;
    }
}
