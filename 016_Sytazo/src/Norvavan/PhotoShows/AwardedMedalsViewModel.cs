using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Windows.Threading;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 每张照片获得的勋章
    /// </summary>
    internal class AwardedMedalsViewModel
    {
        private readonly Dictionary<string, ObservableCollection<MedalInfo>> _medals = new Dictionary<string, ObservableCollection<MedalInfo>>();

        /// <summary>
        /// 照片数
        /// </summary>
        public int Count => _medals.Count;

        /// <summary>
        /// 照片的勋章；未知的照片得到空集合
        /// </summary>
        public ObservableCollection<MedalInfo> this[string photoId] =>
            _medals.TryGetValue(photoId, out var medals) ? medals : new ObservableCollection<MedalInfo>();

        public async Task ClearAsync()
        {
            await Application.Current.Dispatcher.ResumeForegroundAsync();
            _medals.Clear();
        }

        public async Task FillAsync(IEnumerable<string> photoIds)
        {
            await Application.Current.Dispatcher.ResumeForegroundAsync();
            foreach (var photoId in photoIds)
            {
                if (!_medals.ContainsKey(photoId))
                {
                    _medals[photoId] = new ObservableCollection<MedalInfo>();
                }
            }
        }

        /// <summary>
        /// 用手机发来的勋章替换照片现有的勋章
        /// </summary>
        public async Task UpdateAsync(string photoId, IEnumerable<MedalInfo> medals)
        {
            await Application.Current.Dispatcher.ResumeForegroundAsync();
            if (!_medals.TryGetValue(photoId, out var collection))
            {
                collection = new ObservableCollection<MedalInfo>();
                _medals[photoId] = collection;
            }

            collection.Clear();
            foreach (var medal in medals ?? new List<MedalInfo>())
            {
                collection.Add(medal);
            }
        }
    }
}
