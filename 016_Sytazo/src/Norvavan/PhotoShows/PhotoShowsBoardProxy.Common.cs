/*
 * Drives a board of slides for a photo show: slide 0 is a grid holding one PhotoShowElement
 * thumbnail per photo, and each later slide holds one photo's main element. Public async methods
 * return a default when no Board is set. Otherwise they switch to the board's dispatcher thread
 * before touching slides, modes, ink settings or undo history. AddPhotosAsync builds slides from
 * photo ids and stores each photo's file task in _currentPhotos, which GetToInsertPhotosAsync
 * later awaits. Board event handlers keep the grid layout, current index, single-photo flag and
 * back-navigation flag in step with size and slide changes, while zoom, rotate, navigation and
 * annotation calls act on the current slide.
 */
using Sytazo.Norvavan.PhotoShows.Messages;
using Sytazo.Escort;
using Sytazo.Paint.Framework;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Threading;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Sytazo.Composition;
using Sytazo.Documents;
using Sytazo.Paint.Framework.Modes;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;
using FlexibleImage = Sytazo.Windows.Media.FlexibleImage;
using BitmapRenderingMode = Sytazo.Windows.Media.BitmapRenderingMode;

namespace Sytazo.Norvavan.PhotoShows
{
    class PhotoShowsBoardProxy : BindableObject, IPhotoShowsBoardProxy
    {

        #region Board 以及模式属性等基本操作

        /// <summary>
        /// Photo id paired with a task that yields the photo's local file, or null when the file is
        /// missing or the download failed. The list keeps the order the ids were given.
        /// AddPhotosAsync replaces it with each new batch, and ClearAsync empties it.
        /// </summary>
        private List<(string photoId, Task<System.IO.FileInfo> fileTask)> _currentPhotos = new();

        private Board _board;

