/*
 * Save record for road ink. It derives directly from the element record and stores required stylus
 * points and a required stroke type instead of the common ink fields.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Inks.Storage
{
    [SaveInfoContract("RoadInk", Description = "图案笔")]
    public class RoadInkSaveInfo : ElementSaveInfo
    {
        [SaveInfoMember("Points", IsRequired = true)]
        public StylusPointArray Points { get; set; }
        
        [SaveInfoMember("StrokeType", IsRequired = true, Description = "笔迹类型")]
        public InkType StrokeType { get; set; }
    }
}
