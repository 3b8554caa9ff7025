/*
 * Keeps a set of slide elements together as one movable, scalable and rotatable group, which can
 * be nested, saved, restored, ungrouped and partly deleted. Each group holds two views of its
 * members: a tree of direct members, where nested groups stay whole, and a flat list of atomic
 * leaves that sit in one internal Canvas in group-local coordinates. Grouping converts member
 * positions from slide space into group space, and ungrouping and partial deletion convert them
 * back, including the group's rotation. Child bounds changes trigger a deferred recomputation of
 * the group's own bounds on the dispatcher; a static update counter suppresses this while any
 * batch operation is running. Inner selection draws one selection box per selected atom on the
 * slide's selection layer, placed by transforms built from the group's location and rotation, and
 * undo/redo regroups the same instance by element ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Storage;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Windows.TextEditorPlus;

namespace Sytazo.Paint.Features.Elements;

/// <summary>
///     组合元素。由两个或以上的可交互元素组成。当按下并移动组合元素的时候，组合内的所有元素一起移动。
/// </summary>
public class GroupElement : GroupElementBase, ISavable<GroupSaveInfo>, IPermittedTransform, ISelectionTapping, ISelectionSensitive, ITransformSensitive, IMask, IGroupInnerSelection, ISelectionPadding, ILevelContainer, IEnumerable
{
    #region Main

    //we must avoid group, remove, action because these operation may cause element changed event
    private readonly ValueChangedRoutedEventHandler<Rect> _handler;
    /// <summary>
    /// Flat list of atomic members: nested groups are expanded down to their leaves. These leaves
    /// are the elements that are actually hosted in _elementHost.
    /// </summary>
    private List<Element> _elements;

    // this means real stored elements in this container.
    // for AtomicElement, this is the same as _elements;
    // for CompositeELement, this field stores elements as user group manually, and _elements field stores elements from original elements.
    private List<Element> _originalElements;
    /// <summary>
    /// Single Canvas child that hosts every atomic member, so that member Locations are relative to
    /// the group's top-left.
    /// </summary>
    private readonly Canvas _elementHost;
    /// <summary>
    /// Raised only around the Group() call in SetSaveInfo. It skips level insertion, the grouping
    /// event, self-bounds calculation and the slide-to-group coordinate conversion, because
    /// restored elements already carry their positions.
    /// </summary>
    private bool _isGroupFromSaveInfo;
    /// <summary>
    /// True between TransformStarted and TransformCompleted, as long as inner selection is enabled.
    /// OnBoundsChanged ignores child bounds changes while it is set.
    /// </summary>
    private bool _isTransforming;

    /// <summary>
    /// Cached slide; see CurrentSlide for how it is resolved lazily.
    /// </summary>
    private Slide _currentSlide;

    /// <summary>
    /// Set when a deferred AdjustActualBounds is queued and cleared when it runs. Bounds changes
    /// raised by that adjustment therefore do not queue another one.
    /// </summary>
    private bool _waitForUpdateBounds;
    /// <summary>
    /// Atoms whose inner-selected flag is true, kept in the order they were selected. It is filled
    /// and emptied only through InnerElementSelect and InnerElementUnselect.
    /// </summary>
    private readonly List<Element> _innerSelections = new List<Element>();

    // 用于记录组合状态下，框选状态的改变
    private bool _innerSelectEnabled;
    /// <summary>
    /// Per-element store for two items: the generated ISelectionBox and the TransformGroup
    /// currently appended to that box's RenderTransform.
    /// </summary>
    private readonly ParamsSet _paramsSet = new();

    /// <summary>
    /// Lazily created read-only wrapper over the live _innerSelections list, so callers see later
    /// changes without getting a copy.
    /// </summary>
    private IReadOnlyCollection<Element> _readOnlyInnerSelections;

    /// <summary>
    /// Static, so one nesting counter is shared by every GroupElement: a batch running in any group
    /// makes CanUpdate false for all groups until it ends.
    /// </summary>
    private static readonly InnerElementOperator _innerElementOperator = new();
    /// <summary>
    /// Remembers the scaled, unclamped bounds of each atom across successive resizes of the group.
    /// The next scale step starts from these values rather than from the bounds after
    /// TransformHelper.GetValidElementBounds has clamped them.
    /// </summary>
    private Dictionary<Element, Rect> _transformingElementsDictionary = new();

    /// <summary>
    /// Builds the empty shell: the host canvas, a default 6-unit padding and the load/unload hooks.
    /// _handler caches the delegate so that the same instance can be removed later by
    /// RemoveHandler.
    /// </summary>
    public GroupElement()
    {
        _elementHost = new Canvas();
        _elements    = new List<Element>();
        Children.Add(_elementHost);

        Padding =   new Thickness(6);
        Loaded  += GroupElement_Loaded;
        Unloaded += GroupElement_Unloaded;

        _handler             = OnBoundsChanged;
        InternalLevelStorage = new LevelStorage(this);
    }

    /// <summary>
    /// Inner selection boxes include the group's Rotation in their RotateTransform, so a rotation
    /// change re-applies every inner box. This is deferred to the dispatcher so it runs after the
    /// change has settled.
    /// </summary>
    private void GroupElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Rotation))
        {
            Dispatcher.InvokeAsync(() =>
            {
                ReselectInnerElements();
            });
        }
    }

    /// <summary>
    /// Undoes the subscriptions made in GroupElement_Loaded, using the cached _handler so the
    /// removal matches the delegate that was added.
    /// </summary>
    private void GroupElement_Unloaded(object sender, RoutedEventArgs e)
    {
        RemoveHandler(BoundsChanged2Event, _handler);
        PropertyChanged -= GroupElement_PropertyChanged;
    }

    /// <summary>
    /// Handles BoundsChanged2Event for both the group and its bubbling children. Changes are
    /// ignored while an adjustment is pending, during a transform, or inside any BeginUpdate batch.
    /// </summary>
    private void OnBoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
    {
        if (_waitForUpdateBounds)
        {
            // 在上一次 AdjustActualBounds() 的过程中触发的 OnBoundsChanged ，不应该再次触发 AdjustActualBounds()
            return;
        }

        if (_isTransforming)
        {
            return;
        }

        if (!_innerElementOperator.CanUpdate)
        {
            return;
        }

        // A change from a child means the members' extent may have moved. The group re-fits its
        // own bounds, realigns the inner boxes and drops the accumulated scale state, all in one
        // deferred pass. A change to the group's own bounds only needs the boxes realigned.
        if (!Equals(e.Source))
        {
            _waitForUpdateBounds = true;
            Dispatcher.InvokeAsync(() =>
            {
                AdjustActualBounds();
                ReselectInnerElements();
                _transformingElementsDictionary.Clear();
                _waitForUpdateBounds = false;
            });
        }
        else
        {
            Dispatcher.InvokeAsync(() =>
            {
                ReselectInnerElements();
            });
        }
    }

    /// <summary>
    /// Iterates over a snapshot from ToList, so the loop stays valid if the live list changes while
    /// the boxes are updated.
    /// </summary>
    private void ReselectInnerElements()
    {
        _innerSelections.ToList().ForEach(element =>
        {
            UpdateInnerSelectionBox(element);
        });
    }


    /// <summary>
    ///     初始化一个新的组合元素
    /// </summary>
    /// <param name="elements"> 要在组合元素内的元素 </param>
    public GroupElement([NotNull] IEnumerable<Element> elements)
        : this()
    {
        // Initialize throws ArgumentException when fewer than two elements are given, before any
        // grouping happens.
        Initialize(elements);
    }

    /// <summary>
    /// Materialises the input and requires at least two elements. It takes the slide from the first
    /// element, sorts the elements by slide level, then stores them as the tree and fills the flat
    /// atomic list from it.
    /// </summary>
    private void Initialize(IEnumerable<Element> elements)
    {
        var elementArr = elements.ToList();
        if (elementArr.Count < 2)
        {
            throw new ArgumentException("组合功能至少需要包含两个元素");
        }

        CurrentSlide = Slide.GetSlide(elementArr.First());
        elementArr   = LevelManager.GetLevelSortedElements(CurrentSlide, elementArr);
        SetOriginalElements(elementArr);
    }

    /// <summary>
    /// Lazily resolves the slide: first the group's own visual ancestor, then, if that is missing
    /// and the group has atoms, the first atom's slide. A non-null result is cached until it is set
    /// again.
    /// </summary>
    private Slide CurrentSlide
    {
        get
        {
            if (_currentSlide == null)
            {
                _currentSlide = Slide.GetSlide(this);
                if (_currentSlide == null && _elements.Any())
                {
                    _currentSlide = Slide.GetSlide(_elements.First());
                }
            }

            return _currentSlide;
        }
        set => _currentSlide = value;
    }


    /// <summary>
    /// Writes base.Bounds directly, bypassing the overriding setter, so the children are not
    /// rescaled as they are by OnGroupElementBoundsChanged.
    /// </summary>
    private void SetBaseBounds(Rect value)
    {
        base.Bounds = value;
    }

    /// <summary>
    ///     获取或设置组合元素框出来的内边距距离
    /// </summary>
    public Thickness Padding { get; set; }

    private ISelectionBoxGenerator2 SelectionBoxGenerator { get; set; }

    private bool IsSelfSelected { get; set; }

    /// <summary>
    /// Replaces the member tree and rebuilds the flat atomic list from it, expanding nested groups
    /// depth-first.
    /// </summary>
    private void SetOriginalElements(List<Element> elements)
    {
        _originalElements = elements;
        _elements.Clear();
        GetAtomicElements(elements, _elements);
    }

    public override ICollection<Element> Elements => _elements;

    /// <summary>
    /// Starts from the intersection rules in the members' GetPermittedTransform. If any atom has a
    /// rotation other than zero, the four edge-resize flags are removed and Rotate is added.
    /// </summary>
    public PermittedTransforms PermittedTransform
    {
        get
        {
            var allRotation = _elements.Any(x => !Nearly.Equals(x.Rotation, 0));
            var permittedTransform = _elements.GetPermittedTransform();
            if (allRotation)
            {
                permittedTransform = (permittedTransform & ~(PermittedTransforms.Resize_Upper | PermittedTransforms.Resize_Left | PermittedTransforms.Resize_Bottom | PermittedTransforms.Resize_Right)) | PermittedTransforms.Rotate;
            }

            // HasFlag with a combined mask is true only when all three flipping flags are set on
            // one atom. If at least one atom has all three, the group gets all three as well.
            if (_elements.Any(x => x.GetPermittedTransform().HasFlag(PermittedTransforms.ProportionFlipping_Horizontal | PermittedTransforms.ProportionFlipping_Vertical | PermittedTransforms.ProportionFlipping_Ultrahorizontal)))
            {
                permittedTransform |= PermittedTransforms.ProportionFlipping_Horizontal | PermittedTransforms.ProportionFlipping_Vertical | PermittedTransforms.ProportionFlipping_Ultrahorizontal;
            }

            return permittedTransform;
        }
    }

    // Bounds 代表着该元素相对于白板的坐标和布局大小，
    // 由于 GroupElement 的部分算法，需要采用 Bounds 中的 X ， Y 来做 TransformGroup 时的参数，而组合框与组合框内部子元素的进行坐标变换时，有用到
    // 因此GrounpElement的算法中会有与Bounds 相绑定的部分，此外再准备一个浅拷贝的 BaseBounds 属性，来与 Bounds 分离开来
    // 保证当 GroupElement 内部子元素 Bounds 发生变化后，能通过获取 BaseBounds 获得旧的 Bounds
    public override Rect Bounds
    {
        get => base.Bounds;
        // When the group is loaded and the new bounds differ, the children are rescaled from the
        // old bounds before the base value changes, because OnGroupElementBoundsChanged needs both
        // the old and the new rectangle.
        set
        {
            if (IsLoaded)
            {
                if (!Bounds.Equals(value))
                {
                    OnGroupElementBoundsChanged(Bounds, value);
                }
            }

            base.Bounds = value;
        }
    }

    private Rect BaseBounds => base.Bounds;

    /// <summary>
    /// Combines the lock state with the setting captured at load time: a locked group never allows
    /// inner selection.
    /// </summary>
    public bool CanInnerSelect
    {
        get
        {
            // 如果组合元素被锁定, 那不具备组合的Interactivity效果.
            if (this.GetIsLocked())
            {
                return false;
            }

            return _innerSelectEnabled;
        }
        private set => _innerSelectEnabled = value;
    }


    /// <summary>
    /// Returning null turns off WPF layout clipping, so atoms that extend past the group's layout
    /// size are still drawn.
    /// </summary>
    protected override Geometry GetLayoutClip(Size size)
    {
        // do not create clip
        return null;
    }


    // the method that GroupElement call to decide whether to redraw SelectionBox
    private void GroupElement_Loaded(object sender, RoutedEventArgs e)
    {
        // The setting is read on every load. With inner selection disabled the generator stays
        // null, and InnerElementSelect and the ?. calls in the transform handlers depend on that.
        _innerSelectEnabled = this.GetSettings<GroupSettings>().IsInnerSelectionEnabled;

        // ISelectionBox中的 Selected = null 时，  GroupElement needs to regenerate SelectionBox
        // Selected = false/true ， GroupElement needs to use the current SelectionBox
        if (_innerSelectEnabled)
        {
            SelectionBoxGenerator = (ISelectionBoxGenerator2)this.GetSelectionBoxGenerator();
        }
        else
        {
            // null的时候， 组合框并不会进行重绘
            SelectionBoxGenerator = null;
        }


        CurrentSlide                  =  Slide.GetSlide(this);
        // Unsubscribes before subscribing, so that a group loaded more than once does not end up
        // with duplicate handlers.
        PropertyChanged               -= GroupElement_PropertyChanged;
        PropertyChanged               += GroupElement_PropertyChanged;
        RemoveHandler(BoundsChanged2Event, _handler);
        AddHandler(BoundsChanged2Event, _handler);
    }

    /// <summary>
    /// Rescales every atom in proportion to the group's size change. An empty old rectangle, a zero
    /// size on either side, or a size that is nearly unchanged (a plain move) leaves the children
    /// untouched.
    /// </summary>
    private void OnGroupElementBoundsChanged(Rect oldBounds, Rect newBounds)
    {
        if (oldBounds.IsEmpty)
        {
            return;
        }

        if (oldBounds.Size == default || newBounds.Size == default || Nearly.Equals(oldBounds.Size, newBounds.Size))
        {
            return;
        }

        _elements.ForEach(element =>
        {
            // The first scale step of a transform seeds the dictionary with the atom's current
            // bounds. Later steps continue from the stored unclamped result.
            if (!_transformingElementsDictionary.ContainsKey(element))
            {
                _transformingElementsDictionary.Add(element, element.Bounds);
            }

            var elementBounds = _transformingElementsDictionary[element];
            var newElementBounds = GetScaledBounds(elementBounds, oldBounds, newBounds);
            _transformingElementsDictionary[element] = newElementBounds;
            element.Bounds                           = TransformHelper.GetValidElementBounds(element, newElementBounds);
        });
    }

    /// <summary>
    /// Returns default(Size) for an empty group; otherwise it uses the members' combined minimum
    /// size, which TransformStarted stores on TransformHelper.TransformMinimumSizeProperty.
    /// </summary>
    private Size GetTransformMinimumSize()
    {
        if (!_elements.Any())
        {
            return default;
        }

        return _elements.GetTransformMinimumSize();
    }


    /// <summary>
    /// Maps an atom rectangle proportionally from the old group size to the new one. Example: an
    /// atom at (10,20,30,40) in a 100×200 group gives the factors (0.1,0.1,0.3,0.2); for a new
    /// 200×100 group the result is (20,10,60,20).
    /// </summary>
    private Rect GetScaledBounds(Rect elementBounds, Rect oldGroupBounds, Rect newGroupBounds)
    {
        var coefficientRect = new Rect(elementBounds.X / oldGroupBounds.Width, elementBounds.Y / oldGroupBounds.Height, elementBounds.Width / oldGroupBounds.Width,
                                       elementBounds.Height / oldGroupBounds.Height);

        return new Rect(newGroupBounds.Width * coefficientRect.X, newGroupBounds.Height * coefficientRect.Y, newGroupBounds.Width * coefficientRect.Width,
                        newGroupBounds.Height * coefficientRect.Height);
    }

    /// <summary>
    /// Union of the atoms' outline bounds. When the group has a visual parent, each rectangle is
    /// first moved by the group's Bounds X/Y so that it is expressed in the parent's space. Union
    /// starts from Rect.Empty, so the first rectangle becomes the result.
    /// </summary>
    private Rect GetSelfBounds()
    {
        if (Parent == null)
        {
            return _elements.GetOutlineExternalBounds();
        }

        var rect = Rect.Empty;
        foreach (var element in _elements)
        {
            var elementRect = element.Outline.GetExternalBounds();
            var offset      = Bounds;
            elementRect.Offset(offset.X, offset.Y);
            rect.Union(elementRect);
        }

        return rect;
    }
    
    /// <summary>
    /// Gives an atom's bounds in slide space. Only a positive group rotation takes the rotating
    /// branch; zero or negative rotation returns the plain visual-tree translation.
    /// </summary>
    private Rect TransformBoundsFromGroupElementToSlide(Element element, GroupElement groupElement, Slide slide)
    {
        // 特殊处理第一层的组合，规避旋转后会造成变换的bug
        if (groupElement.Rotation > 0)
        {
            var rect = groupElement.BaseBounds;
            var center = rect.Center();
            
            var elementBounds = element.Bounds;
            var elementRect = TranslateElementBounds(elementBounds, groupElement, slide);
            var rotationElementRect = elementRect.RotateAt(groupElement.Rotation, center);
            
            // The offsets keep the returned rectangle at the atom's own size, centred on the
            // rotated box. Example: a 40-wide atom whose rotated box spans 100–160 gets offsetX
            // 10, so the result spans 110–150 and keeps the centre at 130.
            var offsetX = (rotationElementRect.Width - elementBounds.Width) / 2;
            var offsetY = (rotationElementRect.Height - elementBounds.Height) / 2;
            rotationElementRect.Offset(offsetX, offsetY);
            
            return new Rect(rotationElementRect.Left, rotationElementRect.Top, elementBounds.Width, elementBounds.Height);
        }
        else
        {
            var elementBounds = element.Bounds;
            return TranslateElementBounds(elementBounds, groupElement, slide);
        }
    }


    /// <summary>
    /// Re-fits the group to its content. It measures the content extent, shifts every atom so the
    /// smallest outline left/top becomes zero in the canvas, and stores the measured extent as the
    /// group's base bounds without rescaling the children. An empty group is left as it is.
    /// </summary>
    private void AdjustActualBounds()
    {
        if (!_elements.Any())
        {
            return;
        }

        // Measured before the atoms are shifted, so the result still describes where the content
        // was.
        var contentActualBounds = GetSelfBounds();
        var top = _elements.Min(e => e.Outline.GetExternalBounds().Top);
        var left = _elements.Min(e => e.Outline.GetExternalBounds().Left);

        _elements.ForEach(e =>
        {
            // Example: if the smallest outline left and top are 5 and 8, every atom Location moves
            // by (−5,−8), leaving the content flush with the canvas origin.
            e.Location = new Point(e.Location.X - left, e.Location.Y - top);
        });

        // 组合转化为一个复合元素时，需要将groupElement左上角进行Reset， 所以需要对ActualBounds进行修正
        if (Math.Abs(Rotation) > 1e-6)
        {
            // With a non-trivial rotation, rotating about the origin and rotating about the
            // group's current centre give different left/top values. The content rectangle is
            // shifted by that difference so the re-fitted group stays where it was drawn.
            var groupCurrentCenter = Bounds.Center();
            var rectBeforeReset = contentActualBounds.Rotate(Rotation);
            var rectAfterReset = contentActualBounds.RotateAt(Rotation, groupCurrentCenter);

            var offsetX = rectAfterReset.Left - rectBeforeReset.Left;
            var offsetY = rectAfterReset.Top - rectBeforeReset.Top;

            contentActualBounds.Offset(offsetX, offsetY);
        }

        SetBaseBounds(contentActualBounds);
    }


    /// <summary>
    /// Serialises the group inside an update batch so that bounds events during saving are ignored.
    /// An empty group produces an empty GroupSaveInfo.
    /// </summary>
    public GroupSaveInfo GetSaveInfo()
    {
        using (_innerElementOperator.BeginUpdate())
        {
            if (!_elements.Any())
            {
                return new GroupSaveInfo();
            }

            // Pre-order walk of the member tree. Nested groups are listed themselves before their
            // members, so the reorganize source holds both groups and atoms.
            List<Element> GetFlattenElementList()
            {
                var elementList = new List<Element>();
                foreach (var element in _originalElements)
                {
                    elementList.AddRange(GetFlattenElements(element));
                }

                return elementList;
            }
            
            static IEnumerable<ElementSaveInfo> ToElementSaveInfos(List<Element> elements)
            {
                return elements.Select(element =>
                {
                    var info = element.GetElementSaveInfo();

                    // element 的 level 属性为 null 时，保存信息不会保存 level
                    info.Level = null;
                    return info;
                }).ToList();
            }

            // Atom save infos are created once from the flat list, then placed into the nested
            // save structure by BuildGroupSaveInfo using ids.
            var innerElementSaveInfos = ToElementSaveInfos(_elements);
            var groupSaveInfo = new GroupSaveInfo { Elements = new List<ElementSaveInfo>() };
            var sort = GetSortedOriginalElements();
            BuildGroupSaveInfo(sort, innerElementSaveInfos, groupSaveInfo, Location);

            // The group's own rectangle comes from BaseBounds, the value that was last set
            // directly rather than through the rescaling setter.
            groupSaveInfo.X      = BaseBounds.X;
            groupSaveInfo.Y      = BaseBounds.Y;
            groupSaveInfo.Width  = BaseBounds.Width;
            groupSaveInfo.Height = BaseBounds.Height;
            groupSaveInfo.Id     = Id;

            groupSaveInfo.ReorganizedElementSource = new GroupElementReorganizedElementSource(this, GetFlattenElementList());

            return groupSaveInfo;
        }
    }


    //战术级重组的功能, ReorganizedElementSource 的数据结构能很好地使用。

    public void SetSaveInfo(GroupSaveInfo saveInfo)
    {
        IReadOnlyList<Element> recoveredReorganizedElementList = null;

        // 如果存在 ReorganizedElementSource 恢复后的元素若在 ReorganizedElementSource 中，则用 ReorganizedElementSource 中对应的元素
        // （因为这样对应的 UI 以及成员变量会和 ReorganizedElementSource 记录一致），否则走常规恢复逻辑。
        // 注意：ReorganizedElementSource 只包含了原子元素，并且只有在恢复该原子元素重组之前的组合后，这些原子元素的更改才能顺利进行
        // （新建在 ReorganizedElementSource 中不存在的元素，则不需要给 ReorganizedElementSource 设置值了，自然也不走该逻辑）。
        var reorganizedElementSource = saveInfo.ReorganizedElementSource;
        // The reorganize list is used only when the save info was produced by this same instance;
        // otherwise restoring builds fresh elements.
        if (reorganizedElementSource != null && reorganizedElementSource.OriginGroupElement == this)
        {
            recoveredReorganizedElementList = reorganizedElementSource.ReorganizedElementList;
        }

        SetSaveInfo(saveInfo, recoveredReorganizedElementList);
    }


    /// <summary>
    /// Rebuilds the group from save info inside an update batch. Null input does nothing. Zero or
    /// one stored member, or fewer than two atoms after conversion, throws
    /// InvalidOperationException. The atom list, the member tree, the location and the base bounds
    /// are all rebuilt before Group() runs with the save-info flag set.
    /// </summary>
    internal void SetSaveInfo(GroupSaveInfo saveInfo, [CanBeNull] IReadOnlyList<Element> reorganizedElementList)
    {
        using (_innerElementOperator.BeginUpdate())
        {
            if (saveInfo == null)
            {
                return;
            }


            if (saveInfo.Elements == null || !saveInfo.Elements.Any())
            {
                throw new InvalidOperationException("不能将空的 Elements 集合恢复成一个组合。");
            }

            if (saveInfo.Elements.Count < 2)
            {
                throw new InvalidOperationException($"组合功能至少需要包含两个元素。然而存储只包含 {saveInfo.Elements.Count} 个元素");
            }

            var dicPoints = new Dictionary<string, Point>();
            // Turns nested relative positions into absolute ones keyed by id, so that each atom
            // below can be placed with one lookup.
            ElementCoorAbsolute(saveInfo.Elements, dicPoints);

            _elements = GetElements();
            if (_elements.Count < 2)
            {
                throw new InvalidOperationException("组合内由于存储元素异常，导致组合内不足两个元素，无法构成组合");
            }

            // Each atom's Location becomes its saved X/Y plus the X/Y of every enclosing nested
            // group save info.
            _elements.ForEach(e => { e.Location = dicPoints[e.Id]; });

            _originalElements = new List<Element>();
            GetOriginalElements(saveInfo.Elements, _elements, _originalElements);

            RemoveAllFromInternalContainer();

            Location = new Point(saveInfo.X, saveInfo.Y);
            SetBaseBounds(new Rect(saveInfo.X, saveInfo.Y, saveInfo.Width, saveInfo.Height));

            // The flag is cleared right after Group(), so later grouping calls go through the
            // normal coordinate conversion again.
            _isGroupFromSaveInfo = true;
            Group();
            _isGroupFromSaveInfo = false;

            // Flattens the atom save infos, then either reuses a matching element from the
            // reorganize list (and applies the save info to it) or creates a new one. Save infos
            // that yield no element are skipped.
            List<Element> GetElements()
            {
                var ele = new List<Element>();

                // 如果 saveInfo 的 Elements 太大，会导致后面的 foreach 需要很长时间。于是加点判断减少用不着的元素。
                List<ElementSaveInfo> atomicElementSaveInfoList = new List<ElementSaveInfo>();
                GetAtomicElements(saveInfo.Elements, atomicElementSaveInfoList);
                atomicElementSaveInfoList.ForEach(e =>
                {
                    var element = GetReorganizedElement(e.Id);
                    if (element == null)
                    {
                        element = e.ToElement();
                    }
                    else
                    {
                        element.SetElementSaveInfo(e);
                    }

                    if (element != null)
                    {
                        ele.Add(element);
                    }
                });
                return ele;
            }

            [CanBeNull]
            Element GetReorganizedElement(string id)
            {
                // Reuse also requires CanInnerSelect, so with inner selection off every atom is
                // recreated from its save info.
                if (reorganizedElementList != null && CanInnerSelect)
                {
                    return reorganizedElementList.FirstOrDefault(t => t.Id == id);
                }

                return null;
            }

            // Mirrors the save-info tree onto elements. Each nested GroupSaveInfo becomes a group
            // (reused by id or new) with cleared lists, filled recursively. Atom entries are
            // matched by id in the rebuilt flat list and dropped if not found.
            void GetOriginalElements(IEnumerable<ElementSaveInfo> elementSaveInfos, List<Element> elements, List<Element> originalElements)
            {
                foreach (var elementSaveInfo in elementSaveInfos)
                {
                    if (elementSaveInfo is GroupSaveInfo info)
                    {
                        var groupElement = (GroupElement)GetReorganizedElement(info.Id) ?? new GroupElement();
                        groupElement._elements         = new List<Element>();
                        groupElement._originalElements = new List<Element>();

                        groupElement.RemoveAllFromInternalContainer();
                        originalElements.Add(groupElement);
                        GetOriginalElements(info.Elements, elements, groupElement._originalElements);
                    }
                    else
                    {
                        var element = elements.Find(e => e.Id == elementSaveInfo.Id);
                        if (element != null)
                        {
                            originalElements.Add(element);
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Interactive

    /// <summary>
    /// Records self-selection; Tapped only handles inner hits while this is true.
    /// </summary>
    public void Selected()
    {
        IsSelfSelected = true;
    }

    /// <summary>
    /// Clears self-selection, clears every atom's inner-selected flag (which removes their boxes)
    /// and takes every atom out of text editing.
    /// </summary>
    public void Unselected()
    {
        IsSelfSelected = false;
        foreach (var element in _elements)
        {
            element.SetIsGroupInnerSelected(false);
            ExitEditMode(element);
        }

        // 避免：撤销到第1步时，白板中所有历史都丢失
        CurrentSlide.DetachSelectionBoxLayerWhenEmpty();
    }


    // Visible 不影响内部交互
    // Visibility = Hidden 会影响到内部控件的交互
    private void SetInnerSelectionVisiblity(Element element, bool visible)
    {
        // Returns quietly when no box was generated for this element yet.
        var selectionBox = (UIElement)_paramsSet.Get<ISelectionBox>(element);
        if (selectionBox == null)
        {
            return;
        }

        if (visible)
        {
            selectionBox.Visibility = Visibility.Visible;

            // 避免：点击新建页面时，左上角裁切图标缺失
            selectionBox.UpdateLayout();
        }
        else
        {
            selectionBox.Visibility = Visibility.Hidden;
        }
    }

    /// <summary>
    /// Null is ignored. Passing the group itself selects all atoms at once, while an atom is marked
    /// inner-selected and then selected alone.
    /// </summary>
    public override void InnerSelect([CanBeNull] Element innerElement)
    {
        if (innerElement is null)
        {
            return;
        }

        // 若选择的元素是组合本身， 组合内部所有元素进行选择
        if (!ReferenceEquals(innerElement, this))
        {
            innerElement.SetIsGroupInnerSelected(true);
            this.InnerSelect(this, innerElement);
        }
        else
        {
            // select all inner elements
            this.InnerSelect(this, _elements.ToArray());
        }
    }

    /// <summary>
    /// Groups the current members and optionally adds the group to its slide. The returned
    /// GroupResult undoes by ungrouping this instance.
    /// </summary>
    public override ElementGroupingResult Group(bool isAutoAddToSlide)
    {
        Group();
        if (isAutoAddToSlide)
        {
            CurrentSlide.Add(this);
        }

        return new GroupResult(CurrentSlide, this);
    }


    /// <summary>
    /// Ungroups and optionally selects the released elements. The UnGroupResult records their ids
    /// so that undo can find them again on the slide.
    /// </summary>
    public override ElementGroupingResult Ungroup(bool isNewLevelRequired, bool isAutoSelect = true)
    {
        var list = UngroupInternal(isNewLevelRequired);
        if (isAutoSelect)
        {
            CurrentSlide.AppendSelect(list.ToArray());
        }

        return new UnGroupResult(CurrentSlide, this, list);
    }


    /// <summary>
    /// Order matters: levels and the grouping event first, then slide coordinates for atoms still
    /// inside other groups, then the group's own rectangle, then detaching the members from their
    /// old parents, and finally adding them to the canvas in group-local coordinates. The whole
    /// sequence runs inside an update batch, so the bounds events it causes are ignored.
    /// </summary>
    public override void Group()
    {
        // Location is set to the members' outline top-left before Bounds is computed from them.
        void SetSelfBounds(List<Element> elements)
        {
            var temp = elements.GetOutlineExternalBounds();
            var firstElementLocation = temp.Location;
            Location = firstElementLocation;
            Bounds = GetSelfBounds();
        }

        void RemoveElementFromParent(List<Element> elements)
        {
            foreach (var element in elements)
            {
                RemoveFromParent(element);
            }
        }

        void AddElements(List<Element> elements)
        {
            RemoveAllFromInternalContainer();
            elements.ForEach(e =>
            {
                e.SetIsGroupInnerElement(true);

                // if group from save info, do not coordinate
                if (!_isGroupFromSaveInfo)
                {
                    CoordinateFromSlideToGroupElement(e);
                }

                AddToInternalContainer(e);
            });
        }
        
        using (_innerElementOperator.BeginUpdate())
        {
            // Places the new group just below the element that sat above the topmost member, so
            // that it keeps the members' stacking position among the other slide elements.
            if (!_isGroupFromSaveInfo)
            {
                // 避免：回退操作造成组合的元素层级混乱
                var topElement = LevelManager.GetTopElement(CurrentSlide, _originalElements);
                var upLevelElement = CurrentSlide.LevelStorage.GetUpLevelElement(topElement);
                if (upLevelElement != null)
                {
                    LevelManager.SetInitializedLevelProperties(this,
                        InitializedLevelProperties.AddBefore(upLevelElement));
                }

                // 增加删除、增加、删除、增加 会导致历史丢失
                ((UIElement)CurrentSlide)?.RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupEvents.GroupingEvent, this, _elements));
            }

            // 组合时调整组合内坐标，坐标转化流程：
            // 白板坐标系-> 组合坐标系（父）-> 组合坐标系（子）--> 内部元素坐标系
            // 注意：只能在组合生成时候进行计算，以最后一次父类组合算法的输出为结果进行转换，否则可能会导致在子组合之后的折叠不是预期设定的结果
            CoordinateFromGroupElementToSlide(_elements);

            // this is a simple group from elements
            if (!_isGroupFromSaveInfo)
            {
                // 因为 GroupElement 的子元素会有旋转效果，导致 GroupElement 的 Bounds 与 Elements 不符
                SetSelfBounds(_elements);
            }

            // Snapshot taken because detaching from the old parents can re-layout the slide and
            // change atom bounds; the values are written back right after.
            var tmpBounds = new Dictionary<Element, Rect>();
            _elements.ForEach(e =>
            {
                tmpBounds.Add(e, e.Bounds);
            });
            // RemoveElementFromParent 会触发 _elements 中的 Slide 重排版，导致 Element 的 Bounds 发生变化
            // 所以需要将 Bounds 存储下来，然后在RemoveElementFromParent之后设置回去
            RemoveElementFromParent(_originalElements);
            _elements.ForEach(e =>
            {
                e.Bounds = tmpBounds[e];
            });

            AddElements(_elements);
            // 解决方案：增加 [删除-增加] 的 事件类型， 处理 SetLayout
            CurrentSlide?.RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupEvents.GroupedEvent, this,
                _elements));
        }
    }

    /// <summary>
    /// Replaces the members (at least two are required) and groups them. The undo result uses this
    /// overload to regroup the same instance.
    /// </summary>
    public void Group([NotNull] IEnumerable<Element> elements)
    {
        Initialize(elements);
        Group();
    }

    /// <summary>
    /// Detaches an element from the nearest owner found: first an ancestor group, then an ancestor
    /// slide, then direct membership of CurrentSlide. If none is found it throws only in debug
    /// builds and otherwise does nothing.
    /// </summary>
    private void SimpleRemoveFromParent(Element element)
    {
        if (element.Parent == null)
        {
            return;
        }

        var parentGroup = element.Parent.VisualAncestor<GroupElement>();
        if (parentGroup != null)
        {
            parentGroup.Remove(element);
            return;
        }

        var parentSlide = element.Parent.VisualAncestor<Slide>();
        if (parentSlide != null)
        {
            parentSlide.Remove(element);
            return;
        }

        if (CurrentSlide.Contains(element))
        {
            CurrentSlide.Remove(element);

            return;
        }

        //当组合是选中状态，并且选中组合内的某个元素返回组合，敏捷贴图的粘贴引用会属于正在组合的场景，组合内的某个元素的parent会为null
        if (DebuggingProperties.IsDebug)
        {
            throw new ArgumentException("不能移除一个没有在组合元素和页面找到的元素");
        }
    }

    // the element does not know the size of the groupElement bounds.
    // the groupElement just remove it from the DOM Tree, and wait until this element change.
    private void RemoveFromParent(Element element)
    {
        // Nested groups are emptied depth-first before they are detached themselves, so their
        // atoms are free to be re-hosted by this group.
        if (element is GroupElement groupElement)
        {
            // remove all child.
            foreach (var e in groupElement._originalElements)
            {
                RemoveFromParent(e);
            }
        }

        SimpleRemoveFromParent(element);
    }

    /// <summary>
    /// Clears both group flags, drops the atom from the flat list and from the canvas. The member
    /// tree is not changed here; callers update _originalElements themselves.
    /// </summary>
    private void Remove(Element element)
    {
        element.SetIsGroupInnerElement(false);
        element.SetIsGroupInnerSelected(false);
        _elements.Remove(element);
        RemoveFromInternalContainer(element);
    }

    /// <summary>
    /// Moves an atom into another group's canvas, level storage and flat list, with inner selection
    /// cleared.
    /// </summary>
    private void Add(Element element, GroupElement groupElement)
    {
        element.SetIsGroupInnerElement(true);
        element.SetIsGroupInnerSelected(false);
        groupElement.AddToInternalContainer(element);
        groupElement._elements.Add(element);
    }

    // 当以 originalElements 重新构造一个组合时重新进行编组，如 记录组合添加的历史记录
    private void AddToContainer()
    {
        RemoveAllFromInternalContainer();

        _elements.ForEach(element =>
        {
            // 避免：教师点击撤回键后调整组合位置无效
            if (!_isGroupFromSaveInfo)
            {
                element.Location = new Point(element.Location.X - Location.X, element.Location.Y - Location.Y);
            }

            element.SetIsGroupInnerElement(true);
            AddToInternalContainer(element);
        });
    }

    // Shared by UngroupInternal() and SetSaveInfo()
    // only the CurrentSlide[AtomicElement] -> GroupElement[GroupElement] procedure need to track the level
    // other times need to add element to GroupElement's containers only
    private void AppendToSlideFromGroupElement(Element element, bool isElementUseNewLevel)
    {
        // Slide coordinates are computed while the atom is still in the group's visual tree,
        // before Remove detaches it.
        CoordinateFromGroupElementToSlide(element);
        Remove(element);
        AddToSlide(element, isElementUseNewLevel);
    }

    /// <summary>
    /// After it is added to the slide, the element is moved one level below this group when a new
    /// level is required; as the existing comment notes, this must follow slide.Add.
    /// </summary>
    private void AddToSlide(Element element, bool isNewLevelRequired)
    {
        var slide = CurrentSlide;

        slide.Add(element);

        // 由于撤销后 element 会加入页面，然后触发 PrepareSelection 的机制，会使得元素自动被选中。
        // 另外 下面的 MoveDown 要置于 slide.Add(element) 后，否则无效。
        // 因为解锁过程中解锁结果都在undoredo里面记录了，只要调undo/redo就没有问题了。
        if (isNewLevelRequired)
        {
            slide.LevelStorage.MoveDown(element, this);
        }
    }


    /// <summary>
    /// Dissolves the top level only. Members are processed in level order: atoms go straight to the
    /// slide, and each nested group is re-hosted with its own atoms, repositioned for both
    /// rotations, re-fitted and added to the slide. The group is then removed from the slide and a
    /// copy of its member tree is returned.
    /// </summary>
    private IList<Element> UngroupInternal(bool isNewLevelRequired)
    {
        // Re-hosts every atom reachable through nested groups directly in the target group's
        // canvas, removing it from this group first.
        void AppendToGroupElement(GroupElement targetGroupElement, IEnumerable<Element> originalElements)
        {
            foreach (var element in originalElements)
            {
                if (element is GroupElement group)
                {
                    AppendToGroupElement(targetGroupElement, group._originalElements);
                }
                else
                {
                    Remove(element);
                    Add(element, targetGroupElement);
                }
            }
        }

        // Takes a nested group's rotation off its atoms while keeping their drawn positions. The
        // atoms' slide bounds are unrotated around the origin to find their joint centre, that
        // centre is rotated back, and each atom is then unrotated around it and re-centred at its
        // own size.
        void InnerElementAdaptRotation(List<Element> groupInnerElements, double groupElementRotation)
        {
            var center = default(Point);
            var tmpRect = Rect.Empty;
            groupInnerElements.ForEach(e =>
            {
                var tB = TransformBoundsFromGroupElementToSlide(e, this, CurrentSlide);
                tmpRect.Union(tB.RotateAt(-groupElementRotation, center));
            });

            var tmpRectCenter = tmpRect.Center();
            var matrix = Matrix.Identity;
            matrix.RotateAt(groupElementRotation, center.X, center.Y);
            var newCenter = tmpRectCenter * matrix;
            groupInnerElements.ForEach(e =>
            {
                e.Rotation -= groupElementRotation;
                var tB = TransformBoundsFromGroupElementToSlide(e, this, CurrentSlide).RotateAt(-groupElementRotation,
                    newCenter);
                var originalBounds = e.Bounds;
                e.Bounds = new Rect(tB.Center().X - originalBounds.Width / 2.0,
                    tB.Center().Y - originalBounds.Height / 2.0, originalBounds.Width, originalBounds.Height);
            });
        }
        
        using (_innerElementOperator.BeginUpdate())
        {
            // Level order is fixed before anything moves, because later steps change the level
            // storage.
            var sortedGroupElements = GetSortedOriginalElements();

            if (CurrentSlide != null)
            {
                RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupEvents.UngroupingEvent, this, _elements));
                if (isNewLevelRequired)
                {
                    // ----UngroupInternal to others----
                    // 解决方案：先将图片素材向下移动，然后进行解组合，再向上移动图层彻底解决三层的交互bug
                    ExtractElementsToCorrectLayers(CurrentSlide, sortedGroupElements);
                }
            }

            // 为了折叠坐标方便 记录ReGrouped的组合的 Center
            var oldCenter = Bounds.Center();
            _elements.ForEach(e =>
            {
                e.SetIsGroupInnerSelected(false);
            });
            foreach (var elem in sortedGroupElements)
            {
                if (elem is GroupElement groupElement)
                {
                    //如果组合有Rotate， 则子集也会围绕旋转
                    if (Rotation > 0)
                    {
                        // 解组合时，如果是类似：GroupElement(Rotation = 0)[GroupElement(Rotation = 27)] -> GroupElement(Rotation = 0), GroupElement(Rotation = 27)的转换
                        var tmpList = new List<Element>();
                        GetAtomicElements(groupElement._originalElements, tmpList);

                        var oldRotation = Rotation;
                        Rotation = 0;
                        //需要折叠呈 如 GroupElement(Rotation = 0)[GroupElement(Rotation = 0)]的单层组合
                        var onlyChildRotation = groupElement.Rotation;
                        InnerElementAdaptRotation(tmpList, onlyChildRotation);
                        groupElement.Bounds = tmpList.GetOutlineExternalBounds();
                        var totalUngroupingBounds = tmpList.GetOutlineExternalBounds();
                        // Since rect has rotation, so we need get the center-rotation rect to calc the pos center
                        var center = GeometryCalculatorExtensions.Rotate(totalUngroupingBounds.Rotate(-oldRotation).Center(), oldCenter,
                            oldRotation);
                        var offset = center - totalUngroupingBounds.Rotate(-oldRotation).Center();

                        groupElement.Rotation += oldRotation;
                        groupElement.Location += offset;
                        groupElement.Bounds = new Rect(groupElement.Location.X, groupElement.Location.Y,
                            totalUngroupingBounds.Width, totalUngroupingBounds.Height);
                        // ----重新进行编组处理----
                        AppendToGroupElement(groupElement, groupElement._originalElements);

                        //最终更改很多第一层元素的Bounds，与 SetSaveInfo 类似，即当第一层嵌套的时候，第二层元素的Bounds将和实际渲染不符
                        tmpList.ForEach(m =>
                        {
                            m.Location += offset;
                        });


                        groupElement.AdjustActualBounds();
                        AddToSlide(groupElement, isNewLevelRequired);

                        Rotation = oldRotation;
                    }
                    else
                    {
                        // Without an outer rotation the nested group is simply placed at its
                        // atoms' combined outline and refilled.
                        var tmpList = new List<Element>();
                        GetAtomicElements(groupElement._originalElements, tmpList);
                        InnerElementAdaptRotation(tmpList, groupElement.Rotation);
                        var totalUngroupingBounds = tmpList.GetOutlineExternalBounds();
                        groupElement.Location = totalUngroupingBounds.Location;
                        groupElement.Bounds = totalUngroupingBounds;

                        AppendToGroupElement(groupElement, groupElement._originalElements);
                        groupElement.AdjustActualBounds();
                        AddToSlide(groupElement, isNewLevelRequired);
                    }
                }
                else
                {
                    // Atoms go to the slide directly, converting coordinates and level in
                    // AppendToSlideFromGroupElement.
                    AppendToSlideFromGroupElement(elem, isNewLevelRequired);
                }
            }

            if (CurrentSlide.Contains(this))
            {
                CurrentSlide.Remove(this);
            }

            // Returns a copy of the member tree (nested groups stay whole), which is what callers
            // select and what undo records by id.
            var resultList = new List<Element>();
            resultList.AddRange(_originalElements);

            if (CurrentSlide != null)
            {
                RaiseEvent(new ElementGroupChangedRoutedEventArgs(GroupEvents.UngroupedEvent, this, _elements));
            }

            return resultList;
        }
    }

    // unbind group
    public override IList<Element> Ungroup()
    {
        // Ungroups with new levels, but unlike the two-argument overload it neither selects the
        // results nor returns an undo record.
        return UngroupInternal(true);
    }

    /// <summary>
    /// Gives each released member initial level properties that insert it before the element above
    /// this group, so they end up where the group was stacked. Nothing changes when no element is
    /// above the group.
    /// </summary>
    private void ExtractElementsToCorrectLayers(Slide slide, List<Element> elements)
    {
        var upLevelElement = slide.LevelStorage.GetUpLevelElement(this);
        if (upLevelElement != null)
        {
            foreach (var element in elements)
            {
                LevelManager.SetInitializedLevelProperties(element,
                    InitializedLevelProperties.AddBefore(upLevelElement));
            }
        }
    }

    private void RemoveFromInternalContainer(Element element)
    {
        _elementHost.Children.Remove(element);
    }

    /// <summary>
    /// Canvas membership and level storage are updated together, so the group's level comparer can
    /// order its members.
    /// </summary>
    private void AddToInternalContainer(Element element)
    {
        _elementHost.Children.Add(element);
        InternalLevelStorage.AddElement(element);
    }

    private void RemoveAllFromInternalContainer()
    {
        _elementHost.Children.Clear();
    }


    /// <summary>
    /// Depth-first expansion of nested groups into their atoms, in tree order, appended to the
    /// given list.
    /// </summary>
    private void GetAtomicElements(IEnumerable<Element> elements, List<Element> list)
    {
        foreach (var element in elements)
        {
            if (element is GroupElement groupElement)
            {
                GetAtomicElements(groupElement._originalElements, list);
            }
            else
            {
                list.Add(element);
            }
        }
    }

    /// <summary>
    /// Same expansion over save infos, used so that only atom entries are turned into elements when
    /// restoring.
    /// </summary>
    private void GetAtomicElements(IEnumerable<ElementSaveInfo> elementSaveInfos, List<ElementSaveInfo> list)
    {
        foreach (var elementSaveInfo in elementSaveInfos)
        {
            if (elementSaveInfo is GroupSaveInfo saveInfo)
            {
                GetAtomicElements(saveInfo.Elements, list);
            }
            else
            {
                list.Add(elementSaveInfo);
            }
        }
    }

    // 将元素的位置和尺寸转化到白板来考虑
    // 子组合包含了父组合的转换
    private void CoordinateFromGroupElementToSlide(IEnumerable<Element> elements)
    {
        foreach (var element in elements)
        {
            CoordinateFromGroupElementToSlide(element);
        }
    }

    /// <summary>
    /// Converts an atom that sits inside a group to slide space. The parent group's rotation is
    /// added to the atom, and the bounds are replaced only when both result dimensions are
    /// non-zero.
    /// </summary>
    private void CoordinateFromGroupElementToSlide(Element element)
    {
        var parentGroupElement = element.VisualAncestor<GroupElement>();

        if (parentGroupElement != null)
        {
            var result = TransformBoundsFromGroupElementToSlide(element, parentGroupElement, CurrentSlide);
            element.Rotation += parentGroupElement.Rotation;

            //RecordTransform 因为组合框缩小到0时,其元素的bounds归0, 此时记录操作无法实现位置的正确还原.
            // 解决方案 当未知原因为 0 时，不更改元素的大小
            if (!Nearly.Equals(result.Width, 0) && !Nearly.Equals(result.Height, 0))
            {
                element.Bounds = result;
            }
        }
    }

    /// <summary>
    /// Reports an atom's slide bounds and combined rotation without changing the atom. It throws
    /// ArgumentException when the element is not one of this group's atoms or has no group
    /// ancestor.
    /// </summary>
    public (Rect bounds, double rotation) TranslateBoundsToSlide(Element element)
    {
        if (_elements.Contains(element))
        {
            var groupElement = element.VisualAncestor<GroupElement>();
            if (groupElement != null)
            {
                var rect = TransformBoundsFromGroupElementToSlide(element, groupElement, CurrentSlide);
                var rotation = element.Rotation + groupElement.Rotation;

                return (rect, rotation);
            }
        }

        throw new ArgumentException("元素不属于组合框", nameof(element));
    }

    // 将元素的位置和尺寸转化到父组合来考虑
    private void CoordinateFromSlideToGroupElement(Element element)
    {
        CoordinateFromSlideToGroupElement(element, this);
    }


    /// <summary>
    /// Converts slide coordinates to group-local ones by subtracting the group's Location. Example:
    /// an atom at (120,80) in a group at (100,50) ends up at (20,30).
    /// </summary>
    private void CoordinateFromSlideToGroupElement(Element element, GroupElement groupElement)
    {
        if (element == null)
        {
            throw new ArgumentNullException(nameof(element));
        }

        element.Location = new Point(element.Location.X - groupElement.Location.X, element.Location.Y - groupElement.Location.Y);
    }


    /// <summary>
    /// Handles a tap inside a selected group with inner selection enabled. It finds the direct
    /// child under the pointer, then either forwards the tap to an already selected atom or changes
    /// the inner selection and reports it through InnerSelect.
    /// </summary>
    public void Tapped(ModeInputEventArgs e)
    {
        // only when self selected , inner selection can happen.
        if (!IsSelfSelected)
        {
            return;
        }

        // 如果使得组合内不能选择元素，则无法使用框选功能(CanInnerSelect 设置为 false时，会隐藏选择框)，或者编辑功能。
        if (!CanInnerSelect)
        {
            return;
        }

        // Hit-tests the slide at the tap point, then climbs to the child directly under this
        // group.
        Element inner = ElementHitTester.HitElement(CurrentSlide, e.Position, 0, ElementHitTestLevel.Current, true);
        inner = this.FindDirectChild(inner);
        if (inner == null)
        {
            return;
        }

        // 命中测试只找到了group元素，证明存在不能进行命中测试的元素
        if (ReferenceEquals(inner, this))
        {
            // Builds the exception text from the distinct runtime type names of the atoms, one per
            // line, so the failing element type can be identified.
            var strList = new List<string>();
            foreach (var element in _elements)
            {
                var type = element.GetType().Name;
                if (!strList.Contains(type))
                {
                    strList.Add(type);
                }
            }
            var sb = new StringBuilder();
            strList.ForEach(elementTypeString =>
            {
                sb.Append(Environment.NewLine + elementTypeString);
            });
            throw new InvalidOperationException("组合内部可能存在命中测试异常的元素,内部元素类型包含有:" + sb);
        }

        // Read once so that the forward-tap check and the toggle below use the same modifier
        // state.
        var multiSelect = CanMultipleSelection();
        //点击到已选择元素
        if (inner.IsGroupInnerSelected() && !multiSelect)
        {
            if (inner is ISelectionTapping tapping)
            {
                tapping.Tapped(e);
            }

            return;
        }

        //点击到未选择元素, 集体退出富文本编辑模式
        _elements.ForEach(innerElement =>
        {
            if (Equals(innerElement, inner))
            {
                return;
            }

            ExitEditMode(innerElement);
        });

        // Ctrl or Shift toggles just the tapped atom. Otherwise every atom is cleared and only the
        // tapped one is set. These flag changes run InnerElementSelect or InnerElementUnselect,
        // which keep _innerSelections current.
        if (multiSelect)
        {
            // invert inner selected
            inner.SetIsGroupInnerSelected(!inner.IsGroupInnerSelected());
        }
        else
        {
            // uncheck all
            _elements.ForEach(element => { element.SetIsGroupInnerSelected(false); });

            // select target
            inner.SetIsGroupInnerSelected(true);
        }

        // the groupElement maybe no selection. happens when hit element's IsHitTestVisible is false
        if (_innerSelections.Any())
        {
            // The list can be empty when the tapped atom could not be selected; the group is then
            // reported with no inner selection.
            this.InnerSelect(this, _innerSelections.ToArray());
        }
        else
        {
            this.InnerSelect(this);
        }
    }

    //Ctrl 或者 shift 可以实现 单个element的多选
    private bool CanMultipleSelection()
    {
        // True when either Ctrl or Shift is currently held.
        return Keyboard.Modifiers.HasFlag(ModifierKeys.Control) || Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
    }
    

    // change focus and exit edit (text editor) mode
    private void ExitEditMode(IEnumerable<Element> elements)
    {
        foreach (var element in elements)
        {
            ExitEditMode(element);
        }
    }

    /// <summary>
    /// Turns off editing on every text editor the element exposes; other element types are left
    /// alone.
    /// </summary>
    private void ExitEditMode(Element element)
    {
        if (element is IPaintTextEditors paintText)
        {
            paintText.GetContainsTextEditors().ForEach(x => { x.IsEditable = false; });
        }
    }

    // 1.组合进入transform状态 (多个元素或无元素选中状态下的transform组合设计不存在对整个组合变换支持)
    // 2.被选中的内部元素自行触发transform导致的组合变换
    public void TransformStarted(TransformRoutedEventArgs args)
    {
        // Transform state is tracked only with inner selection enabled; TransformCompleted returns
        // early under the same condition.
        if (!CanInnerSelect)
        {
            return;
        }
        
        //当子元素触发子组合进入transform的时候，内部组合可以传播变换的通知，否则可能导致组合与组合内部子元素变换计算的不一致
        _isTransforming = true;
        // A transform that does not include the group itself (an inner atom or a nested group
        // moving) starts scale tracking from scratch.
        if (!args.TransformingElements.Contains(this))
        {
            _transformingElementsDictionary.Clear();
        }

        // Publishes the members' minimum size so that TransformHelper can stop the group from
        // shrinking below it.
        SetValue(TransformHelper.TransformMinimumSizeProperty, GetTransformMinimumSize());

        // 发生变换时， 组合框此时边框显示异常
        _elements.ForEach(e =>
        {
            (e as ITransformSensitive)?.TransformStarted(args);
        });

        SelectionBoxGenerator?.HideSelectionBox(this);

        // 圆盘出现时 组合框会隐藏。 隐藏的同时 会重新设置组合内选择框的选择状态
        // 在组合的 TransformStarted 阶段 调用  _elements.ForEach(e=>e.SetIsGroupInnerSelected(false)); 会触发组合内部的图形的拖拽的改变
        if (args.TransformingElements.Contains(this))
        {
            _elements.ForEach(e =>
            {
                e.SetIsGroupInnerSelected(false);
            });
        }

        // When an inner atom is dragged, its box is hidden rather than removed; TransformCompleted
        // makes it visible again.
        if (args.PrimaryBehavior == TransformBehavior.Drag && !args.TransformingElements.Contains(this))
        {
            _elements.ForEach(e => { SetInnerSelectionVisiblity(e, false); });
        }
    }

    /// <summary>
    /// Runs only after a matching TransformStarted. It forwards completion to the atoms, shows the
    /// group box, re-fits the group and realigns and reveals the inner boxes inside one update
    /// batch.
    /// </summary>
    public void TransformCompleted(TransformRoutedEventArgs args)
    {
        if (!CanInnerSelect)
        {
            return;
        }

        // 仅当之前存在 变换 的情况下 进行 恢复操作
        // 当变换的对象是 选择的单个组合， 而这个小组合在组合内时， 避免不必要的恢复计算
        if (!_isTransforming)
        {
            return;
        }

        _isTransforming = false;

        _elements.ForEach(e =>
        {
            (e as ITransformSensitive)?.TransformCompleted(args);
        });

        SelectionBoxGenerator?.ShowSelectionBox(this);

        using (_innerElementOperator.BeginUpdate())
        {
            // 折叠数值计算          
            AdjustActualBounds();

            // 更新选择框的位置
            _elements.ForEach(e =>
            {
                //因为组合在TransformStarted的时候已经隐藏了选择框，所以这边得重新取消隐藏  例如组合内已选中元素拖动之后选择框不在了，点空白函数再点组合内已选中元素会有闪动的情况
                SetInnerSelectionVisiblity(e, true);
            });
            ReselectInnerElements();
        }
    }

    #endregion

    #region 编组处理

    // 该组合只管理自身所在的层
    public override IEnumerable<Element> InnerSelections => _readOnlyInnerSelections ?? (this._readOnlyInnerSelections = new ReadOnlyCollection<Element>(this._innerSelections));


    /// <summary>
    /// Marked obsolete with error: true, so any use in code fails to compile.
    /// </summary>
    [Obsolete("请使用InnerSelections代替", true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override Element InnerSelection
    {
        get { return _innerSelections.FirstOrDefault(); }
    }

    [Obsolete("请使用RemoveInnerSelectionBoxs代替")]
    public override void RemoveInnerSelectionBox()
    {
        // Forwards to RemoveInnerSelectionBoxes.
        RemoveInnerSelectionBoxes();
    }
    #endregion

    #region 富文本

    /// <summary>
    /// Passes the live selection list. DeleteElements copies it with ToList before Remove clears
    /// flags and so shrinks the original.
    /// </summary>
    public Element DeleteSelectedElements()
    {
        return DeleteElements(_innerSelections);
    }
    #region 富文本选择匹配处理
    // 预处理所有的原始组合子元素（包括 GroupElement 和非 GroupElement），这样高效处理
    private void OriginalElementsToElementNode(GroupElement groupElement, GroupElement parentGroupElement, Dictionary<string, ElementTreeNode> elementNodeDictionary)
    {
        // 增加自身处理
        elementNodeDictionary.Add(groupElement.Id, new ElementTreeNode
        {
            Element = groupElement,
            ParentElement = parentGroupElement
        });
        
        foreach (var element in groupElement._originalElements)
        {
            if (element is GroupElement childGroupElement)
            {
                // 递归 GroupElement
                OriginalElementsToElementNode(childGroupElement, groupElement, elementNodeDictionary);
            }
            else
            {
                // 处理非 GroupElement
                elementNodeDictionary.Add(element.Id, new ElementTreeNode
                {
                    Element = element,
                    ParentElement = groupElement
                });
            }
        }
    }

    // 如果用户直接选中了组合内的原子元素，依次逻辑删除自身节点，以及检查父亲节点（组合节点），如果父亲节点只有自己一个孩子，则从爷爷节点中进行删除
    private void LogicRemoveOriginalElement(Dictionary<string, ElementTreeNode> elementNodeDictionary, Element element)
    {
        var elementNode = elementNodeDictionary[element.Id];
        var parentGroupElement = elementNode.ParentElement;
        parentGroupElement._originalElements.Remove(element);

        // 当父亲组合孩子数量只剩下1个的时候，需要进行兄弟节点上移逻辑
        if (parentGroupElement._originalElements.Count <= 1)
        {
            var parentNode = elementNodeDictionary[parentGroupElement.Id];
            if (parentNode.ParentElement != null)
            {
                parentNode.ParentElement._originalElements.Remove(parentGroupElement);
                foreach (var child in parentGroupElement._originalElements)
                {
                    elementNodeDictionary[child.Id].ParentElement = parentNode.ParentElement;
                    parentNode.ParentElement._originalElements.Add(child);
                }
            }
        }

        elementNode.ParentElement = null;
    }
    #endregion
    // the user didn't want to delete whole groupElement, just some elements. 
    // this method will call a lot of time while user delete elements 
    // if don't change current code, every time will group, add and remove. 
    // exchange the order of group and remove will be great.
    // it will generate only once group event.
    internal Element DeleteElements(IEnumerable<Element> deleteElements)
    {
        using (_innerElementOperator.BeginUpdate())
        {
            if (!deleteElements.Any())
            {
                return this;
            }

            // remove related elements from the group(_elements and _originalParentElements)
            var deleteElementList = deleteElements.ToList();
            // Centre taken before members are removed, to place a lone remaining atom with the
            // group's rotation.
            var groupCenter = Bounds.Center();
            var elementNodeDictionary = new Dictionary<string, ElementTreeNode>();

            // 预处理 GroupSaveInfo 元素层次关系，这样处理性能最佳
            OriginalElementsToElementNode(this, null, elementNodeDictionary);

            // 对所有子元素进行 DOM 操作
            foreach (var element in deleteElementList)
            {
                if (!element.IsGroupInnerElement())
                {
                    throw new NotSupportedException("需要删除的元素不在组合内部");
                }

                LogicRemoveOriginalElement(elementNodeDictionary, element);
            }

            // The tree is updated first for all deletions, then each deleted atom is detached from
            // the canvas and flat list.
            deleteElementList.ForEach(Remove);

            // if not enough group size(less than 2),
            // add the element from _originalElements(contains atomic element and composite element) to lower container to simulate it's deletion
            // actually, this result not permitted, because it cannot be save by save info(the element cannot be found if we call datasource.get)
            if (_originalElements.Count <= 1)
            {
                //AtomicComposite : Atomic
                //CompositeComposite : Atomic
                if (_originalElements.Count == 1)
                {
                    // A lone nested group is dissolved into this group: its members become this
                    // group's direct members and the group is re-fitted.
                    var single = _originalElements.First();
                    if (single is GroupElement group)
                    {
                        // CompositeComposite : Atomic

                        // 避免：在绘影修饰上下标，组合成动态组后，对动态组内的内容进行调整，弹窗报错且操作记录中的动态组名称变成了英文
                        // case : [TextA] [TextB]. [this]=>[TextA] x [TextC]. [this]=>[TextA [TextC]]
                        // there is a bug that if top group element is delete partial elements and has single element,
                        // the element will be lost because nesting.
                        _originalElements.AddRange(group._originalElements);
                        _originalElements.Remove(group);
                        AdjustActualBounds();
                        return this;
                    }

                    // AtomicComposite : Atomic

                    var currentBounds = single.Bounds;
                    var currentRotation = single.Rotation;
                    var currentInGroupLocation =
                        TranslateElementBounds(currentBounds, this, CurrentSlide).RotateAt(Rotation, groupCenter).Center();
                    
                    Remove(single);
                    _originalElements.Remove(single);
                    single.Rotation += Rotation;
                    single.Bounds = new Rect(currentInGroupLocation.X - currentBounds.Width / 2.0, currentInGroupLocation.Y - currentBounds.Height / 2.0, currentBounds.Width, currentBounds.Height);
                    return single;
                }

                return null;
            }

            AdjustActualBounds();
            return this;
        }
    }


    private Rect TranslateInnerElementBoundsToSlide(Element innerElement)
    {
        var elementBounds = innerElement.Outline.GetExternalBounds();
        if (!DataValidator.IsRectValid(elementBounds) || elementBounds.Width <= 0 || elementBounds.Height <= 0)
        {
            elementBounds = new Rect(0, 0, 2, 2);
        }

        if (CurrentSlide.IsLoaded)
        {
            return TranslateElementBounds(elementBounds, this, CurrentSlide);
        }

        var offset = Bounds;
        elementBounds.Offset(offset.X, offset.Y);
        return elementBounds;
    }


    /// <summary>
    ///     求 element 相对 targetElement 的 bounds
    /// </summary>
    /// <param name="element"> 当前元素 </param>
    /// <param name="targetElement"> 目标元素 </param>
    /// <returns> element的Bounds(相对 targeteElement). </returns>
    private Rect TranslateElementBounds(Rect bounds, UIElement element, UIElement targetElement)
    {
        if (targetElement == null)
        {
            throw new ArgumentNullException(nameof(targetElement));
        }

        var newRect = Rect.Empty;

        var topLeft = element.TranslatePoint(bounds.TopLeft, targetElement);
        var topRight = element.TranslatePoint(bounds.TopRight, targetElement);
        var bottomLeft = element.TranslatePoint(bounds.BottomLeft, targetElement);
        var bottomRight = element.TranslatePoint(bounds.BottomRight, targetElement);
        newRect.Union(topLeft);
        newRect.Union(topRight);
        newRect.Union(bottomLeft);
        newRect.Union(bottomRight);

        return newRect;
    }

    /// <summary>
    /// Selection tools pad the group's box by Padding, 6 on every side unless it is changed.
    /// </summary>
    public Thickness GetSelectionPadding()
    {
        return Padding;
    }

    #endregion

    #region SelectionBox

    /// <summary>
    /// Adds the atom to the selection once, creates its box only the first time and caches it,
    /// positions it with the group's transforms, adds it to the slide's attached selection layer if
    /// there is one, and notifies the atom.
    /// </summary>
    private void InnerElementSelect(Element element)
    {
        if (!_innerSelections.Contains(element))
        {
            _innerSelections.Add(element);
        }

        var box = _paramsSet.Get<ISelectionBox>(element);
        if (box == null)
        {
            // SelectionBox is ISelectionBox type
            box = SelectionBoxGenerator.GenerateSelectionBox(element);
            _paramsSet.Set(element, box);
        }

        UpdateInnerSelectionBox(element);

        CurrentSlide.GetAttachedSelectionBoxLayer()?.OuterVisuals.Add((Visual)box);

        (element as ISelectionSensitive)?.Selected();
    }

    /// <summary>
    /// Rebuilds the box's extra transform: the cached TransformGroup is cleared (or a new one
    /// made), detached from the box, refilled from the group's current Location and Rotation, and
    /// appended again. Repeated updates therefore never stack copies.
    /// </summary>
    private void UpdateInnerSelectionBox(Element element)
    {
        var box = _paramsSet.Get<ISelectionBox>(element);
        box.SelectedElements = new List<Element> { element };

        if (box is UIElement selectionBoxUi)
        {
            var newTransformGroup = ResetTransformGroup(_paramsSet.Get<TransformGroup>(element));

            ResetSelectionBoxTransform(selectionBoxUi, newTransformGroup);
            FillTransformGroup(newTransformGroup, element, selectionBoxUi.RenderTransformOrigin);
            ApplyTransformToSelectionBox(selectionBoxUi, newTransformGroup);
            _paramsSet.Set(element, newTransformGroup);
        }
    }

    /// <summary>
    /// Removes only this element's TransformGroup from the box's RenderTransform group; any other
    /// transforms stay.
    /// </summary>
    private void ResetSelectionBoxTransform(UIElement selectionBox, TransformGroup transformGroup)
    {
        if (selectionBox == null)
        {
            throw new ArgumentNullException(nameof(selectionBox));
        }

        if (selectionBox.RenderTransform is TransformGroup oldTransformGroup && oldTransformGroup.Children.Contains(transformGroup))
        {
            oldTransformGroup.Children.Remove(transformGroup);
        }
    }


    /// <summary>
    /// Translates by the group Location, then rotates by the group Rotation around the group's
    /// Bounds centre minus the box's origin point. Example: origin (0.5,0.5) on a 100×60 atom gives
    /// (50,30); with the group centre at (200,150) the pivot is (150,120).
    /// </summary>
    private void FillTransformGroup(TransformGroup transformGroup, Element element, Point transformOrigin)
    {
        if (transformGroup == null)
        {
            throw new ArgumentNullException(nameof(transformGroup));
        }

        var currentElementCenter = new Point(transformOrigin.X * element.ActualWidth, transformOrigin.Y * element.ActualHeight);
        transformGroup.Children.Add(new TranslateTransform(Location.X, Location.Y));
        transformGroup.Children.Add(new RotateTransform(Rotation, Bounds.Center().X - currentElementCenter.X, Bounds.Center().Y - currentElementCenter.Y));
    }

    // 让新的TransformGroup 附着在 OriginalTransformGroup基础上：ApplyTransform函数 --> this.SelfTransform = newTransformGroup拼接过程中的容器的重置
    private TransformGroup ResetTransformGroup(TransformGroup transformGroup)
    {
        if (transformGroup == null)
        {
            transformGroup = new TransformGroup();
        }
        else
        {
            transformGroup.Children.Clear();
        }

        return transformGroup;
    }

    /// <summary>
    /// Appends to an existing TransformGroup. Otherwise the current RenderTransform is wrapped in a
    /// new group and the extra transform is placed after it.
    /// </summary>
    private void ApplyTransformToSelectionBox(UIElement selectionBox, Transform transform)
    {
        if (selectionBox.RenderTransform is TransformGroup selfTransformGroup)
        {
            // 避免：导入的word图形文本在镭射笔模式下旋转，不同步
            selfTransformGroup.Children.Add(transform);
        }
        else
        {
            selfTransformGroup = new TransformGroup();
            selfTransformGroup.Children.Add(selectionBox.RenderTransform);
            selfTransformGroup.Children.Add(transform);
            selectionBox.RenderTransform = selfTransformGroup;
        }
    }

    /// <summary>
    /// Reverses InnerElementSelect: it drops the atom from the list, detaches and forgets its
    /// transform and box, removes the box from the layer, lets the slide detach an empty layer, and
    /// notifies the atom. An atom without a box is only removed from the list.
    /// </summary>
    private void InnerElementUnselect(Element element)
    {
        if (_innerSelections.Contains(element))
        {
            _innerSelections.Remove(element);
        }

        var box = _paramsSet.Get<ISelectionBox>(element);
        if (box == null)
        {
            return;
        }

        ResetSelectionBoxTransform((UIElement)box, _paramsSet.Get<TransformGroup>(element));

        _paramsSet.Remove<ISelectionBox>(element);

        _paramsSet.Remove<TransformGroup>(element);

        CurrentSlide.GetAttachedSelectionBoxLayer()?.OuterVisuals.Remove((Visual)box);

        CurrentSlide.DetachSelectionBoxLayerWhenEmpty();

        (element as ISelectionSensitive)?.Unselected();
    }

    #endregion

    #region IGroupInnerSelectable

    /// <summary>
    /// Runs when an atom's inner-selected flag changes and turns the new value into a select or an
    /// unselect.
    /// </summary>
    protected override void OnIsGroupInnerSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var element = (Element)sender;
        if ((bool)e.NewValue)
        {
            InnerElementSelect(element);
        }
        else
        {
            InnerElementUnselect(element);
        }
    }

    /// <summary>
    /// The cached box as an ISelectionOperator, or null when the atom has no box or the box does
    /// not implement it.
    /// </summary>
    public ISelectionOperator GetSelectionOperator(Element element)
    {
        return _paramsSet.Get<ISelectionBox>(element) as ISelectionOperator;
    }

    #endregion


    #region BeginUpdate

    /// <summary>
    /// Nesting counter for update batches: BeginUpdate increments and returns itself for a using
    /// block, Dispose decrements, and CanUpdate is true only at zero, so nested batches stay
    /// suppressed until the outermost one ends.
    /// </summary>
    private class InnerElementOperator : IDisposable
    {
        private int _flag = 0;

        public InnerElementOperator BeginUpdate()
        {
            _flag++;
            return this;
        }

        public bool CanUpdate
        {
            get
            {
                if (_flag == 0)
                {
                    return true;
                }

                return false;
            }
        }


        public void Reset()
        {
            _flag = 0;
        }


        void IDisposable.Dispose()
        {
            _flag--;
        }
    }

    #endregion


    #region 计算组合内部和组合的整体坐标

    /// <summary>
    /// Level storage for this group's own atoms, created once in the constructor and filled by
    /// AddToInternalContainer.
    /// </summary>
    public ILevelManager LevelStorage => InternalLevelStorage;

    private ILevelStorage InternalLevelStorage { get; }

    /// <summary>
    /// Clears the inner-selected flag on every atom, which removes each box through
    /// InnerElementUnselect.
    /// </summary>
    public override void RemoveInnerSelectionBoxes()
    {
        foreach (var element in _elements)
        {
            element.SetIsGroupInnerSelected(false);
        }
    }

    /// <summary>
    /// Orders members by level within this group. A nested group is compared through its first
    /// leaf, reached by repeatedly taking the first member.
    /// </summary>
    private class GroupElementOriginalElementsComparer : Comparer<Element>
    {
        private readonly ILevelContainer _groupElement;

        public GroupElementOriginalElementsComparer(ILevelContainer groupElement)
        {
            _groupElement = groupElement;
        }

        public override int Compare(Element x, Element y)
        {
            x = GetElement(x);
            y = GetElement(y);
            return _groupElement.LevelStorage.Compare(x, y);
        }

        private Element GetElement(Element element)
        {
            while (element is GroupElement group)
            {
                element = group._originalElements.First();
            }

            return element;
        }
    }

    // 注意当页面装载 ElementSaveInfo 的过程中 ，会一直以多层GroupElement包裹一个元素 的形式存在， 这遍历 面向GroupElement的抽象 只包含原子元素
    internal static IEnumerable<Element> GetFlattenElements(Element element)
    {
        yield return element;
        if (element is GroupElement group)
        {
            foreach (var e in group._originalElements)
            {
                foreach (var t in GetFlattenElements(e))
                {
                    yield return t;
                }
            }
        }
    }

    // 保存需要保存的元素的数据结构
    // 若 groupInnerElementSaveInfoList 不包含顶级组合框，则生成顶级组合框的架构，并保存 groupInnerElementSaveInfoList
    private void BuildGroupSaveInfo(IEnumerable<Element> originalElements, IEnumerable<ElementSaveInfo> innerElementSaveInfos, GroupSaveInfo groupSaveInfo, Point parentLocation,bool isSelfGroupElement = true)
    {
        foreach (var element in originalElements)
        {
            if (element is GroupElement group)
            {
                var groupSaveInfoTemp = new GroupSaveInfo()
                {
                    Elements = new List<ElementSaveInfo>()
                };
                groupSaveInfoTemp.Id = group.Id;

                // 通过绝对位置计算SaveInfo的坐标范围
                var rect = GetRelativeBounds(group._originalElements, parentLocation, isSelfGroupElement);
                groupSaveInfoTemp.X      = rect.X;
                groupSaveInfoTemp.Y      = rect.Y;
                groupSaveInfoTemp.Height = rect.Height;
                groupSaveInfoTemp.Width  = rect.Width;

                groupSaveInfo.Elements.Add(groupSaveInfoTemp);
                var thisP = isSelfGroupElement ? new Point(groupSaveInfoTemp.X,groupSaveInfoTemp.Y) : new Point(parentLocation.X+groupSaveInfoTemp.X,parentLocation.Y+groupSaveInfoTemp.Y);
                BuildGroupSaveInfo(group._originalElements, innerElementSaveInfos, groupSaveInfoTemp,thisP,false    );
            }
            else
            {
                // Matches by Id among the prepared atom save infos; First throws if an atom has no
                // matching entry.
                var saveInfo = innerElementSaveInfos.First(e => element.Id == e.Id);
                if (!isSelfGroupElement)
                {
                    saveInfo.X = saveInfo.X - parentLocation.X;
                    saveInfo.Y = saveInfo.Y - parentLocation.Y;
                }
                groupSaveInfo.Elements.Add(saveInfo);
            }
        }
    }

    // 计算元素的外接范围，子组合转化为相对父组合的坐标
    private Rect GetRelativeBounds(IEnumerable<Element> elements, Point parentLocation, bool isSelfGroupElement)
    {
        var originalElements = new List<Element>();
        GetAtomicElements(elements, originalElements);
        var left   = originalElements.Min(e => e.Outline.ToBoundsRotation().bounds.Left);
        var right  = originalElements.Max(e => e.Outline.ToBoundsRotation().bounds.Right);
        var top    = originalElements.Min(e => e.Outline.ToBoundsRotation().bounds.Top);
        var bottom = originalElements.Max(e => e.Outline.ToBoundsRotation().bounds.Bottom);

        // 非顶层的子组合需要减去父组合的偏移
        var b = new Rect(new Point(left, top), new Point(right, bottom));
        if (!isSelfGroupElement)
        {
            b.Offset(-parentLocation.X, -parentLocation.Y);
        }

        return b;
    }
    
    /// <summary>
    /// Inverse of BuildGroupSaveInfo's offsets: each group's position is added to its children's,
    /// recursively. Example: a group saved at (100,50) containing an atom at (10,5) gives the atom
    /// (110,55). Null entries are skipped, or throw in debug builds; a repeated Id throws from
    /// Dictionary.Add.
    /// </summary>
    internal static void ElementCoorAbsolute(IEnumerable<ElementSaveInfo> elementSaveInfos,
        Dictionary<string, Point> points, Point parentLocation = default)
    {
        foreach (var elementSaveInfo in elementSaveInfos)
        {
            if (elementSaveInfo == null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentNullException(nameof(elementSaveInfo), "此异常仅 Debug 下抛出");
                }

                continue;
            }

            if (elementSaveInfo is GroupSaveInfo saveInfo)
            {
                // 将子项坐标转化为绝对位置
                var absolute = new Point(parentLocation.X + saveInfo.X, parentLocation.Y + saveInfo.Y);
                points.Add(saveInfo.Id, absolute);

                ElementCoorAbsolute(saveInfo.Elements, points , absolute);
            }
            else
            {
                points.Add(elementSaveInfo.Id, new Point(elementSaveInfo.X + parentLocation.X, elementSaveInfo.Y + parentLocation.Y));
            }
        }
    }

    // 避免：解锁元素后整个下一页都被隐藏
    private void AddToContainerWithCaculation(List<Element> elements)
    {
        var temp = elements.GetOutlineExternalBounds();
        var firstElementLocation = temp.Location;
        Location = firstElementLocation;
        Bounds = GetSelfBounds();
    }

    private void RemoveFromParentWithCaculation(List<Element> elements)
    {
        foreach (var element in elements)
        {
            RemoveFromParent(element);
        }
    }

    private void AddWithSlide(List<Element> elements)
    {
        RemoveAllFromInternalContainer();
        elements.ForEach(e =>
        {
            e.SetIsGroupInnerElement(true);

            // if group from save info, do not coordinate
            if (!_isGroupFromSaveInfo)
            {
                CoordinateFromSlideToGroupElement(e);
            }

            AddToInternalContainer(e);
        });
    }
    
    #endregion
    // 统一List的排布排序
    private List<Element> GetSortedOriginalElements()
    {
        var sortedElements = _originalElements.ToList();

        var comparer = new GroupElementOriginalElementsComparer(this);
        sortedElements.Sort(comparer);

        return sortedElements;
    }

    /// <summary>
    /// Enumerating the group yields its direct members, where nested groups stay whole, not the
    /// flat atom list.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    private IEnumerator<Element> GetEnumerator()
    {
        return _originalElements.GetEnumerator();
    }

    /// <summary>
    /// Node used by the deletion bookkeeping: an element and its current parent group, the parent
    /// being null for the root.
    /// </summary>
    private class ElementTreeNode
    {
        public Element Element { get; set; } 
        public GroupElement ParentElement { get; set; }
    }

    #region Undo/Redo

    /// <summary>
    /// Undo/redo record bound to one GroupElement instance. It keeps the ids of the elements
    /// released by an ungroup so that regrouping can find the same elements on the slide.
    /// </summary>
    private abstract class GroupOperationResult : ElementGroupingResult
    {
        private List<String> _ungroupElementIdList;

        protected GroupOperationResult(Slide slide, GroupElement groupElement) : base(slide)
        {
            GroupElement = groupElement;
        }

        protected GroupOperationResult(Slide slide, GroupElement groupElement, 
            IEnumerable<Element> ungroupElementIdList) 
            : base(slide)
        {
            GroupElement = groupElement;
            _ungroupElementIdList = ungroupElementIdList.Select(e => e.Id).ToList();
        }

        private GroupElement GroupElement { get; }

        /// <summary>
        /// Finds the recorded elements among the slide's elements by Id, regroups the same
        /// instance, adds it and selects it if the slide is loaded. The id list is then discarded
        /// until the next ungroup records a new one.
        /// </summary>
        protected void Group(Slide slide)
        {
            var elementList = slide.Elements.Where(temp => _ungroupElementIdList.Contains(temp.Id)).ToList();
            GroupElement.Group(elementList);
            slide.Add(GroupElement);
            if (slide.IsLoaded)
                slide.AppendSelect(GroupElement);
            
            _ungroupElementIdList.Clear();
            _ungroupElementIdList = null;
        }

        /// <summary>
        /// Ungroups without changing levels, records the resulting ids for a later regroup, and
        /// selects the released elements when the slide is loaded.
        /// </summary>
        protected void Ungroup(Slide slide)
        {
            var list = GroupElement.UngroupInternal(false);
            _ungroupElementIdList = list.Select(e => e.Id).ToList();
            if (slide.IsLoaded)
                slide.Select(list);
        }

    }

    /// <summary>
    /// Result of grouping: undo ungroups the instance, and redo regroups it using the ids recorded
    /// by that undo.
    /// </summary>
    private class GroupResult : GroupOperationResult
    {
        public GroupResult(Slide slide, GroupElement groupElement) 
            : base(slide, groupElement)
        {
        }

        // every time, we add or ungroup, _elements and _originalElements both changed

        public override void Undo(ElementGroupOperation elementGroupOperation)
        {
            Ungroup(elementGroupOperation.GetSlide());
        }
        
        public override void Redo(ElementGroupOperation elementGroupOperation)
        {
            Group(elementGroupOperation.GetSlide());
        }
    }

    /// <summary>
    /// Result of ungrouping: the constructor records the released ids, so undo can regroup them
    /// immediately and redo ungroups again.
    /// </summary>
    private class UnGroupResult : GroupOperationResult
    {
        public UnGroupResult(Slide slide, GroupElement groupElement, IList<Element> ungroupElementIdList) 
            : base(slide, groupElement, ungroupElementIdList)
        {
        }
        
        public override void Undo(ElementGroupOperation elementGroupOperation)
        {
            Group(elementGroupOperation.GetSlide());
        }

        public override void Redo(ElementGroupOperation elementGroupOperation)
        {
            Ungroup(elementGroupOperation.GetSlide());
        }
    }

    #endregion
}
