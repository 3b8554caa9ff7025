/*
 * A singleton view model that links the photo-show window, its board proxy and the messaging with
 * the other side. Initialize creates the one instance, which registers handlers on
 * NotifyFromOther. Each incoming request drives Board, AwardedMedals or the window, then replies
 * with its TraceID and a code: 0 for ok, -1 for an error, -2 for a missing id, -101 for an IO
 * error at startup. PC commands act on the board, announce the change on NotifyFromPhotoShows and
 * report a usage event. IsReceivingContinuasOperation stays true for two seconds after each set,
 * and while it is true most PC commands return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Composition;
using Sytazo.Escort;
using Sytazo.Linq;
using Sytazo.Paint.Features;
using Sytazo.Storage;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;
using Timer = System.Timers.Timer;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// Host 的ViewModel。
    /// </summary>
    public class PhotoShowsViewModel : BindableObject, IPhotoShowsViewModel
    {
        /// <summary>
        /// The only instance, set once by Initialize and read through Instance.
        /// </summary>
        private static PhotoShowsViewModel _photoShowsShowViewModel;
        private bool _areAnyShellsDisplaying;
        private IReadOnlyList<string> _photoIds;
        private bool _isReceivingContinuasOperation;
        /// <summary>
        /// A one-shot two-second timer: each true set of IsReceivingContinuasOperation restarts it,
        /// and its Elapsed turns the flag back off.
        /// </summary>
        private readonly Timer _timer;

        #region Constructors
        /// <summary>
        /// Must run exactly once before Instance is used; a second call throws. The agency is
        /// stored first so that handlers reporting events through InteractiveData.InjectAgency can
        /// find it.
        /// </summary>
        public static void Initialize(ExternalInjectAgency injectAgency, bool areAnyShellsDisplaying)
        {
            if (injectAgency == null)
            {
                throw new ArgumentNullException(nameof(injectAgency));
            }

            if (_photoShowsShowViewModel != null)
            {
                throw new InvalidOperationException("PhotoShowsShowViewModel 重复初始化");
            }

            InteractiveData.SetExternalInjectAgency(injectAgency);

            _photoShowsShowViewModel = new PhotoShowsViewModel();
            // The instance isn't kept; only the effects of its constructor matter here.
            new PhotosCache();
        }

        private PhotoShowsViewModel()
        {
            Board = new PhotoShowsBoardProxy();
            AwardedMedals = new AwardedMedalsViewModel();

            // With AutoReset false the timer fires once per Start instead of every two seconds.
            _timer = new Timer(TimeSpan.FromSeconds(2).TotalMilliseconds)
            {
                AutoReset = false
            };
            _timer.Elapsed += Timer_Tick;

            ClosePhotoShows = new ActionCommand(OnClosePhotoShowsFromPc);
            MinimizePhotoShows = new ActionCommand(OnMinimizePhotoShowsFromPc);
            MaximizePhotoShows = new ActionCommand(OnMaximizePhotoShowsFromPc);
            UndoCommand = new ActionCommand(OnUndoFromPc);
            ClearAnnotationsCommand = new ActionCommand(OnClearAnnotationsFromPc);
            // Navigation commands take a can-execute check, so the UI can disable them at the ends
            // of PhotoIds.
            GotoPreviousCommand = new DelegateCommand(OnGotoPreviousFromPc, CanGotoPrevious);
            GotoNextCommand = new DelegateCommand(OnGotoNextFromPc, CanGotoNext);
            InsertPhotosToENCommand = new ActionCommand(OnInsertPhotosToENFromPc);
            ExitEnlargePhotoCommand = new ActionCommand(OnExitEnlargePhotoFromPc);
            EnlargePhotoCommand = new ActionCommand<string>(OnEnlargePhotoFromPc);
            PhotoZoomInCommand = new ActionCommand(OnPhotoZoomIn);
            PhotoZoomOutCommand = new ActionCommand(OnPhotoZoomOut);
            PhotoRotateCommand = new ActionCommand(OnPhotoRotate);
            // Registering the same id and handler twice throws, and the singleton guard in
            // Initialize keeps this to one call.
            Register();


        }

        #endregion

        #region Properties
        public IPhotoShowsBoardProxy Board { get; }

        internal AwardedMedalsViewModel AwardedMedals { get; }

        public bool AreAnyShellsDisplaying
        {
            get => _areAnyShellsDisplaying;
            set => SetValue(ref _areAnyShellsDisplaying, value);
        }

        public bool IsReceivingContinuasOperation
        {
            get => _isReceivingContinuasOperation;
            set
            {
                var oldValue = _isReceivingContinuasOperation;
                _isReceivingContinuasOperation = value;
                // Every true set restarts the countdown, even when the flag is already true, so
                // the flag clears two seconds after the last set: sets at 0 s and 1.5 s clear it
                // at 3.5 s.
                if (value)
                {
                    _timer.Stop();
                    _timer.Start();
                }

                // The change event fires only on a real change, so repeated true sets stay silent.
                if (!Equals(oldValue, value))
                {
                    OnPropertyChanged();
                }
            }
        }

        internal static PhotoShowsViewModel Instance
        {
            get => _photoShowsShowViewModel
                   ?? throw new InvalidOperationException(
                       $"PhotoShowsShowViewModel 还未被初始化，请先调用 {nameof(Initialize)} 方法。");
        }

        /// <summary>
        /// Starts as Maximized. It is stored even when no window exists, so the sync reply can
        /// report it.
        /// </summary>
        internal WindowState PhotoShowsWindowState { get; private set; } = WindowState.Maximized;
        #endregion

        #region Fields
        /// <summary>
        /// Field initializers run before the constructor body, so Container.Current must already
        /// supply IPhotoShowsNotify when Initialize runs.
        /// </summary>
        private INotifyFromPhotoShows _notifyFromPhotoShows =
            Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows;
        #endregion

        private void Register()
        {
            // Incoming requests arrive on NotifyFromOther; replies and PC announcements go out on
            // NotifyFromPhotoShows.
            var notifyFromOther = Container.Current.Get<IPhotoShowsNotify>().NotifyFromOther;
            notifyFromOther.RegisterNotify<NotifyInfo>("ExitPhotoShowsFromOther", OnExitPhotoShows);
            notifyFromOther.RegisterNotify<ChangePhotoShowsStateInfo>("ChangePhotoShowsStateFromOther",
                OnChangePhotoShowsState);
            notifyFromOther.RegisterNotify<EnlargePhotoInfo>("EnlargePhotoFromOther", OnEnlargePhotoFromOther);
            notifyFromOther.RegisterNotify<NotifyInfo>("ExitEnlargePhotoFromOther", OnExitEnlargePhotoFromOther);
            notifyFromOther.RegisterNotify<InsertPhotoInfo>("InsertPhotoFromOther", OnInsertPhotoFromOther);
            notifyFromOther.RegisterNotify<NotifyInfo>("SyncStateFromOther", OnSyncStateFromOther);
            notifyFromOther.RegisterNotify<AwardedMedalInfo>("AwardedMedalFromOther", OnAwardedMedalFromOther);

            notifyFromOther.RegisterNotify<NotifyInfo>("StartAnnotating", OnStartAnnotatingFromOther);
            notifyFromOther.RegisterNotify<NotifyInfo>("StopAnnotating", OnStopAnnotatingFromOther);
            notifyFromOther.RegisterNotify<SetAnnotationPenInfo>("SetAnnotationPen", OnSetAnnotationPenFromOther);

            notifyFromOther.RegisterNotify<NotifyInfo>("DisplayStarted", OnDisplayStarted);
            notifyFromOther.RegisterNotify<NotifyInfo>("DisplayStopping", OnDisplayStopping);

            notifyFromOther.RegisterNotify<NotifyInfo>("UserLogoutBefore", OnUserLogoutBefore);
            notifyFromOther.RegisterNotify<NotifyInfo>("AppExit", OnAppExite);
        }

        private void OnUserLogoutBefore(NotifyInfo e)
        {
            // Logout and app exit close the window through the close command. The other side
            // therefore also gets ExitPhotoShowsFromPhotoShows, and the close event is reported.
            ClosePhotoShows.Execute(null);
        }

        private void OnAppExite(NotifyInfo e)
        {
            ClosePhotoShows.Execute(null);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so this change
            // notification comes from that thread.
            IsReceivingContinuasOperation = false;
        }

        private void OnDisplayStarted(NotifyInfo e)
        {
            AreAnyShellsDisplaying = true;
        }

        private void OnDisplayStopping(NotifyInfo e)
        {
            AreAnyShellsDisplaying = false;
        }

        /// <summary>
        /// Replies with a snapshot of the whole show: whether the window is gone, its window state,
        /// the current photo and its transform, each photo's rotation and the pen settings.
        /// </summary>
        private async void OnSyncStateFromOther(NotifyInfo e)
        {
            try
            {
                var boardState = await Board.GetAllStatesAsync().ConfigureAwait(false);

                // Transform stays null when no photo is current, and AnnotationStates stays null
                // when the board has no ink attributes.
                _notifyFromPhotoShows.Notify<ReplySyncStateInfo>("ReplySyncStateFromPhotoShows", new ReplySyncStateInfo
                {
                    TraceID = e.TraceID,
                    IsExit = InteractiveData.PhotoShowsWindow == null,
                    WindowState = PhotoShowsWindowState,
                    Id = boardState.CurrentPhotoId,
                    Transform = boardState.CurrentPhotoId == null ? null : boardState[boardState.CurrentPhotoId].TransformForMessage,
                    PhotoStates = boardState.AllPhotoStates.Select(x => new PhotoStateInfo
                    {
                        Id = x.Key,
                        Rotation = x.Value.RotationForMessage
                    }).ToList(),
                    AnnotationStates = boardState.InkAttributes == null
                        ? null
                        : new AnnotationStateInfo
                        {
                            Color = boardState.InkAttributes.Color,
                            Width = boardState.InkAttributes.Width,
                            State = boardState.ModeName
                        }
                });
            }
            catch (Exception ex)
            {
                // The listener of this reply takes only ReplySyncStateInfo, so no ReplyInfo is sent.
                IO.Log.Error($"[PhotoShows] Sync state reply failed in {nameof(OnSyncStateFromOther)}.", ex);
            }
        }

        private void OnChangePhotoShowsState(ChangePhotoShowsStateInfo e)
        {
            ChangePhotoShowsState(e.WindowState);
            MobileMessageReplyingExtensions.Reply("ReplyChangePhotoShowsStateFromPhotoShows", e.TraceID, 0, "Ok");
        }

        /// <summary>
        /// The medals are cleared and refilled for the new ids, then the board is cleared and the
        /// photos are added. Only failures of the add step are replied, as -101 for IO errors and
        /// -1 otherwise. Failures in the earlier steps reach the caller with no reply.
        /// </summary>
        internal async Task StartupPhotoShowsFromPc(IEnumerable<string> photoIds, string traceID)
        {
            await AwardedMedals.ClearAsync().ConfigureAwait(true);
            // OfType drops null ids for the medals, while AddPhotosAsync gets the unfiltered
            // sequence, so photoIds is enumerated more than once.
            await AwardedMedals.FillAsync(photoIds.OfType<string>()).ConfigureAwait(true);

            await Board.ClearAsync().ConfigureAwait(true);
            try
            {
                await Board.AddPhotosAsync(photoIds).ConfigureAwait(true);
                MobileMessageReplyingExtensions.Reply("ReplyStartupPhotoShowsFromPhotoShows", traceID, 0, "Ok");
            }
            catch (System.IO.IOException ex)
            {
                MobileMessageReplyingExtensions.Reply("ReplyStartupPhotoShowsFromPhotoShows", traceID, -101, ex, nameof(StartupPhotoShowsFromPc));
            }
            catch (Exception err)
            {// 未知异常
                MobileMessageReplyingExtensions.Reply("ReplyStartupPhotoShowsFromPhotoShows", traceID, -1, err, nameof(StartupPhotoShowsFromPc));
            }
        }


        /// <summary>
        /// The handlers for requests from the other side share one shape: act, then reply 0 "Ok"
        /// with the request's TraceID, or reply -1 with the exception and the handler's name.
        /// </summary>
        private async void OnExitPhotoShows(NotifyInfo e)
        {
            try
            {
                await ExitPhotoShows().ConfigureAwait(false);
                MobileMessageReplyingExtensions.Reply("ReplyExitPhotoShowsFromPhotoShows", e.TraceID, 0, "Ok");
            }
            catch (Exception ex)
            {
                MobileMessageReplyingExtensions.Reply("ReplyExitPhotoShowsFromPhotoShows", e.TraceID, -1, ex, nameof(OnExitPhotoShows));
            }
        }

        private async void OnEnlargePhotoFromOther(EnlargePhotoInfo e)
        {
            // A null id gets code -2 and leaves the board untouched.
            if (e.Id != null)
            {
                try
                {
                    await Board.EnlargePhotoAsync(e.Id).ConfigureAwait(false);
                    MobileMessageReplyingExtensions.Reply("ReplyEnlargePhotoFromPhotoShows", e.TraceID, 0, "Ok");
                }
                catch (Exception ex)
                {
                    MobileMessageReplyingExtensions.Reply("ReplyEnlargePhotoFromPhotoShows", e.TraceID, -1, ex, nameof(OnEnlargePhotoFromOther));
                }
            }
            else
            {
                MobileMessageReplyingExtensions.Reply("ReplyEnlargePhotoFromPhotoShows", e.TraceID, -2, "message id is null");
            }
        }

        private async void OnExitEnlargePhotoFromOther(NotifyInfo e)
        {
            try
            {
                await Board.ExitEnlargePhotoAsync().ConfigureAwait(false);
                MobileMessageReplyingExtensions.Reply("ReplyExitEnlargePhotoFromPhotoShows", e.TraceID, 0, "Ok");
            }
            catch (Exception ex)
            {
                MobileMessageReplyingExtensions.Reply("ReplyExitEnlargePhotoFromPhotoShows", e.TraceID, -1, ex,
                    nameof(OnExitEnlargePhotoFromOther));
            }
        }

        private async void OnInsertPhotoFromOther(InsertPhotoInfo e)
        {
            try
            {
                // The request's Id isn't read; the board supplies the photos. The window is also
                // minimized before the reply is sent.
                await InsertPhotosToEN().ConfigureAwait(false);
                MobileMessageReplyingExtensions.Reply("ReplyInsertPhotoFromPhotoShows", e.TraceID, 0, "Ok");
            }
            catch (Exception ex)
            {
                MobileMessageReplyingExtensions.Reply("ReplyInsertPhotoFromPhotoShows", e.TraceID, -1, ex, nameof(OnInsertPhotoFromOther));
            }
        }

        private async void OnAwardedMedalFromOther(AwardedMedalInfo e)
        {
            try
            {
                await AwardedMedals.UpdateAsync(e.Id, e.Medals).ConfigureAwait(false);
                MobileMessageReplyingExtensions.Reply("ReplyAwardedMedalFromPhotoShows", e.TraceID, 0, "Ok");
            }
            catch (Exception ex)
            {
                MobileMessageReplyingExtensions.Reply("ReplyAwardedMedalFromPhotoShows", e.TraceID, -1, ex, nameof(OnAwardedMedalFromOther));
            }
        }

        private async void OnStartAnnotatingFromOther(NotifyInfo e)
        {
            try
            {
                await Board.StartAnnotatingAsync().ConfigureAwait(false);
                // Annotation requests reply through AnnotationReply rather than Reply.
                MobileMessageReplyingExtensions.AnnotationReply("ReplyStartAnnotating", e.TraceID, 0, "Ok");
            }
            catch (Exception ex)
            {
                MobileMessageReplyingExtensions.AnnotationReply("ReplyStartAnnotating", e.TraceID, -1, ex, nameof(OnStartAnnotatingFromOther));
            }
        }

        private async void OnStopAnnotatingFromOther(NotifyInfo e)
        {
            try
            {
                await Board.StopAnnotatingAsync().ConfigureAwait(false);
                MobileMessageReplyingExtensions.AnnotationReply("ReplyStopAnnotating", e.TraceID, 0, "Ok");
            }
            catch (Exception ex)
            {
                MobileMessageReplyingExtensions.AnnotationReply("ReplyStopAnnotating", e.TraceID, -1, ex, nameof(OnStopAnnotatingFromOther));
            }
        }

        private async void OnSetAnnotationPenFromOther(SetAnnotationPenInfo e)
        {
            try
            {
                await Board.SetAnnotationPenAsync(e.Color, e.Width).ConfigureAwait(false);
                MobileMessageReplyingExtensions.AnnotationReply("ReplySetAnnotationPen", e.TraceID, 0, "Ok");
            }
            catch (Exception ex)
            {
                MobileMessageReplyingExtensions.AnnotationReply("ReplySetAnnotationPen", e.TraceID, -1, ex, nameof(OnSetAnnotationPenFromOther));
            }
        }

        #region Commands
        public ICommand ClosePhotoShows { get; }

        public ICommand MinimizePhotoShows { get; }

        public ICommand MaximizePhotoShows { get; }

        public ICommand InsertPhotosToENCommand { get; }

        public ICommand UndoCommand { get; }

        public ICommand ClearAnnotationsCommand { get; }

        public ICommand ExitEnlargePhotoCommand { get; }

        public ICommand EnlargePhotoCommand { get; }

        public ICommand PhotoZoomInCommand { get; }

        public ICommand PhotoZoomOutCommand { get; }

        public ICommand PhotoRotateCommand { get; }

        public ICommand GotoPreviousCommand { get; }

        public ICommand GotoNextCommand { get; }

        public IReadOnlyList<string> PhotoIds
        {
            get => _photoIds;
            set => SetValue(ref _photoIds, value);
        }

        /// <summary>
        /// 关闭图片批注窗口。
        /// </summary>
        private async Task ExitPhotoShows()
        {
            // Disposing the window needs the UI thread. Clearing the reference afterwards makes
            // the sync reply report IsExit as true and makes ChangePhotoShowsState skip the
            // window.
            await ThreadSwitcher.ResumeForegroundAsync(Application.Current.Dispatcher);

            if (InteractiveData.PhotoShowsWindow != null)
            {
                InteractiveData.PhotoShowsWindow.Dispose();
                InteractiveData.PhotoShowsWindow = null;
            }
        }

        /// <summary>
        /// 修改图片展示状态，全屏，最小。
        /// </summary>
        private async void ChangePhotoShowsState(WindowState windowState)
        {
            // Switches to the UI thread before touching the window; the state is stored even when
            // there is no window.
            await ThreadSwitcher.ResumeForegroundAsync(Application.Current.Dispatcher);

            PhotoShowsWindowState = windowState;
            InteractiveData.PhotoShowsWindow?.ChangePhotoShowsState(windowState);
        }

        /// <summary>
        /// 插入图片到电子白板。
        /// </summary>
        private async Task InsertPhotosToEN()
        {
            // The board supplies the payload, which goes out as IntertingPhotoDetails. Minimizing
            // afterwards also sends its own state message and usage event.
            var notifyInfo = await Board.GetToInsertPhotosAsync().ConfigureAwait(false);
            _notifyFromPhotoShows.Notify("IntertingPhotoDetails", notifyInfo);
            MinimizePhotoShows.Execute(null);
        }

        private void OnClosePhotoShowsFromPc()
        {
            // The close is announced and reported right after the window disposal starts.
            ExitPhotoShows();
            _notifyFromPhotoShows.Notify("ExitPhotoShowsFromPhotoShows", new NotifyInfo());
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_Close");
        }

        private void OnMinimizePhotoShowsFromPc()
        {
            // The local window changes and the same state is announced, so both sides show the
            // same state.
            ChangePhotoShowsState(WindowState.Minimized);
            _notifyFromPhotoShows.Notify("ChangePhotoShowsStateFromPhotoShows", new ChangePhotoShowsStateInfo
            {
                WindowState = WindowState.Minimized
            });
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window__Minimize");
        }

        private void OnMaximizePhotoShowsFromPc()
        {
            ChangePhotoShowsState(WindowState.Maximized);
            _notifyFromPhotoShows.Notify("ChangePhotoShowsStateFromPhotoShows", new ChangePhotoShowsStateInfo
            {
                WindowState = WindowState.Maximized
            });
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_Normal");
        }

        private void OnInsertPhotosToENFromPc()
        {
            InsertPhotosToEN();
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Insert_En5");
        }

        private void OnUndoFromPc()
        {
            // Ignored while remote operations are still arriving; see
            // IsReceivingContinuasOperation.
            if (IsReceivingContinuasOperation)
            {
                return;
            }

            Board.UndoAsync();
        }

        private async void OnClearAnnotationsFromPc()
        {
            if (IsReceivingContinuasOperation)
            {
                return;
            }

            // One fresh id serves both the board's clear and the Action of the message.
            var id = Guid.NewGuid().ToString();

            var hasDraws = await Board.ClearAnnotationsAsync(id).ConfigureAwait(false);
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_Eraser");
            // Announced only when the board had drawings to clear; the eraser event is reported
            // either way.
            if (hasDraws)
            {
                _notifyFromPhotoShows.Notify("ClearAnnotations", new ClearAnnotationsInfo
                {
                    Action = id
                });
            }
        }

        private bool CanGotoPrevious()
        {
            var currentId = Board.CurrentPhotoId;
            // FirstIndexOf gives -1 for a missing id. With PhotoIds [a, b, c]: current b gives 1,
            // so true; current a gives 0, so false; a missing id gives -1, so false.
            return this.PhotoIds.FirstIndexOf(x => string.Equals(x, currentId, StringComparison.Ordinal)) > 0;
        }

        private async void OnGotoPreviousFromPc()
        {
            if (IsReceivingContinuasOperation)
            {
                return;
            }

            var id = await Board.GotoPreviousPhotoAsync().ConfigureAwait(false);
            // A null id means the board didn't move, so nothing is announced.
            if (id != null)
            {
                _notifyFromPhotoShows.Notify("EnlargePhotoFromPhotoShows", new EnlargePhotoInfo { Id = id });
            }
        }

        private bool CanGotoNext()
        {
            var currentId = Board.CurrentPhotoId;
            // With [a, b, c]: current b gives 1 < 2, so true; current c gives 2 < 2, so false; a
            // missing id gives -1 < 2, so true.
            return this.PhotoIds.FirstIndexOf(x => string.Equals(x, currentId, StringComparison.Ordinal)) <
                   this.PhotoIds.Count - 1;
        }

        private async void OnGotoNextFromPc()
        {
            if (IsReceivingContinuasOperation)
            {
                return;
            }

            var id = await Board.GotoNextPhotoAsync().ConfigureAwait(false);
            if (id != null)
            {
                _notifyFromPhotoShows.Notify("EnlargePhotoFromPhotoShows", new EnlargePhotoInfo { Id = id });
            }

        }

        private void OnEnlargePhotoFromPc(string photoId)
        {
            // Unlike the other board commands, this one doesn't check
            // IsReceivingContinuasOperation, and it announces the photo without waiting for the
            // board.
            Board.EnlargePhotoAsync(photoId);
            _notifyFromPhotoShows.Notify("EnlargePhotoFromPhotoShows", new EnlargePhotoInfo { Id = photoId });
        }

        private async void OnExitEnlargePhotoFromPc()
        {
            if (IsReceivingContinuasOperation)
            {
                return;
            }

            // Read before the exit, so the message names the photo that was current when the
            // command ran.
            var id = Board.CurrentPhotoId;
            var result = await Board.ExitEnlargePhotoAsync().ConfigureAwait(false);
            // Announced and reported only when the board says it left enlarge mode.
            if (result)
            {
                _notifyFromPhotoShows.Notify("ExitEnlargePhotoFromPhotoShows", new EnlargePhotoInfo { Id = id });
                InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_Back");
            }
        }

        private async void OnPhotoZoomIn()
        {
            if (IsReceivingContinuasOperation)
            {
                return;
            }

            // ConfigureAwait(true) resumes on the captured context. The message then reads the
            // board's current id and the returned state's rounded rotation and transform array.
            var state = await Board.PhotoZoomInAsync().ConfigureAwait(true);
            _notifyFromPhotoShows.Notify("TransformPhotoFromPhotoShows", new TransformPhotoInfo
            {
                Id = Board.CurrentPhotoId,
                Rotation = state.RotationForMessage,
                Transform = state.TransformForMessage
            });
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_ZoomIn");
        }

        private async void OnPhotoZoomOut()
        {
            if (IsReceivingContinuasOperation)
            {
                return;
            }

            var state = await Board.PhotoZoomOutAsync().ConfigureAwait(true);
            _notifyFromPhotoShows.Notify("TransformPhotoFromPhotoShows", new TransformPhotoInfo
            {
                Id = Board.CurrentPhotoId,
                Rotation = state.RotationForMessage,
                Transform = state.TransformForMessage
            });
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_ZoomOut");
        }

        private async void OnPhotoRotate()
        {
            if (IsReceivingContinuasOperation)
            {
                return;
            }

            // Follows the zoom flow; the rotation sent is the rounded value from
            // PhotoTransformState.
            var state = await Board.PhotoRotateAsync().ConfigureAwait(true);
            _notifyFromPhotoShows.Notify("TransformPhotoFromPhotoShows", new TransformPhotoInfo
            {
                Id = Board.CurrentPhotoId,
                Rotation = state.RotationForMessage,
                Transform = state.TransformForMessage
            });
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_Rotate");
        }
        #endregion
    }
}
