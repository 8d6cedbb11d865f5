/*
 * Wraps a caller-supplied delegate as a source creator: Create gets the protocol manager from the
 * site's services and passes it to the delegate, then returns whatever source the delegate builds.
 */
using System;
using System.ComponentModel;

using ZENVAREL.Protocols;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public class GeneralSourceCreator : SourceCreator
    {
        private readonly Func<ProtocolManager, SerialSource>    m_fnCreator;

        public GeneralSourceCreator(string strLabel, Func<ProtocolManager, SerialSource> fnCreator) : base(strLabel)
        {
            // Checked here so that a missing delegate fails at construction rather than at the
            // first Create.
            if (fnCreator == null)
            {
                throw new ArgumentNullException("fnCreator");
            }

            m_fnCreator     = fnCreator;
        }

        public override SerialSource Create(SerialSourceManager ssm, ISite Site)
        {
            if (Site == null)
            {
                throw new ArgumentNullException("Site");
            }

            ProtocolManager ProtocolManager     = SourceCreator.GetGlobalProtocolManager(Site);

            return m_fnCreator(ProtocolManager);
        }
    }
}
