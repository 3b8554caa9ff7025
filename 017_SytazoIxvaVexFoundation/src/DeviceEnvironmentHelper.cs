/*
 * Decides whether the app runs in an inner or test environment. It reads the IsInnerEnv setting
 * and matches the education cloud host against a test host pattern. Each answer is cached in a
 * nullable static once it is known.
 */
using System;
using System.Text.RegularExpressions;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.SIA;
using Sytazo.IxvaVex.Foundation;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
///  设备环境帮助类
/// </summary>
internal class DeviceEnvironmentHelper
{
    private static bool? _isTestModeMachine;
    private static bool? _isTestWebEnvironment;

    /// <summary>
    ///  是否测试机器
    /// </summary>
    public static bool IsInnerEnvironment()
    {
        if (_isTestModeMachine != null)
        {
            return _isTestModeMachine.Value;
        }

        try
        {
            var isInner = AppConfigurator.Default["IsInnerEnv"] ?? "";
            if (string.Equals(isInner, "true", StringComparison.OrdinalIgnoreCase))
            {
                _isTestModeMachine = true;
                return true;
            }

            if (string.Equals(isInner, "false", StringComparison.OrdinalIgnoreCase))
            {
                _isTestModeMachine = false;
                return false;
            }

            // Any value other than true or false, including a missing key, leaves the cache unset.
            // The call returns false, and the setting is read again on the next call.
            return _isTestModeMachine ?? false;
        }
        catch (Exception e)
        {
            Log.Error(e);
            return false;
        }
    }

    /// <summary>
    ///  是否测试服务环境
    /// </summary>
    public static bool IsTestWebEnvironment()
    {
        if (_isTestWebEnvironment != null)
        {
            return _isTestWebEnvironment.Value;
        }

        try
        {
            // The pattern may match anywhere in the host string and has a one-second timeout. A
            // timeout or other exception is logged and returns false without caching, so the next
            // call tries again.
            _isTestWebEnvironment = Regex.IsMatch(CustomText.EduHost, @"edu\d*(-dev)?\.test\d*\.vendor\.example",
                RegexOptions.ExplicitCapture, TimeSpan.FromSeconds(1));
            return _isTestWebEnvironment.Value;
        }
        catch (Exception e)
        {
            Log.Error(e);
            return false;
        }
    }

    public static bool IsInnerOrTestEnvironment()
    {
        // The or short-circuits, so the host is checked only when the inner flag is not true.
        return IsInnerEnvironment() || IsTestWebEnvironment();
    }
}
