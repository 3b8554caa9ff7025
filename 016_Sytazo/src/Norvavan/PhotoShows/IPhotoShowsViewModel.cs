/*
 * Contract for the photo shows view model. It exposes a board proxy, the current photo ids, a flag
 * for continuous operations, and ICommand members for window state, inserting photos, undo,
 * clearing annotations, navigation, enlarging, zoom and rotation.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Norvavan.PhotoShows
{
    public interface IPhotoShowsViewModel
    {
        /// <summary>
        /// This is the only settable member, so code outside the view model can switch the flag.
        /// </summary>
        bool IsReceivingContinuasOperation { get; set; }

        /// <summary>
        /// Several commands have a proxy method of matching name, such as UndoCommand and UndoAsync
        /// or GotoNextCommand and GotoNextPhotoAsync.
        /// </summary>
        IPhotoShowsBoardProxy Board { get; }

        /// <summary>
        /// Read-only view of the ids; adding photos goes through the board proxy's AddPhotosAsync.
        /// </summary>
        IReadOnlyList<string> PhotoIds { get; }

        /// <summary>
        /// 关闭技术示教演示的命令
        /// </summary>
        ICommand ClosePhotoShows { get; }

        /// <summary>
        /// 最小化该窗口的命令
        /// </summary>
        ICommand MinimizePhotoShows { get; }

        /// <summary>
        /// 最大化该窗口的命令
        /// </summary>
        ICommand MaximizePhotoShows { get; }

        /// <summary>
        /// 导出Photo到EasiNote的命令
        /// </summary>
        ICommand InsertPhotosToENCommand { get; }

        ICommand UndoCommand { get; }

        ICommand ClearAnnotationsCommand { get; }

        ICommand GotoPreviousCommand { get; }

        ICommand GotoNextCommand { get; }

        /// <summary>
        /// 关闭放大显示图片
        /// </summary>
        ICommand ExitEnlargePhotoCommand { get; }

        ICommand EnlargePhotoCommand { get; }

        /// <summary>
        /// 放大
        /// </summary>
        ICommand PhotoZoomInCommand { get; }

        /// <summary>
        /// 缩小
        /// </summary>
        ICommand PhotoZoomOutCommand { get; }

        /// <summary>
        /// 旋转
        /// </summary>
        ICommand PhotoRotateCommand { get; }
    }
}
