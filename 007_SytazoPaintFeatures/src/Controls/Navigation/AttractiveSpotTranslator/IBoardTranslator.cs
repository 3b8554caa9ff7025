/*
 * Internal contract for asynchronously shifting the canvas by a vector offset; callers await the
 * returned task.
 */
using System.Threading.Tasks;
using System.Windows;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    internal interface IBoardTranslator
    {
        /// <summary>
        /// 执行滚动
        /// </summary>
        /// <param name="offset">画布的偏移量</param>
        Task Translate(Vector offset);
    }
}
