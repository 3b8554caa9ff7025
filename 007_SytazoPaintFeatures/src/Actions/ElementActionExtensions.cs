/*
 * Exposes an element's clone permission as a get/set extension pair; both read or write the
 * CanClone flag on the object returned by the element's GetActionExtension.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Actions
{
    public static class ElementActionExtensions
    {
        /// <summary>检查元素是否能被克隆</summary>
        public static bool GetCanClone([NotNull] this Element element) // Note：意图上这是一个扩展信息而不是基础设施层应该关注的东西。
            => element.GetActionExtension().CanClone;

        /// <summary>设置元素是否能被克隆</summary>
        public static void SetCanClone([NotNull] this Element element, bool value)
            => element.GetActionExtension().CanClone = value;
    }
}
