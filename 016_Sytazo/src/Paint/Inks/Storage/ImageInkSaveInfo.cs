/*
 * Save record for image-pattern ink. It derives from the base element record rather than
 * InkSaveInfo, so it stores its own required points and image source plus a scale that is not
 * marked required.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Inks.Storage
{
    [SaveInfoContract("ImageInk", Description = "图案笔")]
    public class ImageInkSaveInfo : ElementSaveInfo
    {
        [SaveInfoMember("Points", IsRequired = true)]
        public StylusPointArray Points { get; set; }
        
        [SaveInfoMember("Source", IsRequired = true, Description = "笔迹图片资源路径")]
        public Uri Source { get; set; }
        
        [SaveInfoMember("Scale", Description = "笔迹图片的缩放笔")]
        public double Scale { get; set; }
    }
}
