using System;

namespace ZENVAREL.SerialEngine.Protocols
{
    /// <summary>
    /// A simple class to create attributes that are easily queried at runtime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class MessageHandlerAttribute : Attribute
    {
        #region Class data. 
        /// <summary>
        /// The handler interface this attribute marks the class for; MessageHandlerSearchEngine
        /// reports the class only when this matches the interface it searches for.
        /// </summary>
        public Type HandlerType { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// Initialize the attribute with all of the common elements.
        /// </summary>
        /// <param name="tHandler">Setting class definition, <see cref="MessageHandlerAttribute.HandlerType"/>.</param>
        public MessageHandlerAttribute(Type tHandler)
        {
            this.HandlerType = tHandler;
        }
        #endregion
    }
}
