using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 镜像信息
    /// </summary>
    [SaveInfoContract("Mirror", Description = "镜像信息")]
    public class MirrorSaveInfo : EffectSaveInfo
    {
    }
}
