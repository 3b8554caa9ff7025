/*
 * Gives a log tracer tagged with the Ink name, built on first use, and a Trace helper that
 * prefixes the time and the calling member. Because of the Conditional attribute, the compiler
 * drops calls to Trace unless that symbol is defined.
 */
using Sytazo.Diagnostics.Trace;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Sytazo.Paint.Inks
{
    internal static class InkTracer
    {
        private static readonly Lazy<ILogTracer> _logTracer = new (() =>
            Tracer.BuildLogTracer(InkTag));

        public static ILogTracer LogTracer => _logTracer.Value;

        public const string InkTag = nameof(Ink);

        [Conditional("DEBUG_取消注释这句话调试笔迹")]
        public static void Trace(string record = "", [CallerMemberName] string name = "")
        {
            // 添加日期方便查看
            var content = $"{DateTime.Now:hh:mm:ss} [{name}] {record}";
            LogTracer.Debug(content);
        }
    }
}
