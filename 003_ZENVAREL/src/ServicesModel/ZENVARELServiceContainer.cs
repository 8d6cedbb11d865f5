using System;
using System.ComponentModel.Design;

namespace ZENVAREL.ServicesModel
{
    /// <summary>
    /// A source's own services. Lookups it cannot answer go to its parent; it answers
    /// IServiceContainer with itself.
    /// </summary>
    public class ZENVARELServiceContainer : ServiceContainer
    {
        public ZENVARELServiceContainer(IServiceProvider ParentServices)
            : base(ParentServices)
        {
        }

        /// <summary>
        /// bPromote also adds the service to the parent's container.
        /// </summary>
        public void AddService<T>(T Instance, bool bPromote)
        {
            AddService(typeof(T), Instance, bPromote);
        }

        public override object GetService(Type serviceType)
        {
            if (serviceType == typeof(IServiceContainer) || serviceType == GetType())
                return this;
            return base.GetService(serviceType);
        }
    }
}
