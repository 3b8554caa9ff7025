// Stand-in for dotnetCampus.Telescope: the interface its compile-time export files implement.
namespace dotnetCampus.Telescope
{
    public interface ICompileTimeAttributedTypesExporter<TBaseClassOrInterface, TAttribute>
        where TAttribute : System.Attribute
    {
        AttributedTypeMetadata<TBaseClassOrInterface, TAttribute>[] ExportAttributeTypes();
    }
}
