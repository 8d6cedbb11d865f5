using System;

namespace ZENVAREL.Factory
{
    /// <summary>
    /// A type found by ImplementationSearchEngine, with the attribute it carries.
    /// </summary>
    public class Implementation<TInterface, TAttribute> where TAttribute : Attribute
    {
        public Implementation(Type Implementer, TAttribute Attributes)
        {
            this.Implementer = Implementer;
            this.Attributes = Attributes;
        }

        public Type Implementer { get; }

        public TAttribute Attributes { get; }
    }
}
