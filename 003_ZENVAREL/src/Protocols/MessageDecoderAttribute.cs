/*
 * Defines an attribute, allowed once per class and not inherited by subclasses, that adds no state
 * beyond CreatableAttribute.
 */
using System;

namespace ZENVAREL.Protocols
{
    [AttributeUsage( AttributeTargets.Class, AllowMultiple = false, Inherited = false )]
    public class MessageDecoderAttribute : ZENVAREL.SerialEngine.Industry.CreatableAttribute
    {
        /// <summary>
        /// Passes the id and name unchanged to the base constructor.
        /// </summary>
        public MessageDecoderAttribute( string strId, string strName )
            : base( strId, strName )
        { }
    }
}