        public Board Board
        {
            get => _board;
            // Moves the SizeChanged and CurrentSlideChanged subscriptions from the old board to
            // the new one, so a detached board no longer updates this proxy. Assigning the same
            // board again does nothing, so handlers are not attached twice.
            set
            {
                if (!Equals(_board, value))
                {
                    if (_board != null)
                    {
                        _board.SizeChanged -= Board_SizeChanged;
                        _board.CurrentSlideChanged -= Board_CurrentSlideChanged;
                    }
                    _board = value;
                    if (value != null)
                    {
                        value.SizeChanged += Board_SizeChanged;
                        value.CurrentSlideChanged += Board_CurrentSlideChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Start/StopAnnotatingAsync read this; while it is null they return without changing the
        /// mode.
        /// </summary>
        public PhotoShowsModes Modes { get; internal set; }

        private bool _isShowingSinglePhoto;

        public bool IsShowingSinglePhoto
        {
            get => _isShowingSinglePhoto;
            set => SetValue(ref _isShowingSinglePhoto, value);
        }

        /// <summary>
        /// Null both with no board and while the grid slide is shown; otherwise it is the current
        /// slide's id, which AddPhoto set to the photo id.
        /// </summary>
        public string CurrentPhotoId
        {
            get
            {
                if (Board == null)
                {
                    return null;
                }
                if (!IsShowingSinglePhoto)
                {
                    return null;
                }
                return Board.CurrentSlide.Id;
            }
        }

        /// <summary>
        /// Set from the current slide's index in Board_CurrentSlideChanged, so 0 means the grid and
        /// the first photo is 1.
        /// </summary>
        private int _currentPhotoUIIndex;
        public int CurrentPhotoUIIndex
        {
            get => _currentPhotoUIIndex;
            set => SetValue(ref _currentPhotoUIIndex, value);
        }

        private int _photoCount;

        public int PhotoCount
        {
            get => _photoCount;
            set => SetValue(ref _photoCount, value);
        }

        private bool _canGoBack;
        /// <summary>
        /// True only on a photo slide when the board has more than two slides (the grid plus at
        /// least two photos). This matches the threshold ExitEnlargePhotoAsync uses to return to
        /// the grid.
        /// </summary>
        public bool CanGoBack
        {
            get => _canGoBack;
            set => SetValue(ref _canGoBack, value);
        }

        private void Board_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var board = (Board)sender;
            var currentSlide = board.CurrentSlide;
            // Slide 0 is taken as the grid slide, so the board must hold at least one slide when
            // its size changes.
            var gridSlide = board.Slides[0];
            var gridElements = gridSlide.Elements;
            //板子尺寸变化时照片在宫格模式也要刷新布局
            if (gridElements.Count <= 0)
            {
                // With no thumbnails there are no photos, so the photo slides are not rescaled
                // either.
                return;
            }
            // SplitToGrid returns one rectangle per element inside the new board size, and element
            // i takes rectangle i.
            var newBounds = PhotoShowsBoardExtensions.SplitToGrid(new Rect(new Point(), e.NewSize), gridElements.Count);
            for (var i = 0; i < gridElements.Count; i++)
            {
                gridElements[i].Bounds = newBounds[i];
            }

            //窗口变化时对照片的主图元进行缩放变换
            for (var i = 1; i < board.Slides.Count; i++)
            {
                var slide = board.Slides[i];
                var mainElement = slide.GetMainElement();
                if (mainElement != null)
                {
                    // The callback refits the main element uniformly in the slide centre and
                    // resets its Transform to identity, so any zoom or pan on every photo slide is
                    // discarded on resize.
                    slide.TransformMainElementWithAllOtherElementsFollowing(mainElement, _ =>
                    {
                        var bounds = slide.GetElementBoundsToFitInCenter(mainElement, Stretch.Uniform);
                        mainElement.Bounds = bounds;
                        mainElement.Transform = Matrix.Identity;
                    });
                    //对当前照片的变换进行通知
                    if (slide == currentSlide)
                    {
                        // Only the visible photo is reported, with an identity transform to match
                        // the reset just applied.
                        var state = PhotoTransformState.FromSlideUnits(slide, mainElement, mainElement.Rotation,
                            Matrix.Identity);
                        Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows.Notify("TransformPhotoFromPhotoShows", new TransformPhotoInfo
                        {
                            Id = slide.Id,
                            Rotation = state.RotationForMessage,
                            Transform = state.TransformForMessage,
                        });
                    }
                }
            }

            foreach (var element in gridElements.OfType<PhotoShowElement>())
            {
                // Thumbnails are redrawn because their bounds changed above.
                element.InvalidateSlideVisual();
            }
        }

        /// <summary>
        /// Snapshot of the board: Annotation while the writing mode is active and Select otherwise,
        /// the ink attributes, the current photo id only in single-photo view, and a transform
        /// state per slide id. Slide ids must be distinct, since ToDictionary throws on a repeated
        /// key.
        /// </summary>
        public async Task<PhotoShowsBoardState> GetAllStatesAsync()
        {
            if (Board == null)
            {
                return new PhotoShowsBoardState();
            }
            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            return new PhotoShowsBoardState(
                Board.Mode is PhotoShowsWritingMode ? BoardState.Annotation : BoardState.Select,
                Board.BoardSettingsToInkAttributes(Board.GetSettings<InkBoardSettings>()),
                IsShowingSinglePhoto ? Board.CurrentSlide.Id : null,
                Board.Slides.ToDictionary(x => x.Id, x => GetPhotoState(x), StringComparer.Ordinal));
        }

        /// <summary>
        /// Slides without a main element, such as the grid, report PhotoTransformState.Identity.
        /// </summary>
        private PhotoTransformState GetPhotoState(Slide slide)
        {
            var mainElement = slide.GetMainElement();
            if (mainElement != null)
            {
                return PhotoTransformState.FromSlideUnits(slide, mainElement, mainElement.Rotation,
                    mainElement.Transform);
            }
            return PhotoTransformState.Identity;
        }

        /// <summary>
        /// Waits for every pending file task and then returns paths with rotations. In single-photo
        /// view only the current photo is returned; otherwise every photo from the last
        /// AddPhotosAsync call is returned in order. A missing or failed file gives a null path,
        /// and a canceled download makes the await throw.
        /// </summary>
        public async Task<IntertingPhotoDetailsInfo> GetToInsertPhotosAsync()
        {
            if (Board == null)
            {
                return new IntertingPhotoDetailsInfo();
            }
            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            // ConfigureAwait(true) resumes on the captured context, the dispatcher thread entered
            // just above, so the board can be read afterwards.
            await Task.WhenAll(_currentPhotos.Select(x => x.fileTask))
                .ConfigureAwait(true);
            if (IsShowingSinglePhoto)
            {
                var mainElement = Board.GetSlideById(CurrentPhotoId).GetMainElement();
                return new()
                {
                    PhotoPaths = new List<(string path, double rotation)>()
                    {
                        (mainElement?.PhotoFile?.FullName, mainElement?.Rotation ?? 0D)
                    }
                };
            }
            return new IntertingPhotoDetailsInfo
            {
                PhotoPaths = _currentPhotos.Select(x => (x.fileTask.Result?.FullName, Board.GetSlideById(x.photoId).GetMainElement()?.Rotation ?? 0D)).ToList()
            };
        }

        private void Board_CurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            if (sender is Board board)
            {
                var index = board.GetSlideIndex(board.CurrentSlide);
                CurrentPhotoUIIndex = index;
                // Index 0 is the grid, so any other slide counts as single-photo view.
                IsShowingSinglePhoto = index != 0;
                CanGoBack = IsShowingSinglePhoto && board.Slides.Count > 2;
                //切换幻灯片时，重置上一页的照片变换
                e.OldValue.TransformMainElementWithAllOtherElementsFollowing(mainElement =>
                {
                    mainElement.Transform = Matrix.Identity;
                });
            }
        }

        /// <summary>
        /// Inserts a slide and a grid thumbnail for each id on top of whatever the board already
        /// holds. _currentPhotos and PhotoCount reflect only this call's ids, and with no ids the
        /// First call below throws.
        /// </summary>
        public async Task AddPhotosAsync(IEnumerable<string> photoIds)
        {
            if (Board == null)
            {
                return;
            }
            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            var currentPhotos = new List<(string, Task<System.IO.FileInfo>)>();
            foreach (var (photoId, photo, fileTask) in EnumeratePhotosByIds(photoIds))
            {
                currentPhotos.Add((photoId, fileTask));
                AddPhoto(photoId, photo, fileTask);
            }
            _currentPhotos = currentPhotos;
            PhotoCount = currentPhotos.Count;

            // The first thumbnail's size sets the out-of-tree rendering size, together with
            // low-quality bitmap rendering, for images drawn on the board.
            var renderingSize = Board.Slides[0].Elements.OfType<PhotoShowElement>().First().Bounds.Size;
            FlexibleImage.SetRenderingMode(Board, BitmapRenderingMode.LowQuality);
            FlexibleImage.SetOutOfTreeSize(Board, renderingSize);
            // A single photo opens straight on the last slide, the one just inserted. Several
            // photos open on the grid at slide 0.
            if (PhotoCount <= 1)
            {
                Board.GoTo(Board.Slides.Count - 1);
            }
            else
            {
                Board.GoTo(0);
            }
        }

        private void AddPhoto(string id, PhotoDetail photoDetail, Task<System.IO.FileInfo> fileTask)
        {
            if (Board == null)
            {
                return;
            }
            //创建幻灯片并添加入道具
            var slide = new Slide();
            // The slide id equals the photo id, which is how GetSlideById and CurrentPhotoId find
            // a photo's slide.
            slide.SetId(id);

            var mainElement = new PhotoShowMainElement(id);

            Board.Insert(slide);
            slide.AddElementToCenter(new[] { mainElement }, false, Stretch.Uniform);

            //相应地宫格模式增加一个图元
            var element2 = new PhotoShowElement(slide);
            Board.Slides[0].AppendElementToGrid(new[] { element2 }, false, Stretch.Fill);
        }

        public async Task ClearAsync()
        {
            // Runs before the Board check, so the list is emptied even when no board is attached.
            _currentPhotos.Clear();
            if (Board == null)
            {
                return;
            }
            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            // Removes every slide, including the grid, and then drops all undo history so nothing
            // can bring the deleted slides or inks back.
            Board.Delete(Board.Slides);
            Board.UndoRedoProvider.ClearAll();
            //注意在应用设置顺序上，由于 PhotoShowsMode 的特殊逻辑，应该放在幻灯片设置及墨迹涂鸦设置之后
            var ink = Board.GetSettings<InkBoardSettings>();
            ink.InkColor = PhotoShowsDefaultSettings.InkColor;
            ink.InkThickness = PhotoShowsDefaultSettings.InkThickness;
            ink.InkScale = 1;
            // Modes are read from the board itself rather than from the Modes property.
            var photoShowsModes = PhotoShowsModes.FromBoard(Board);
            Board.Mode = photoShowsModes.Selection;
            // Forgets the mode remembered for photo slides, so the next photo view does not
            // restore an earlier session's mode.
            photoShowsModes.LastModeInSinglePhotoSlide = null;
        }

        /// <summary>
        /// Undoes one step on the board's undo stack and always returns null.
        /// </summary>
        public async Task<IOperation> UndoAsync()
        {
            if (Board == null)
            {
                return null;
            }
            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            Board.UndoRedoProvider.Undo();
            return null;
        }

        /// <summary>
        /// Removes every Ink element on the current slide as one undoable operation tagged with
        /// operationId. When there is no ink it returns false and records nothing.
        /// </summary>
        public async Task<bool> ClearAnnotationsAsync(string operationId)
        {
            if (Board == null)
            {
                return false;
            }
            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            var slide = Board.CurrentSlide;
            var inks = slide.Elements.OfType<Ink>().ToList();
            if (inks.Count > 0)
            {
                slide.Remove(inks);
                Board.UndoRedoProvider.Insert(new RemoveInksOperation(operationId, slide, inks));
                return true;
            }

            return false;
        }

        public async Task<bool> ExitEnlargePhotoAsync()
        {
            if (Board == null)
            {
                return false;
            }
            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);

            // With only one photo (grid plus one slide) the view stays on that photo and false is
            // returned.
            if (Board.Slides.Count > 2)
            {
                Board.GoTo(0);
                return true;
            }

            return false;
        }

        public async Task EnlargePhotoAsync(string photoId)
        {
            if (Board == null)
            {
                return;
            }
            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            var slide = Board.GetSlideById(photoId);
            if (slide != null)
            {
                // The target photo is reset to its fitted state before it is shown.
                slide.TransformMainElementWithAllOtherElementsFollowing(mainElement =>
                {
                    mainElement.Transform = Matrix.Identity;
                });
                Board.GoTo(slide);
            }
            else
            {
                // An unknown id falls back to the grid.
                Board.GoTo(0);
            }

            // Asks WPF to re-evaluate command CanExecute, since the current slide and flags such
            // as CanGoBack may have changed.
            CommandManager.InvalidateRequerySuggested();
        }

        public async Task<PhotoTransformState> PhotoZoomInAsync()
        {
            if (Board == null)
            {
                return PhotoTransformState.Identity;
            }

            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            if (TryGetMainElement(out var slide, out var mainElement))
            {
                // M11 is the current horizontal scale factor, and the limits helper picks the next
                // larger step from it.
                var scale = PhotoShowsBoardLimits.GetLargerPhotoScale(mainElement.Transform.M11);
                return slide.ScaleElementByTransformInSlideCenterWithBoundsLimits(mainElement, scale);
            }

            return PhotoTransformState.Identity;
        }

        public async Task<PhotoTransformState> PhotoZoomOutAsync()
        {
            if (Board == null)
            {
                return PhotoTransformState.Identity;
            }

            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            if (TryGetMainElement(out var slide, out var mainElement))
            {
                var scale = PhotoShowsBoardLimits.GetSmallerPhotoScale(mainElement.Transform.M11);
                var state = slide.ScaleElementByTransformInSlideCenterWithBoundsLimits(mainElement, scale);
                // When zooming out reaches scale 1, the state is rebuilt from element units with
                // an identity transform in place of the one returned by the scaling call.
                if (scale == 1)
                {
                    return PhotoTransformState.FromElementUnits(slide, mainElement, mainElement.Rotation, Matrix.Identity);
                }

                return state;
            }

            return PhotoTransformState.Identity;
        }


        public async Task<PhotoTransformState> PhotoRotateAsync()
        {
            if (Board == null)
            {
                return PhotoTransformState.Identity;
            }

            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            if (TryGetMainElement(out var slide, out var mainElement))
            {
                // Each call subtracts 90 from the current rotation, for example 0, then -90, then
                // -180. The element's bounds are reset around the slide centre.
                return slide.RotateElementInSlideCenterWithBoundsReset(mainElement.Rotation - 90);
            }
            return PhotoTransformState.Identity;
        }

        public async Task<string> GotoPreviousPhotoAsync()
        {
            if (Board == null)
            {
                return null;
            }

            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            var index = Board.GetSlideIndex(Board.CurrentSlide);
            // Requires index > 1, so this never steps from the first photo back to the grid. From
            // slide 3 it moves to slide 2 and returns that slide's id; on slide 1 it returns null
            // and stays put.
            if (index > 1)
            {
                Board.GoToPreviousSlide();
                return Board.GetSlide(index - 1)?.Id;
            }
            return null;
        }

        public async Task<string> GotoNextPhotoAsync()
        {
            if (Board == null)
            {
                return null;
            }

            await ThreadSwitcher.ResumeForegroundAsync(Board.Dispatcher);
            var index = Board.GetSlideIndex(Board.CurrentSlide);
            // From the grid (index 0) this moves to the first photo; on the last slide it returns
            // null.
            if (index < Board.Slides.Count - 1)
            {
                Board.GoToNextSlide();
                return Board.GetSlide(index + 1)?.Id;
            }
            return null;
        }

        /// <summary>
        /// Succeeds only when a board exists, the current slide is not the grid and that slide has
        /// a main element. The slide output may be set even when this returns false.
        /// </summary>
        private bool TryGetMainElement([NotNullWhen(true)] out Slide slide, [NotNullWhen(true)] out PhotoShowMainElement mainElement)
        {
            if (Board == null)
            {
                slide = null;
                mainElement = null;
                return false;
            }

            slide = Board.CurrentSlide;
            //第一页就无需操作
            if (Board.GetSlideIndex(Board.CurrentSlide) <= 0)
            {
                mainElement = null;
                return false;
            }
            var element = Board.CurrentSlide.GetMainElement();
            {
                if (element != null)
                {
                    mainElement = element;
                    return true;
                }
            }

            mainElement = null;
            return false;
        }

        /// <summary>
        /// Lazy iterator yielding one entry per non-null id. A photo that is not downloading gets a
        /// completed task with its FileInfo, or null when the file is missing. A downloading photo
        /// gets a TaskCompletionSource task that its download events complete.
        /// </summary>
        private IEnumerable<(string photoId, PhotoDetail photo, Task<System.IO.FileInfo> fileTask)>
            EnumeratePhotosByIds(IEnumerable<string> photoIds)
        {
            // Pending downloads are keyed by id. A repeated id overwrites the entry, but each set
            // of handlers completes its own source.
            var downloading = new Dictionary<string, TaskCompletionSource<System.IO.FileInfo>>(StringComparer.Ordinal);
            foreach (var photoId in photoIds.OfType<string>())
            {
                var photo = PhotosCache.GetPhotoByPhotoId(photoId);
                if (!photo.IsDownloading)
                {
                    if (System.IO.File.Exists(photo.Path))
                    {
                        yield return (photoId, photo, Task.FromResult<System.IO.FileInfo>(new System.IO.FileInfo(photo.Path)));
                    }
                    else
                    {
                        yield return (photoId, photo, Task.FromResult<System.IO.FileInfo>(null));
                    }
                    continue;
                }
                var fileTaskSource = new TaskCompletionSource<System.IO.FileInfo>();
                // The three handlers are local functions capturing this iteration's
                // fileTaskSource. Whichever event fires first unsubscribes all three, so the
                // source is completed only once.
                photo.DownloadCompleted += Photo_DownloadCompleted;
                photo.DownloadFailed += Photo_DownloadFailed;
                photo.DownloadCanceled += Photo_DownloadCanceled;
                downloading[photoId] = fileTaskSource;
                var fileTask = fileTaskSource.Task;
                yield return (photoId, photo, fileTask);

                void Photo_DownloadCompleted(object sender, EventArgs e)
                {
                    PhotoDetail photo = (PhotoDetail)sender;
                    photo.DownloadCompleted -= Photo_DownloadCompleted;
                    photo.DownloadFailed -= Photo_DownloadFailed;
                    photo.DownloadCanceled -= Photo_DownloadCanceled;
                    fileTaskSource.SetResult(new System.IO.FileInfo(photo.Path));
                }


                void Photo_DownloadFailed(object sender, ErrorState e)
                {
                    PhotoDetail photo = (PhotoDetail)sender;
                    photo.DownloadCompleted -= Photo_DownloadCompleted;
                    photo.DownloadFailed -= Photo_DownloadFailed;
                    photo.DownloadCanceled -= Photo_DownloadCanceled;
                    // Failure yields a null file rather than a faulted task, so waiting on all
                    // file tasks still completes and the path comes out null.
                    fileTaskSource.SetResult(null);
                    IO.Log.Info($"[PhotoShows] 图片下载失败 {photo.Id}");
                }

                void Photo_DownloadCanceled(object sender, EventArgs e)
                {
                    PhotoDetail photo = (PhotoDetail)sender;
                    photo.DownloadCompleted -= Photo_DownloadCompleted;
                    photo.DownloadFailed -= Photo_DownloadFailed;
                    photo.DownloadCanceled -= Photo_DownloadCanceled;
                    // Cancellation leaves the task canceled, which makes the WhenAll in
                    // GetToInsertPhotosAsync throw.
                    fileTaskSource.SetCanceled();
                }
            }
        }
        #endregion


        #region 批注

        public async Task StartAnnotatingAsync()
        {
            if (_board == null || Modes == null)
            {
                return;
            }
            await ThreadSwitcher.ResumeForegroundAsync(_board.Dispatcher);
            // Switches the board to the pen mode taken from Modes.
            _board.Mode = Modes.Pen;
        }

        public async Task StopAnnotatingAsync()
        {
            if (_board == null || Modes == null)
            {
                return;
            }
            await ThreadSwitcher.ResumeForegroundAsync(_board.Dispatcher);
            _board.Mode = Modes.Selection;
        }

        public async Task SetAnnotationPenAsync(string color, int width)
        {
            if (_board == null)
            {
                return;
            }
            await ThreadSwitcher.ResumeForegroundAsync(_board.Dispatcher);
            var settings = _board.GetSettings<InkBoardSettings>();
            // The string is parsed by WPF's Color type converter, which accepts names or hex such
            // as "#FF0000", and throws on text it cannot parse.
            settings.InkColor = (Color)System.ComponentModel.TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(color);
            settings.InkThickness = width;
            var mainElement = _board.CurrentSlide.GetMainElement();
            // Ink scale follows the photo's horizontal zoom, for example 2 when the photo is shown
            // at twice its size; on the grid or without a main element it is 1.
            settings.InkScale = mainElement?.Transform.M11 ?? 1;
        }
        #endregion
    }

}
