using System;

namespace ZENVAREL
{
    /// <summary>
    /// Event args carrying one value.
    /// </summary>
    public class EventValueArgs<T> : EventArgs
    {
        public EventValueArgs(T Value)
        {
            this.Value = Value;
        }

        public T Value { get; }
    }
}
