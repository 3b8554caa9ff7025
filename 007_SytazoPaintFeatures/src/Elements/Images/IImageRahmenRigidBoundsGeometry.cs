/*
 * Internal contract that turns a Rahmen info and a bounds rectangle into the WPF Geometry of its
 * rigid bounding region.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images
{
    internal interface IImageRahmenRigidBoundsGeometry
    {
        /// <summary>
        /// 获取 Rahmen 刚性的包围盒
        /// </summary>
        Geometry GetRigidBoundsGeometry(ImageRahmenInfo rahmenInfo, Rect bounds);
    }
}
