/*
 * Turns a captured StackTrace into grouping data: the full text of the frame names, a method
 * digest naming the key frames, and a stack digest that adds a short hash of the whole stack.
 * These are returned in a StackTraceInfo, whose setters are internal so only this assembly fills
 * them.
 */
using System.Diagnostics;
using System.Linq;

namespace Sytazo.DotNet.DataCollection.Utils
{
    public class StackTraceHelper
    {
        /// <summary>
        /// 创建堆栈信息
        /// </summary>
        /// <param name="stackTrace"></param>
        /// <returns></returns>
        public static StackTraceInfo CreateStackTraceInfo(StackTrace stackTrace)
        {
            string? sytazoMethod = string.Empty;
            string? nonSytazoMethod = string.Empty;
            // GetFrames may return null, which becomes an empty array. The lambda writes to the
            // two captured locals while ToArray enumerates, so their values are final only after
            // the array exists.
            string[] stackLines = stackTrace.GetFrames()
                                     ?.Select(x =>
                                     {
                                         // If a frame's method has no declaring type, the name
                                         // starts with a dot, e.g. ".Run".
                                         string? fullName = x.GetMethod().DeclaringType?.FullName + "." +
                                                            x.GetMethod().Name;
                                         // Records the first frame whose full name starts with
                                         // Sytazo, unless the method name ends in Main.
                                         if (string.IsNullOrWhiteSpace(sytazoMethod) &&
                                             fullName.StartsWith("Sytazo") && !fullName.EndsWith("Main"))
                                         {
                                             sytazoMethod = x.GetMethod().DeclaringType?.Name + "." +
                                                          x.GetMethod().Name;
                                         }

                                         // The name of the first frame is kept only while no
                                         // Sytazo frame has been found. Once one is found, this
                                         // branch no longer runs.
                                         if (string.IsNullOrWhiteSpace(sytazoMethod) &&
                                             string.IsNullOrWhiteSpace(nonSytazoMethod))
                                         {
                                             // The net effect is that nonSytazoMethod holds the
                                             // short name of the very first frame when that frame
                                             // is not a qualifying Sytazo frame, and stays empty
                                             // otherwise.
                                             nonSytazoMethod = x.GetMethod().DeclaringType?.Name + "." +
                                                             x.GetMethod().Name;
                                         }

                                         return fullName;
                                     }).ToArray()
                                 ?? new string[0];

            string stackTraceString = string.Join("\r\n", stackLines);
            // Used when there are no frames; methodDigest then stays empty.
            string stackDigest = "EMPTY_FRAME";
            string? methodDigest = string.Empty;
            if (stackLines.Any())
            {
                string? digest = LogDataHelper.ComputeSha256Hash(stackTraceString);
                var digestList = new System.Collections.Generic.List<string>();
                if (!string.IsNullOrWhiteSpace(sytazoMethod))
                {
                    digestList.Add(sytazoMethod);
                }

                // For example, frames App.Ui.Form.Click then Sytazo.Core.Log.Write give
                // methodDigest "Log.Write+Form.Click". A short name equal to the one already added
                // is not added twice.
                if (!string.IsNullOrWhiteSpace(nonSytazoMethod) && nonSytazoMethod != sytazoMethod)
                {
                    digestList.Add(nonSytazoMethod);
                }

                methodDigest = string.Join("+", digestList);
                // The hash covers every frame's full name, so call paths that differ below the key
                // frames share methodDigest but get different stackDigest values.
                digestList.Add(digest.SubstringSafe(0, 6));
                stackDigest = string.Join("+", digestList);
            }

            return new StackTraceInfo
            {
                StackDigest = stackDigest,
                Stack = stackTraceString,
                SytazoMethod = sytazoMethod,
                NonSytazoMethod = nonSytazoMethod,
                MethodDigest = methodDigest
            };
        }
    }

    public class StackTraceInfo
    {
        public string StackDigest { get; internal set; } = string.Empty;
        public string? Stack { get; internal set; } = string.Empty;
        public string? SytazoMethod { get; internal set; } = string.Empty;
        public string? NonSytazoMethod { get; internal set; } = string.Empty;
        public string? MethodDigest { get; internal set; } = string.Empty;
    }
}
