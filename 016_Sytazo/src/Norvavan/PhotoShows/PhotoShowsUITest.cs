/*
 * Drives the photo-show feature end to end by posting a scripted series of named messages to the
 * IPhotoShowsNotify sink: startup with two photos, enlarge, annotation with simulated touch
 * strokes, transforms, pen setting, undo, medals, window state changes, insert, sync and exit.
 * Each message carries a new Guid TraceID, and fixed pauses, mostly one second and 333 ms inside
 * strokes, separate the steps. The same photo ids tie the messages together, so their order
 * matters. RunAsync plays the whole script twice.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Composition;
using Sytazo.Windows.Threading;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 照片展示的界面交互测试类
    /// </summary>
    public class PhotoShowsUITest
    {
        private readonly PhotoShowsViewModel _viewModel;

        /// <summary>
        /// Every step goes through this one sink's Notify with a message name and its info object.
        /// </summary>
        private readonly INotifyFromOther _notifyFromOther;

        /// <summary>
        /// The view model instance and the sink are both read once here, so the test must be built
        /// after they are available.
        /// </summary>
        public PhotoShowsUITest()
        {
            _viewModel = PhotoShowsViewModel.Instance;
            _notifyFromOther = Container.Current.Get<IPhotoShowsNotify>().NotifyFromOther;
        }

        public async Task RunAsync()
        {
            // Awaited once before any message is sent; the whole script follows this await.
            await Application.Current.Dispatcher.ResumeForegroundAsync();

            // 反复的发送2次命令，看看有没有问题，以及是否拥有连贯性
            for (int i = 0; i < 2; i++)
            {
                // The second pass reuses the same ids and starts one second after the first pass's
                // exit message, so its startup follows an exit.
                await 可插入图片并显示出来();
                await Task.Delay(1000);
            }
        }

        private async Task 可插入图片并显示出来()
        {
            // 开场收到的照片信息
            _notifyFromOther.Notify("StartupPhotoShowsFromOther",
                new StartupPhotoShowsInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Photos = new List<PhotoInfo>
                    {
                        new PhotoInfo
                        {
                            // These two Id values are the keys used later: the first is enlarged,
                            // transformed and given medals, the second is inserted again near the
                            // end.
                            Id = "风景照",
                            Extension = ".png",
                            DownloadUrl = "https://th.bing.com/th/id/R0e0b5604c473f119a22673954f5f02e7?rik=Kt%2fmko3MeduJYQ&riu=http%3a%2f%2fimg.cnanzhi.com%2fupload%2f20190903%2f9793e1bdf3767a024a1b7969c370f7bd.jpg&ehk=xGTa9YkqKaW2U5ehXI0c%2fo127dFtXFdvCraL1zHbCl8%3d&risl=&pid=ImgRaw",
                        },
                        new PhotoInfo
                        {
                            Id = "希沃白板首页图标",
                            Extension = ".png",
                            DownloadUrl = "https://cdn.example/statics/modules/themes/images/index/1x/logo@1x_df14708.png",
                        },
                    },
                });

            // Each one-second pause lets the previous message take effect before the next step.
            await Task.Delay(1000);

            // 放大照片
            _notifyFromOther.Notify("EnlargePhotoFromOther",
                new EnlargePhotoInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Id = "风景照",
                });

            await Task.Delay(1000);

            // 批注
            _notifyFromOther.Notify("StartAnnotating",
                new NotifyInfo { TraceID = Guid.NewGuid().ToString() });

            await Task.Delay(1000);

            // Two strokes, A and B, are drawn interleaved; only the down message carries color and
            // width, later messages name the stroke by id alone. A goes (0,0), (65535,0),
            // (65535,65535), (0,65535) and lifts at (32767,32767); B goes (0,32767),
            // (16383,16383), (49149,16383) and lifts at (49149,49149).
            SimulateDown(0, 0, "A", "#e65c5c", 50);
            SimulateDown(0, 32767, "B", "#4da9ff", 8);
            await Task.Delay(333);
            SimulateMove(65535, 0, "A");
            SimulateMove(16383, 16383, "B");
            await Task.Delay(333);
            SimulateMove(65535, 65535, "A");
            SimulateMove(49149, 16383, "B");
            await Task.Delay(333);
            SimulateMove(0, 65535, "A");
            // B lifts here while A still moves, so the last 333 ms step has A alone.
            SimulateUp(49149, 49149, "B");
            await Task.Delay(333);
            SimulateUp(32767, 32767, "A");

            await Task.Delay(1000);

            // 照片移动、缩放、旋转
            _notifyFromOther.Notify("TransformPhotoFromOther",
                new TransformPhotoInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Id = "风景照",
                    Rotation = 90,
                    Transform = new[] { 1.0, 0, 0, 0, 1.0, 0, 0, 0, 1.0 },
                });

            await Task.Delay(1000);

            // This and the later transforms carry no Id, only the nine-value array; the first
            // transform above gave the Id, a rotation of 90 and 1.0 in the first, fifth and ninth
            // entries.
            _notifyFromOther.Notify("TransformPhotoFromOther",
                new TransformPhotoInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Transform = new[] { 1.5, 0, 0, 0, 1.5, 0, 0, 0, 1.0 },
                });

            await Task.Delay(1000);

            // 设置笔刷
            _notifyFromOther.Notify("SetAnnotationPen",
                new SetAnnotationPenInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Color = "#3c84a5",
                    Width = 3,
                });

            // Same paths as A and B, now as strokes C and D, after the pen message set color
            // "#3c84a5" and width 3; C's down repeats that color but passes width 50, while D uses
            // its own color and width 8.
            SimulateDown(0, 0, "C", "#3c84a5", 50);
            SimulateDown(0, 32767, "D", "#3aab96", 8);
            await Task.Delay(333);
            SimulateMove(65535, 0, "C");
            SimulateMove(16383, 16383, "D");
            await Task.Delay(333);
            SimulateMove(65535, 65535, "C");
            SimulateMove(49149, 16383, "D");
            await Task.Delay(333);
            SimulateMove(0, 65535, "C");
            SimulateUp(49149, 49149, "D");
            await Task.Delay(333);
            SimulateUp(32767, 32767, "C");

            await Task.Delay(1000);

            // 撤销、恢复笔画
            _notifyFromOther.Notify("UndoRedoAnnotation",
                new UndoRedoAnnotationInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Action = "A",
                    Type = PhotoShowsMessageExtensions.Undo,
                });

            // Action "A" in the undo message matches the id of the first stroke drawn.
            await Task.Delay(1000);

            // 继续变换照片
            _notifyFromOther.Notify("TransformPhotoFromOther",
                new TransformPhotoInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Transform = new[] { 2.0, 0, -32767, 0, 2.0, -32767, 0, 0, 1.0 },
                });

            // The transform just sent also sets the third and sixth entries to -32767; the next
            // three keep those at 0 and set the first and fifth to 1.5, 2.0 and finally 1.0, the
            // values of the first transform.
            await Task.Delay(1000);

            _notifyFromOther.Notify("TransformPhotoFromOther",
                new TransformPhotoInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Transform = new[] { 1.5, 0, 0, 0, 1.5, 0, 0, 0, 1.0 },
                });

            await Task.Delay(1000);

            _notifyFromOther.Notify("TransformPhotoFromOther",
                new TransformPhotoInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Transform = new[] { 2.0, 0, 0, 0, 2.0, 0, 0, 0, 1.0 },
                });

            await Task.Delay(1000);

            _notifyFromOther.Notify("TransformPhotoFromOther",
                new TransformPhotoInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Transform = new[] { 1.0, 0, 0, 0, 1.0, 0, 0, 0, 1.0 },
                });

            await Task.Delay(1000);

            // 获奖勋章
            _notifyFromOther.Notify("AwardedMedalFromOther",
                new AwardedMedalInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Id = "风景照",
                    Medals = new List<MedalInfo> { new MedalInfo { MedalType = "1" } }
                });

            // The first medal message used the short numeric type "1"; the next sends an empty
            // medal list for the same photo, and the third a non-numeric type with its own image
            // and sound links.
            await Task.Delay(1000);

            _notifyFromOther.Notify("AwardedMedalFromOther",
                new AwardedMedalInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Id = "风景照",
                    Medals = new List<MedalInfo> { }
                });

            await Task.Delay(1000);

            _notifyFromOther.Notify("AwardedMedalFromOther",
                new AwardedMedalInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Id = "风景照",
                    Medals = new List<MedalInfo> { new MedalInfo { MedalType = "滑稽", ImageUrl = "https://s9.rr.itc.cn/r/wapChange/20171_26_18/a1bdku7598586266757.PNG", SoundUrl = "http://files.example:5000/%E8%8E%B7%E5%A5%96%E9%9F%B3%E6%95%88.mp3" } },
                });

            // Three seconds here instead of one before the enlarged view is left.
            await Task.Delay(3000);

            // 退出全屏模式
            _notifyFromOther.Notify("ExitEnlargePhotoFromOther",
                new NotifyInfo { TraceID = Guid.NewGuid().ToString() });

            // Minimized, then maximized, using WPF's WindowState values.
            await Task.Delay(1000);

            // 最小化显示
            _notifyFromOther.Notify("ChangePhotoShowsStateFromOther",
                new ChangePhotoShowsStateInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    WindowState = WindowState.Minimized,
                });

            await Task.Delay(1000);

            // 最大化显示
            _notifyFromOther.Notify("ChangePhotoShowsStateFromOther",
                new ChangePhotoShowsStateInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    WindowState = WindowState.Maximized,
                });

            await Task.Delay(1000);

            // 重新插入一张图片
            _notifyFromOther.Notify("InsertPhotoFromOther",
                new InsertPhotoInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    Id = "希沃白板首页图标",
                });

            // The second photo id from startup is inserted again, then a state sync follows.
            await Task.Delay(1000);

            // 状态同步
            _notifyFromOther.Notify("SyncStateFromOther",
                new NotifyInfo { TraceID = Guid.NewGuid().ToString() });

            // The exit message is the last in the script and has no pause after it; RunAsync's
            // one-second delay follows.
            await Task.Delay(1000);

            // 退出照片展示
            _notifyFromOther.Notify("ExitPhotoShowsFromOther",
                new NotifyInfo { TraceID = Guid.NewGuid().ToString() });

        }

        /// <summary>
        /// Sends one TouchDown for the stroke id with color and width in InkAttributes; the
        /// defaults apply only when arguments are left out, which no call here does.
        /// </summary>
        private void SimulateDown(int x, int y, string id = "PM", string color = "#FF0000", int thickness = 6)
        {
            _notifyFromOther.Notify("UpdateAnnotationPosition",
                new UpdateAnnotationPositionInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    AnnotationPositions = new List<AnnotationPositionInfo>
                    {
                        new AnnotationPositionInfo
                        {
                            Ink = id,
                            Type = PhotoShowsMessageExtensions.TouchDown,
                            X = x,
                            Y = y,
                            InkAttributes = new InkAttributesInfo
                            {
                                Color = color,
                                Width = thickness,
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Same message as a down but with TouchMove and no ink attributes, so the stroke is named
        /// only by id.
        /// </summary>
        private void SimulateMove(int x, int y, string id = "PM")
        {
            _notifyFromOther.Notify("UpdateAnnotationPosition",
                new UpdateAnnotationPositionInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    AnnotationPositions = new List<AnnotationPositionInfo>
                    {
                        new AnnotationPositionInfo
                        {
                            Ink = id,
                            Type = PhotoShowsMessageExtensions.TouchMove,
                            X = x,
                            Y = y,
                        }
                    }
                });
        }

        /// <summary>
        /// Ends the stroke named by id with TouchUp at the given point.
        /// </summary>
        private void SimulateUp(int x, int y, string id = "PM")
        {
            _notifyFromOther.Notify("UpdateAnnotationPosition",
                new UpdateAnnotationPositionInfo
                {
                    TraceID = Guid.NewGuid().ToString(),
                    AnnotationPositions = new List<AnnotationPositionInfo>
                    {
                        new AnnotationPositionInfo
                        {
                            Ink = id,
                            Type = PhotoShowsMessageExtensions.TouchUp,
                            X = x,
                            Y = y,
                        }
                    }
                });
        }
    }
}
