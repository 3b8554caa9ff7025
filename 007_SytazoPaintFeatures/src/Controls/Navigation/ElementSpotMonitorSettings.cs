using System;
using System.ComponentModel;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features.Controls.Navigation
{
    /// <summary>
    /// 吸附到界面上设置
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("暂时不需要这个类，元素暂时只有光标需要拿到")]
    public class ElementSpotMonitorSettings : BoardSettings
    {
    }
}
