/*
 * Keeps a registry of serial source kinds, each with a string id, its concrete type and two
 * construction delegates: one for a new source and one for loading by numeric id. Callers register
 * kinds once, then create sources by id or by type. Every created source gets the
 * ProtocolManager's default protocols installed before it is returned. A single lock guards the
 * registry and is held across creation, so the delegates and protocol setup run while other
 * registrations and creations wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine.Properties;

namespace ZENVAREL.SerialEngine
{
    public class SerialSourceFactory
    {
        readonly ProtocolManager        m_ProtocolManager;
        readonly object                 m_oLock = new object();
        readonly List<SerialSourceCreator> m_RegisteredSources = new List<SerialSourceCreator>();

        public SerialSourceFactory(ProtocolManager pm)
        {
            m_ProtocolManager = pm ?? throw new ArgumentNullException(nameof(pm));
        }

        public void RegisterSource<TSource>(string strId, Func<ProtocolManager, TSource> fnCreator, Func<ProtocolManager, int, TSource> fnLoader)
            where TSource : SerialSource
        {
            lock (m_oLock)
            {
                // Ids must be unique, so a second registration with the same id throws even for a
                // different type. Registering two ids with the same type is allowed, and the
                // generic CreateSource then uses the earlier one.
                if (FindCreator(strId) != null)
                {
                    throw new SerialEngineException("Duplicate source id: " + strId);
                }
                // Func is covariant in its result, so delegates returning TSource are stored as
                // delegates returning SerialSource without wrapping.
                m_RegisteredSources.Add(new SerialSourceCreator(strId, typeof(TSource), fnCreator, fnLoader));
            }
        }

        public SerialSource CreateSource(string strId)
        {
            // Null and empty ids are both reported as ArgumentNullException.
            if (String.IsNullOrEmpty(strId)) { throw new ArgumentNullException(nameof(strId)); }
            lock (m_oLock)
            {
                SerialSourceCreator sscCreator = FindCreator(strId);
                if (sscCreator == null)
                {
                    throw new SerialEngineException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Err_InvalidSourceType, strId));
                }

                return sscCreator.Create(m_ProtocolManager);
            }
        }

        public TSerialSource CreateSource<TSerialSource>() where TSerialSource : SerialSource
        {
            lock (m_oLock)
            {
                // Matching is by exact type, so asking for a base class of a registered type finds
                // nothing and throws.
                SerialSourceCreator sscCreator = FindCreator<TSerialSource>();
                if (sscCreator == null)
                {
                    throw new SerialEngineException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Err_InvalidSourceType, typeof(TSerialSource)));
                }

                return (TSerialSource)sscCreator.Create(m_ProtocolManager);
            }
        }

        public SerialSource CreateSource(string strId, int nSourceId)
        {
            if (String.IsNullOrEmpty(strId)) { throw new ArgumentNullException(nameof(strId)); }
            lock (m_oLock)
            {
                SerialSourceCreator sscCreator = FindCreator(strId);
                if (sscCreator == null)
                {
                    throw new SerialEngineException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Err_InvalidSourceType, strId));
                }

                // Uses the loader delegate with the numeric id instead of the creator.
                return sscCreator.Create(m_ProtocolManager, nSourceId);
            }
        }

        SerialSourceCreator FindCreator(string strID)
        {
            // Ordinal comparison makes ids case-sensitive.
            return m_RegisteredSources.FirstOrDefault(x => x.Id.Equals(strID, StringComparison.Ordinal));
        }
        SerialSourceCreator FindCreator<TSerialSource>()
        {
            return m_RegisteredSources.FirstOrDefault(x => x.SourceType== typeof(TSerialSource));
        }
    }

    class SerialSourceCreator
    {
        readonly Func<ProtocolManager, SerialSource>        m_fnCreator;
        readonly Func<ProtocolManager, int, SerialSource>   m_fnLoader;

        public SerialSourceCreator(string strId, Type st, Func<ProtocolManager, SerialSource> fnCreator, Func<ProtocolManager, int, SerialSource> fnLoader)
        {
            m_fnCreator = fnCreator;
            m_fnLoader = fnLoader;
            this.Id = strId;
            this.SourceType = st;
        }

        public string Id { get; }

        public Type SourceType { get; }

        public SerialSource Create(ProtocolManager pm)
        {
            SerialSource src = m_fnCreator(pm);
            Initialize(pm, src);
            return src;
        }

        public SerialSource Create(ProtocolManager pm, int nId)
        {
            SerialSource src = m_fnLoader(pm, nId);
            Initialize(pm, src);
            return src;
        }

        void Initialize(ProtocolManager pm, SerialSource NewSource)
        {
            // Runs for both created and loaded sources, so every source from the factory starts
            // with the default protocol set.
            NewSource.InstallProtocols(pm.GetDefaultProtocols(NewSource).ToArray());
        }
    }
}
