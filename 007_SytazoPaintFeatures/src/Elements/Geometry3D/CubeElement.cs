/*
 * Cube element whose Geometry3DSize is bound two-way directly to the cube visual's Size, with no
 * converter between them.
 */
using System.Windows.Data;
using System.Windows.Media.Media3D;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class CubeElement : Geometry3DElement<CubeVisual3D, CubeSaveInfo>
    {
        public CubeElement()
        {
            SetBinding(Geometry3DSizeProperty, new Binding("Size")
            {
                Source = Geometry3D,
                Mode = BindingMode.TwoWay
            });
        }

    }
}
