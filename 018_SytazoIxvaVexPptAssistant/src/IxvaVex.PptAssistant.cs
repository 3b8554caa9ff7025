/*
 * Persists whether the guide has run and which guide version it showed, through the inherited
 * Configuration store; unset keys read as false and 1.
 */
using Sytazo.Configurations;

namespace Sytazo.IxvaVex.PptAssistant;

internal class GuideConfiguration : Configuration
{
    /// <summary>
    /// 引导是否已执行过
    /// </summary>
    internal bool GuideExecuted
    {
        get
        {
            return GetBoolean(nameof(GuideExecuted)) ?? false;
        }
        set
        {
            SetValue(value, nameof(GuideExecuted));
        }
    }
    /// <summary>
    /// 引导页版本号
    /// </summary>
    internal int GuideVersion
    {
        get
        {
            return GetInt32(nameof(GuideVersion)) ?? 1;
        }
        set
        {
            SetValue(value, nameof(GuideVersion));
        }
    }
}
