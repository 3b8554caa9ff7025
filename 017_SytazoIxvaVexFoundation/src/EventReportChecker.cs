/*
 * Checks event property names in debug runs and raises on the first key that is blank, has leading
 * or trailing whitespace, or does not fit the lowercase underscore form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Sytazo.ComponentModel;
using Sytazo.IO;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
/// 事件上报检测器
/// </summary>
internal class EventReportChecker
{
    /// <summary>
    /// 检测上报事件属性参数
    /// </summary>
    /// <param name="properties"></param>
    /// <returns></returns>
    public static bool CheckIsAnyInvalidPropertyName(IDictionary<string, object> properties)
    {
        foreach (var propertyName in properties.Keys)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                Throw("属性名不可以为空");
                // Throw always raises, so this method returns normally only with true.
                return false;
            }

            if (propertyName.Trim().Length != propertyName.Length)
            {
                Throw(propertyName + " 属性名前后不能有空格");
                return false;
            }

            // A name needs a lowercase first letter, an inner underscore, a final letter or digit
            // and at least five characters. For example "page_id" passes, while "pageid",
            // "Page_id" and "page_" fail.
            if (!Regex.IsMatch(propertyName, @"^[a-z][_a-z0-9]+_[_a-z0-9]+[a-z0-9]$"))
            {
                Throw(propertyName + " 属性名必须只由小写字母，下划线，数字构成，且至少有两个单词。英文名和中文含义必须严格对应。");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 抛出异常
    /// </summary>
    /// <param name="message">异常信息</param>
    private static void Throw(string message)
    {
        // Logs the message with the current stack and breaks into an attached debugger before
        // throwing.
        Log.Warn(message + " \n " + new StackTrace());
        if (Debugger.IsAttached)
        {
            Debugger.Break();
        }

        throw new InvalidOperationException(message);
    }
}
