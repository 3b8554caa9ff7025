/*
 * Extension that carries a page-placeholder description on an element and moves it between the
 * element and its save info. Saving copies Placeholder into the save info's extensions, and
 * loading takes the first matching entry back. IsMatch lets storage tell whether a saved element
 * carries a placeholder; attaching and detaching do nothing.
 */
using Sytazo.Paint.Features.Storage.Extensions;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using System.Linq;

namespace Sytazo.Paint.Features.Elements.Texts
{
    /// <summary>
    /// 页面元素扩展，Word转PPT后从Xaml获取的占位符信息模型。
    /// </summary>
    public class ElementPlaceholderExtension : IExtension<Element>, IMatchExtension
    {
        /// <summary>
        /// 文本框占位符类型。
        /// </summary>
        public ElementPlaceholderSaveInfo Placeholder { get; set; }

        /// <summary>
        /// 将扩展功能绑定到宿主对象上，对象添加扩展后触发函数。
        /// </summary>
        /// <param name="owner">扩展所属的宿主对象。</param>
        public void Attached(Element owner)
        {
        }

        /// <summary>
        /// 从元素解除绑定，元素删除扩展后触发函数。
        /// </summary>
        /// <param name="owner">扩展的宿主对象。</param>
        public void Detached(Element owner)
        {
        }

        /// <summary>
        /// 从扩展信息类中获取的元素信息，并赋值给saveInfo。
        /// </summary>
        /// <param name="saveInfo">要保存的元素信息对象。</param>
        public void GetSaveInfo(ref ElementSaveInfo saveInfo)
        {
            if (Placeholder != null)
            {
                // Nothing is written when no placeholder is set, so a later reload yields null.
                saveInfo.Extensions.Add(Placeholder);
            }
        }

        /// <summary>
        /// 给扩展信息类传入元素信息。
        /// </summary>
        /// <param name="saveInfo">元素信息对象。</param>
        public void SetSaveInfo(ElementSaveInfo saveInfo)
        {
            // Takes the first placeholder entry, or null when there is none, which clears any
            // earlier value.
            Placeholder = saveInfo.Extensions.OfType<ElementPlaceholderSaveInfo>().FirstOrDefault();
        }

        public bool IsMatch(SaveInfo saveInfo)
        {
            return (saveInfo.GetExtension<ElementPlaceholderSaveInfo>() != null);
        }
    }
}
