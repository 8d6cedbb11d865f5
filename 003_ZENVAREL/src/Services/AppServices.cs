using System;

namespace ZENVAREL.Services
{
    /// <summary>
    /// The program's services, answered from the one container the program sets at start.
    /// </summary>
    public static class AppServices
    {
        public static IServiceProvider Services { get; set; }

        /// <summary>
        /// Null when the service is not registered.
        /// </summary>
        public static T GetService<T>() where T : class
        {
            return Services?.GetService<T>();
        }

        public static T GetRequiredService<T>() where T : class
        {
            if (Services == null)
                throw new InvalidOperationException("Service not available: " + typeof(T).FullName);
            return Services.GetRequiredService<T>();
        }

        /// <summary>
        /// Runs fnAction only when the service is registered.
        /// </summary>
        public static void Require<T>(Action<T> fnAction) where T : class
        {
            Services?.Optionally(fnAction);
        }
    }
}
