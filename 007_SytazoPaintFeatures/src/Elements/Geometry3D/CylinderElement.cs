/*
 * Cylinder element whose Geometry3DSize is bound two-way, through RadiusHeightToSizeConverter, to
 * the cylinder visual's Radius and Height. Resizing the element therefore changes the cylinder,
 * and changes to the cylinder show up in the size.
 */
using System.Windows.Data;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class CylinderElement : Geometry3DElement<CylinderVisual3D, CylinderSaveInfo>
    {
        public CylinderElement()
        {
            // Turns off Z resizing on the viewport; only the two values Radius and Height feed the
            // size.
            Viewport3D.IsZResizingEnabled = false;
            SetBinding(Geometry3DSizeProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding("Radius")
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay
                    },
                    new Binding("Height")
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay
                    }
                },
                Mode = BindingMode.TwoWay,
                Converter = new RadiusHeightToSizeConverter()
            });
        }
    }
}
