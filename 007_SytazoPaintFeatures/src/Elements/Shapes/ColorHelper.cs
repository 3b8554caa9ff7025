/*
 * Tests fill color strings by exact, case-sensitive equality against fixed eight-digit ARGB
 * strings.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    public static class ColorHelper
    {
        private static string WhiteColor = "#FFFFFFFF";
        private static string NoColor = "#00FFFFFF";

        /// <summary>
        /// 判断颜色是否为白色（默认#FFFFFF）
        /// </summary>
        /// <param name="colorString"></param>
        /// <returns></returns>
        public static bool IsWhiteColor(string colorString)
        {
            // Only "#FFFFFFFF" matches; "#FFFFFF" or lowercase forms return false.
            if (colorString == WhiteColor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否为不填充
        /// </summary>
        /// <param name="colorString"></param>
        /// <returns></returns>
        public static bool IsNoColor(string colorString)
        {
            // True only for "#00FFFFFF", fully transparent white; other transparent values such as
            // "#00000000" return false.
            if (colorString == NoColor)
            {
                return true;
            }

            return false;
        }
    }
}
