/*
 * Null-object ICustomShapeBuilder: it reports no saved shape as custom, and Build returns null.
 */
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 一个空的普通图形建造者类
    /// </summary>
    public class EmptyCustomShapeBuilder : ICustomShapeBuilder
    {
        public bool IsCustomShape(ShapeSaveInfo shapeSaveInfo)
        {
            return false;
        }

        public ICustomShape Build(ShapeSaveInfo shapeSaveInfo)
        {
            return null;
        }
    }
}
