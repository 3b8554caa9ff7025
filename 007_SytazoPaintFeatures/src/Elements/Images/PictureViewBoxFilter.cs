/*
 * Save-info extension for elements that, while attached, copies a picture's stored viewbox region
 * back onto the Picture just before its save info is applied. Its other hooks do nothing.
 */
using Sytazo.Storage;
using Sytazo.Paint.Features.Storage.Extensions;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Images
{
    public class PictureViewBoxFilter : IExtension<Element>,
        IExtensionSavable<ElementSaveInfo>, IMatchExtension,
        IElementSaveInfoFilter
    {
        /// <summary>
        /// Set by Attached and cleared by Detached; BeforeSetElementSaveInfo does nothing while
        /// this is false.
        /// </summary>
        private bool _isAttached;

        public void Attached(Element owner)
        {
            _isAttached = true;
        }

        public void Detached(Element owner)
        {
            _isAttached = false;
        }

        public bool IsMatch(SaveInfo saveInfo)
        {
            return saveInfo is PictureSaveInfo;
        }

        /// <summary>
        /// Acts only when the extension is attached, the info is a PictureSaveInfo, the element is
        /// a Picture and IsViewboxEnabled is true. ViewBoxRect then sets ClippingShape and Viewbox
        /// through SetViewBoxRectByRegion, where a null or unsupported region changes nothing.
        /// </summary>
        public void BeforeSetElementSaveInfo(Element element, ref ElementSaveInfo saveInfo)
        {
            if (!_isAttached) return;

            var pictureSaveInfo = saveInfo as PictureSaveInfo;
            if (pictureSaveInfo == null) return;

            if (element is Picture picture)
            {
                if (picture.IsViewboxEnabled)
                {
                    picture.SetViewBoxRectByRegion(pictureSaveInfo.ViewBoxRect);
                }
            }
        }

        public void BeforeGetElementSaveInfo(Element element)
        {

        }

        public void AfterSetElementSaveInfo(Element element, ElementSaveInfo saveInfo)
        {

        }

        public void AfterGetElementSaveInfo(Element element, ref ElementSaveInfo saveInfo)
        {

        }

        public void GetSaveInfo(ref ElementSaveInfo saveInfo)
        {
        }

        public void SetSaveInfo(ElementSaveInfo saveInfo)
        {
        }
    }
}
