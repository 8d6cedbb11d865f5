using System;

namespace ZENVAREL
{
    /// <summary>
    /// Raises events on the calling thread. A null handler does nothing, and event args are
    /// built only when someone listens.
    /// </summary>
    public static class EventHelper
    {
        public static void Dispatch(EventHandler Handler, object Sender)
        {
            Handler?.Invoke(Sender, EventArgs.Empty);
        }

        public static void Dispatch(EventHandler Handler, object Sender, Func<EventArgs> fnArgs)
        {
            if (Handler != null)
                Handler(Sender, fnArgs());
        }

        public static void Dispatch<TEventArgs>(EventHandler<TEventArgs> Handler, object Sender, Func<TEventArgs> fnArgs)
        {
            if (Handler != null)
                Handler(Sender, fnArgs());
        }
    }
}
