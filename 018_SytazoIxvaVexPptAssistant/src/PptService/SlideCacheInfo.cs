/*
 * Holds one presentation's slide count, fixed at construction, plus a concurrent map from int keys
 * to strings that several threads can fill at once.
 */
using System.Collections.Concurrent;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    internal class SlideCacheInfo
    {
        public SlideCacheInfo(int slideCount)
        {
            SlideCount = slideCount;
            SlideScreenshots = new ConcurrentDictionary<int, string>();
        }

        public int SlideCount { get; }
        
        public ConcurrentDictionary<int, string> SlideScreenshots { get; }
    }
}
