using System;
using System.Windows;
using System.Collections.Generic;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.Mathematics;
using Standard = Sytazo.Storage.Standard;

// ReSharper disable once CheckNamespace

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 图片存储信息
    /// </summary>
    [SaveInfoContract("Picture", Description = "图片")]
    public class PictureSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// 图片资源
        /// </summary>
        [SaveInfoMember("Source", IsRequired =true,Description = "路径")]
        public Uri Source { get; set; }
        /// <summary>
        /// 图片名称
        /// </summary>
        [SaveInfoMember("PictureName", DefaultValue = "", Description = "名称")]
        public string PictureName { get; set; }
        /// <summary>
        /// 不透明度
        /// </summary>
        [SaveInfoMember("Alpha",DefaultValue =1, Description = "不透明度")]
        public double Alpha { get; set; }
        /// <summary>
        /// 亮度
        /// </summary>
        [SaveInfoMember("Bright", IsRuntime = true, DefaultValue = 0.5, Description = "亮度")]
        public double Bright { get; set; }
        /// <summary>
        /// 对比度
        /// </summary>
        [SaveInfoMember("Contrast", IsRuntime = true, DefaultValue = 0.5, Description = "对比度")]
        public double Contrast { get; set; }
        /// <summary>
        /// 饱和度
        /// </summary>
        [SaveInfoMember("Saturation", IsRuntime = true, DefaultValue = 0.5, Description = "亮度")]
        public double Saturation { get; set; }
        /// <summary>
        /// 图片显示的区域，为图片的区域和WritingElement叠加的区域
        /// </summary>
        [SaveInfoMember("DisplayRegion", Description = "显示区域")]
        public Region ViewBoxRect { get; set; }
        /// <summary>
        /// 图片样式
        /// </summary>
        [SaveInfoMember("Style",Description = "样式")]
        public PictureStyleSaveInfo Style { get; set; }
        /// <summary>
        /// 图片meta信息
        /// </summary>
        [SaveInfoMember("MetaData",Description = "图片元数据")]
        public PictureMetaData MetaData { get; set; }
    }
    

    /// <summary>
    /// 图片中的样式使用
    /// </summary>
    [SaveInfoContract("PictureStyle", Description = "图片样式")]
    public class PictureStyleSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 相框预设类型
        /// </summary>
        [SaveInfoMember("StyleType", Description = "以前的相框预设类型；兼容处理，需保留")]
        public PictureStyleType OldPicturePresetStyle { get; set; }

        /// <summary>
        /// 相框预设类型
        /// </summary>
        [SaveInfoMember("PicturePresetStyle", Description = "相框预设类型")]
        public string PicturePresetStyle { get; set; }
        /// <summary>
        /// 图片边框样式
        /// </summary>
        [SaveInfoMember("PictureRahmenStyle", Description = "图片边框样式数据")]
        public PictureRahmenStyleSaveInfo PictureRahmenStyle { get; set; }

        /// <summary>
        /// 特效
        /// </summary>
        [ComplexSaveInfo]
        [SaveInfoMember("Effects", Description = "特效")]
        public IList<EffectSaveInfo> Effects { get; set; }
        
    }

    /// <summary>
    /// 图片的边框属性，记录着图片的边框样式相对应的数据属性
    /// </summary>
    [SaveInfoContract("PictureRahmenStyle", Description = "图片的边框属性")]
    public class PictureRahmenStyleSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 图片边框类型，具体查看pictureRahmenStyle.xaml，取值argle：图片边框的总称，angle_thin_left
        /// </summary>
        [SaveInfoMember("RahmenStyle", Description = "边框类型")]
        public string RahmenStyle { get; set; }
        /// <summary>
        /// 线性边框的宽度
        /// </summary>
        [SaveInfoMember("LineRahmenThickness", Description = "线性边框的宽度")]
        [DoubleRangeChecker(Minimum = 0, Maximun = double.MaxValue)]
        public double? LineRahmenThickness { get; set; }
        /// <summary>
        /// 线性边框的画刷颜色
        /// </summary>
        [SaveInfoMember("LineRahmenBrush", Description = "线性边框的画刷")]
        public Standard.Brush LineRahmenBrush { get; set; }
        /// <summary>
        /// 图片边框的宽度索引值
        /// </summary>
        [SaveInfoMember("ImageRahmenWidthIndex", Description = "图片边框的宽度索引值")]
        public int? ImageRahmenWidthIndex { get; set; }
    }

    /// <summary>
    /// 图片的元数据
    /// </summary>
    [SaveInfoContract("PictureMetaData", Description = "图片的元数据")]
    public class PictureMetaData : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 图片原始大小
        /// </summary>
        [SaveInfoMember("PictureSize", Description = "图片的原始宽高")]
        public Size PictureSize { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        [SaveInfoMember("FileSize", Description = "文件大小（字节）")]
        public long FileSize { get; set; }
    }
}
