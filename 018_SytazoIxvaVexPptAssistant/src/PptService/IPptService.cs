using System.Windows;
using System.Windows.Media;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// The assistant attached to one running PowerPoint or WPS application.
    /// </summary>
    internal interface IPptService
    {
        bool IsDisposed { get; }

        /// <summary>
        /// True once the application has no open presentation left.
        /// </summary>
        bool IsEmptyService { get; }

        PowerPointType PowerPointType { get; }

        void Initialize();

        void Dispose();

        PowerPointInfo GetPowerPointInfo();

        void PreviousPage();

        void NextPage();

        void GotoSlide(int index);

        void GotoSelectMode();

        void GotoPenMode(Color? penColor);

        void GotoEraserMode();

        Task ExitAsync();

        void Share();

        void UpdateSlideViewModelInfoAsync(bool isUpdateThumbnails);

        void SetCurrentSlideShowWindowForeground();

        Task ShowPerceptionResult(Point? relativePoint);
    }
}
