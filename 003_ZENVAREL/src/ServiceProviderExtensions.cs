using System;

namespace ZENVAREL
{
    /// <summary>
    /// Typed lookups over IServiceProvider.
    /// </summary>
    public static class ServiceProviderExtensions
    {
        /// <summary>
        /// Null when the provider does not offer T.
        /// </summary>
        public static T GetService<T>(this IServiceProvider Provider) where T : class
        {
            return Provider.GetService(typeof(T)) as T;
        }

        public static T GetRequiredService<T>(this IServiceProvider Provider) where T : class
        {
            return Provider.GetService<T>()
                ?? throw new InvalidOperationException("Service not available: " + typeof(T).FullName);
        }

        /// <summary>
        /// Runs fnAction only when the provider offers T.
        /// </summary>
        public static void Optionally<T>(this IServiceProvider Provider, Action<T> fnAction) where T : class
        {
            T Service = Provider.GetService<T>();
            if (Service != null)
                fnAction(Service);
        }
    }
}
