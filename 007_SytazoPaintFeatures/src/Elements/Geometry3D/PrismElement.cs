/*
 * Prism element whose Geometry3DSize is bound two-way, through RadiusHeightToSizeConverter, to the
 * prism visual's Radius and Height dependency properties. Saving and loading add the prism's side
 * count to the fields that the base class handles.
 */
using System.Windows;
using System.Windows.Data;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class PrismElement : Geometry3DElement<PrismVisual3D, PrismSaveInfo>
    {
        public PrismElement()
        {
            // Turns off Z resizing on the viewport; only radius and height feed the size.
            Viewport3D.IsZResizingEnabled = false;
            SetBinding(Geometry3DSizeProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding
                    {
                        // Both paths use the dependency property identifiers instead of property
                        // name strings.
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath(PrismVisual3D.RadiusProperty)
                    },
                    new Binding
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath(PrismVisual3D.HeightProperty)
                    }
                },
                Mode = BindingMode.TwoWay,
                Converter = new RadiusHeightToSizeConverter()
            });
        }

        public override void SetSaveInfo(PrismSaveInfo saveInfo)
        {
            // Base values are applied first, then the side count is taken from the same save info.
            base.SetSaveInfo(saveInfo);
            Geometry3D.SideCount = saveInfo.SideCount;
        }

        public override PrismSaveInfo GetSaveInfo()
        {
            PrismSaveInfo saveInfo = base.GetSaveInfo();
            // The side count is added to the save info that the base class built.
            saveInfo.SideCount = Geometry3D.SideCount;
            return saveInfo;
        }
    }
}
