/*
 * Moves the board's view by itself so that content stays reachable when elements change, the caret
 * moves, the slide changes or a user transform ends. Start adds the handlers to the board and Stop
 * removes the same delegate instances, which is why they are stored in fields. Bounds and caret
 * changes on the current slide are passed to one AttractiveSpotDispatcherRequiring, built over the
 * same translator and calculator this class uses. Added elements are brought into view with
 * TranslateToBounds. Removals, slide switches and finished transforms start a recycle-area
 * translation. A captured isTransforming flag mutes bounds-driven moves during a transform, and
 * _isRecycleAreaTranslating lets an element addition re-run a recycle translation that its own
 * request replaced.
 */
namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using Sytazo.Paint.Framework;
    using Sytazo.Diagnostics.Annotations;
    using Sytazo.Windows.Controls;
    using Sytazo.Windows.TextEditorPlus;

    /// <summary>
    /// 白板的自动平移。
    /// 该自动平移能保证画板中至少有一个物体是可见的。
    /// 一个平移中，是否进行了全局偏移，是否进行了在任意元素上的自动偏移，
    /// 是否进行了再回收区域上的自动偏移，三者中至多触发了一种。
    /// </summary>
    public class BoardAutoTranslator
    {
        /// <summary>
        /// Kept as fields so that Stop passes RemoveHandler the exact delegates that Start added.
        /// </summary>
        private readonly TransformRoutedEventHandler _transformStartedHandler;
        private readonly TransformRoutedEventHandler _transformCompletedHandler;
        private readonly RoutedCollectionChangedEventHandler<Element> _elementsAddedHandler;
        private readonly RoutedCollectionChangedEventHandler<Element> _elementsRemovedHandler;
        private readonly Board _board;
        private readonly IBoardTranslator _boardTranslator;
        private readonly BoardBoundsCalculator _calculator;
        /// <summary>
        /// Set from the start of TranslateRecycleArea until its translation task completes;
        /// OnElementsAdded reads and clears it.
        /// </summary>
        private bool _isRecycleAreaTranslating;

        /// <summary>
        /// 初始化 <see cref="BoardAutoTranslator"/> 的新实例。
        /// </summary>
        /// <param name="board">板</param>
        public BoardAutoTranslator([NotNull] Board board)
        {
            this._board = board ?? throw new ArgumentNullException(nameof(board));
            this._calculator = new BoardBoundsCalculator(board);
            this._boardTranslator = new BoardTranslator(board);

            // A local rather than a field, so only the two transform lambdas and
            // BoundsChangedHandler share it through their closures.
            bool isTransforming = false;

            this._transformStartedHandler = (sender, args) => isTransforming = true;
            // The flag is cleared before OnTransformed runs, so bounds events raised by the
            // recycle translation are no longer muted.
            this._transformCompletedHandler = (sender, args) =>
            {
                isTransforming = false;
                this.OnTransformed();
            };

            this._elementsAddedHandler = this.OnElementsAdded;
            this._elementsRemovedHandler = this.OnElementsRemoved;

            // A single instance receives both bounds and caret events, so both kinds of request
            // share one translator and one calculator.
            AttractiveSpotDispatcherRequiring attractiveSpotTranslator =
                new AttractiveSpotDispatcherRequiring(this._boardTranslator, this._calculator);

            this.BoundsChangedHandler = (sender, args) =>
            {
                var element = args.Source as Element;
                var topElement = element?.TopGroupElement();

                // Only reacts when no transform is running and the event's source is itself its
                // own top group element, so bounds changes raised by nested children are skipped.
                if (isTransforming is false &&
                    topElement is object &&
                    Equals(topElement, args.Source) is true)
                {
                    var slide = Slide.GetSlide(topElement);
                    // Elements on any slide other than the current one never move the view.
                    if (Equals(this._board.CurrentSlide, slide) is false)
                    {
                        return;
                    }

                    // On a clipping slide the new bounds are cut to the slide rect; e.g.
                    // (900,100,300,50) on a 1000-wide slide becomes (900,100,100,50), and bounds
                    // fully outside intersect to Empty, so nothing is forwarded.
                    if (slide.GetClipToBoundsHierarchy())
                    {
                        var newBounds = args.NewValue;
                        newBounds.Intersect(new Rect(0, 0, slide.Width, slide.Height));
                        if (newBounds.IsEmpty is false)
                        {
                            // A new args object carries the clipped new value; the old value
                            // passes through unchanged.
                            attractiveSpotTranslator
                                .OnBoundsChangedHandler(topElement,
                                    new ValueChangedRoutedEventArgs
                                        <Rect>(args.RoutedEvent, args.OldValue, newBounds));
                        }
                    }
                    else
                    {
                        attractiveSpotTranslator.OnBoundsChangedHandler(topElement, args);
                    }
                }
            };

            this.AttractiveSpotChangedHandler = (sender, args) =>
            {
                var slide = Slide.GetSlide((UIElement)args.Source);
                if (Equals(this._board.CurrentSlide, slide) is false)
                {
                    return;
                }

                // 输入法过程中文本内容和宽度是跳动的，这时候更新相机会有问题
                if (GetCanIgnoreSpotChanged((DependencyObject)args.Source) ||
                    GetCanIgnoreSpotChanged((DependencyObject)args.OriginalSource))
                {
                    return;
                }

                // Forwarded only after the current-slide check and the IME check have both passed.
                attractiveSpotTranslator.OnAttractiveSpotChangedHandler(sender, args);
            };
        }

        /// <summary>
        /// The constructor assigns lambdas straight to these events' backing delegates; Start and
        /// Stop pass them to AddHandler and RemoveHandler.
        /// </summary>
        public event ValueChangedRoutedEventHandler<Rect> AttractiveSpotChangedHandler;

        public event ValueChangedRoutedEventHandler<Rect> BoundsChangedHandler;

        /// <summary>
        /// 仅由单步添加 IME 的 TextElement 设置
        /// </summary>
        public static readonly DependencyProperty CanIgnoreSpotChangedProperty =
            DependencyProperty.RegisterAttached("CanIgnoreSpotChanged", typeof(bool), typeof(BoardAutoTranslator),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 仅由单步添加 IME 的 TextElement 设置
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetCanIgnoreSpotChanged(DependencyObject element, bool value) =>
            element.SetValue(BoardAutoTranslator.CanIgnoreSpotChangedProperty, value);

        /// <summary>
        /// 仅由单步添加 IME 的 TextElement 设置
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool GetCanIgnoreSpotChanged(DependencyObject element) =>
            (bool)element.GetValue(CanIgnoreSpotChangedProperty);

        /// <summary>
        /// Each call adds every handler again, so Start is meant to be paired with one Stop.
        /// </summary>
        public void Start()
        {
            this._board.CurrentSlideChanged += this.OnCurrentSlideChanged;
            this._board.AddHandler(Transformer.TransformStartedEvent, this._transformStartedHandler);
            this._board.AddHandler(Transformer.TransformCompletedEvent, this._transformCompletedHandler);
            this._board.AddHandler(Element.BoundsChanged2Event, this.BoundsChangedHandler);

            this._board.AddHandler(Slide.ElementsAddedEvent, this._elementsAddedHandler);
            this._board.AddHandler(Slide.ElementsRemovedEvent, this._elementsRemovedHandler);
            this._board.AddHandler(TextEditor.CaretBoundsChangedEvent, this.AttractiveSpotChangedHandler);
        }

        public void Stop()
        {
            this._board.CurrentSlideChanged -= this.OnCurrentSlideChanged;
            this._board.RemoveHandler(Transformer.TransformStartedEvent, this._transformStartedHandler);
            this._board.RemoveHandler(Transformer.TransformCompletedEvent, this._transformCompletedHandler);
            this._board.RemoveHandler(Element.BoundsChanged2Event, this.BoundsChangedHandler);

            this._board.RemoveHandler(Slide.ElementsAddedEvent, this._elementsAddedHandler);
            this._board.RemoveHandler(Slide.ElementsRemovedEvent, this._elementsRemovedHandler);
            this._board.RemoveHandler(TextEditor.CaretBoundsChangedEvent, this.AttractiveSpotChangedHandler);
        }

        private void OnCurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            // Deferred to Background priority on the new slide's dispatcher, so higher-priority
            // queued work runs before the recycle offset is measured.
            e.NewValue.Dispatcher.InvokeAsync(TranslateRecycleArea, DispatcherPriority.Background);
        }

        private async void OnElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            // BoardTranslator keeps only the latest offset, so this request replaces a pending
            // recycle offset; the snapshot lets the recycle run again once this translation
            // completes.
            bool isRecycleAreaTranslating = this._isRecycleAreaTranslating;
            this._isRecycleAreaTranslating = false;
            Rect itemsAreaBounds = e.Items.GetOutlineExternalBounds(true);
            // Returns an absolute target ContentOffset, or default when the items already fit, in
            // which case no animation starts but the task still completes.
            Vector offset = this._calculator.TranslateToBounds(itemsAreaBounds);

            await this._boardTranslator.Translate(offset);
            if (isRecycleAreaTranslating is true)
            {
                this.TranslateRecycleArea();
            }
        }

        private void OnElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            // The slide's own size in slide coordinates; removed items not fully inside it trigger
            // a recycle.
            var screenBounds = new Rect(0, 0, this._board.CurrentSlide.Width, this._board.CurrentSlide.Height);
            Rect itemsAreaBounds = e.Items.GetOutlineExternalBounds(true);

            // 如果画板没有包含物体区域，做一次回收区域缓动。
            if (screenBounds.Contains(itemsAreaBounds) is false)
            {
                this.TranslateRecycleArea();
            }
        }

        /// <summary>
        /// async void: the flag is cleared only after the translation task completes, and nothing
        /// awaits this method.
        /// </summary>
        private async void TranslateRecycleArea()
        {
            this._isRecycleAreaTranslating = true;
            Vector offset = this._calculator.RecycleArea();

            // ConfigureAwait(true) resumes on the captured context, so the flag is written back
            // there.
            await this._boardTranslator.Translate(offset).ConfigureAwait(true);
            this._isRecycleAreaTranslating = false;
        }

        private void OnTransformed()
        {
            this.TranslateRecycleArea();
        }
    }
}
