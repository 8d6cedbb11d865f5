/*
 * Keeps a lock-guarded registry of protocol installers keyed by their Id, compared ordinally. Each
 * entry also records whether the protocol should be installed on new sources. GetDefaultProtocols
 * combines that flag with each installer's compatibility check for a given source. Lookups by id
 * throw ProtocolErrorException when an id is not registered, while unregistering an absent id does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENVAREL.Install;
using ZENVAREL.SerialEngine;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Manages the addition/removal of pluggable protocols to the list of available protocols
    /// </summary>
    internal class PluggableProtocolManager
    {
        /// <summary>
        /// Holds details about one of the installed protocols
        /// </summary>
        private class ProtocolDetail
        {
            public  ProtocolDetail(IPluggableProtocolInstaller ppi)
            {
                Installer = ppi ?? throw new ArgumentNullException(nameof(ppi));
            }

            /// <summary>
            /// Read through the Installer on each access rather than stored, so it always matches
            /// the installer's own Id.
            /// </summary>
            public string Id
            {
                get
                {
                    return Installer.Id;
                }
            }

            public IPluggableProtocolInstaller Installer { get; }

            public bool InstallToNewSources { get; set; }
        }

        // STATE
        private readonly object m_oLock = new object();
        /// <summary>
        /// Ids are unique within this list, since registration rejects a duplicate.
        /// </summary>
        private readonly List<ProtocolDetail> m_Protocols = new List<ProtocolDetail>();

        public PluggableProtocolManager()
        {
        }

        public void RegisterPluggableProtocol(IPluggableProtocolInstaller Installer, bool bInstallToNewSources)
        {
            lock (m_oLock)
            {
                // Installing the same handler more than once would be bad!
                if (Find(Installer.Id) != null)
                {
                    // Registration is refused rather than replacing the existing entry, so the
                    // first installer registered for an id stays in place.
                    throw new ProtocolErrorException("Protocol " + Installer.Id + " is already installed");
                }

                m_Protocols.Add(new ProtocolDetail(Installer) { InstallToNewSources = bInstallToNewSources });
            }
        }

        public void UnregisterPluggableProtocol(string strProtocolId)
        {
            lock (m_oLock)
            {
                // UnInstalling not a bad thing
                m_Protocols.RemoveAll(x => x.Id.Equals(strProtocolId, StringComparison.Ordinal));
            }
        }

        /// <summary>
        /// Gets the default protocol ids for a source. 
        /// </summary>
        /// <param name="ss"></param>
        /// <returns></returns>
        public IReadOnlyList<string> GetDefaultProtocols(SerialSource ss)
        {
            lock (m_oLock)
            {
                // The result is a new list built under the lock, so later registrations do not
                // change what the caller holds.
                return new List<string>(
                    from x in m_Protocols
                    where x.InstallToNewSources && x.Installer.IsCompabible(ss)
                    select x.Installer.Id
                    );
            }
        }

        /// <summary>
        /// Get a particular installer
        /// </summary>
        /// <param name="strProtocolId"></param>
        /// <returns></returns>
        public IPluggableProtocolInstaller GetInstaller(string strProtocolId)
        {
            lock (m_oLock)
            {
                ProtocolDetail pd = Find(strProtocolId) ?? throw new ProtocolErrorException($"Unable to find protocol {strProtocolId}");
                return pd.Installer;
            }
        }

        /// <summary>
        /// Gets a collection of installers.
        /// </summary>
        /// <param name="ProtocolIds"></param>
        /// <returns></returns>
        public IEnumerable<IPluggableProtocolInstaller> GetInstallers(IEnumerable<string> ProtocolIds)
        {
            lock (m_oLock)
            {
                List<IPluggableProtocolInstaller> results = new List<IPluggableProtocolInstaller>();
                // All ids are resolved before anything is returned, so one unknown id throws and
                // the caller gets no partial list. A repeated id yields the same installer twice.
                foreach (string strId in ProtocolIds)
                {
                    ProtocolDetail pd = Find(strId) ?? throw new ProtocolErrorException($"Unable to find protocol {strId}");
                    results.Add(pd.Installer);
                }

                return results;
            }
        }

        /// <summary>
        /// Callers must already hold m_oLock. Returns null when no entry has the id.
        /// </summary>
        private ProtocolDetail Find(string strProtocolId)
        {
            return m_Protocols.FirstOrDefault(x => x.Id.Equals(strProtocolId, StringComparison.Ordinal));
        }

    }
}
