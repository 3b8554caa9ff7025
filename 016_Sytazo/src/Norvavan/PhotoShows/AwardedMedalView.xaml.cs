/*
 * Medal view whose lookup maps a medal type such as 3 to the resource keyed
 * Image.PhotoShows.AwardedMedal.3 through TryFindResource, which searches upward from this
 * element; a missing resource or one that is not a BitmapImage gives null.
 */
using Sytazo.Windows.Media.Imaging;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 获奖勋章的用户视图
    /// </summary>
    public partial class AwardedMedalView
    {
        public AwardedMedalView()
        {
            InitializeComponent();
        }

        // 勋章类型转换为图片选中源
        private System.Windows.Media.ImageSource ConvertMedalTypeToImage(int medalType)
        {
            // 格式为 Image.PhotoShows.AwardedMedal.一张规定好的图片
            if (TryFindResource($"Image.PhotoShows.AwardedMedal.{medalType}") is System.Windows.Media.Imaging.BitmapImage image)
            {
                return image;
            }

            return null;
        }
    }
}
