// Stand-in for dotnetCampus.Telescope: one exported type with its attribute and factory.
using System;

namespace dotnetCampus.Telescope
{
    public class AttributedTypeMetadata<TBaseClassOrInterface, TAttribute>
        where TAttribute : Attribute
    {
        public AttributedTypeMetadata(Type realType, TAttribute attribute, Func<TBaseClassOrInterface> creator)
        {
            RealType = realType;
            Attribute = attribute;
            Creator = creator;
        }

        public Type RealType { get; }

        public TAttribute Attribute { get; }

        public Func<TBaseClassOrInterface> Creator { get; }
    }
}
