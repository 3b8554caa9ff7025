/*
 * Save record for beautified ink that adds two flags to the common ink fields: whether this
 * piece's first point starts the writing and whether its last point ends it.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Inks.Storage;

[SaveInfoContract("BeautifiedInk", Description = "美化笔")]
public class BeautifiedInkSaveInfo : InkSaveInfo
{
    /// <summary>
    /// 该笔迹的第一个点是否是书写的第一个点。
    /// </summary>
    [SaveInfoMember("HasStartPoint", Description = "该笔迹的第一个点是否是书写的第一个点。")]
    public bool HasStartPoint { get; set; }
    
    /// <summary>
    /// 该笔迹的最后一个点是否是书写的最后一个点。
    /// </summary>
    [SaveInfoMember("HasEndPoint", Description = "该笔迹的最后一个点是否是书写的最后一个点。")]
    public bool HasEndPoint { get; set; }
}
