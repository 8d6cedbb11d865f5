/*
 * Carries a newly created serial source to event handlers, rejecting null so handlers can rely on
 * NewSource being set.
 */
using System;

namespace ZENVAREL.SerialEngine
{
    public class CreatingSourceEventArgs : EventArgs
    {
        public SerialSource NewSource { get; private set; }

        public CreatingSourceEventArgs(SerialSource source)
        {
            NewSource = source ?? throw new ArgumentNullException(nameof(source));
        }
    }
}
