using System;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Carries the source an event concerns; the source may be null when the default is cleared.
    /// </summary>
    public class SerialSourceEventArgs : EventArgs
    {
        private readonly SerialSource m_Source;

        public SerialSourceEventArgs(SerialSource theSource)
        {
            m_Source = theSource;
        }

        public SerialSource Source
        {
            get
            {
                return m_Source;
            }
        }
    }
}
