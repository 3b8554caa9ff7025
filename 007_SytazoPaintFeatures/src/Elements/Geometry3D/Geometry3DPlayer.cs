/*
 * Drives a two-way expand/fold animation for a 3D geometry with a single auto-reversing
 * Storyboard: the forward half is the expansion (subclass hinge rotations plus a camera rotation
 * that starts after Duration), and the reversed half is the fold. Expand rebuilds the storyboard
 * and begins it on the viewport. When the clock nears the end of the forward half, the time
 * handler seeks to the end and pauses, and the deferred OnExpanded marks the geometry expanded.
 * Fold then resumes the paused clock into the reversed half, and Completed ends it through
 * OnFolded. The busy and stopping flags guard against re-entry and are cleared only inside the
 * dispatcher callbacks. Animated rotations are registered by generated name in the viewport's name
 * scope and unregistered on rebuild or Dispose.
 */
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 三维图形动画效果器
/// </summary>
/// <typeparam name="TGeometry3D">图形类型</typeparam>
public abstract class Geometry3DPlayer<TGeometry3D> : IGeometry3DPlayer, IDisposable where TGeometry3D : GeometryVisual3D, new()
{
    /// <summary>
    /// 表示是否正在展开
    /// </summary>
    private bool _isExpanding;

    /// <summary>
    /// 表示是否正在折叠
    /// </summary>
    private bool _isFolding;

    /// <summary>
    /// 表示是否正在停止展开
    /// </summary>
    private bool _isStoppingExpanding;

    /// <summary>
    /// 表示是否停止折叠
    /// </summary>
    private bool _isStoppingFolding;

    /// <summary>
    /// 立体图形展开时使用的相机控制器
    /// </summary>
    private readonly CameraController _cameraController;

    /// <summary>
    /// 当立体图形正要展开时发生
    /// </summary>
    public event EventHandler<ExpandEventArgs> Expanding;

    /// <summary>
    /// 当立体图形完成展开时发生
    /// </summary>
    public event EventHandler<ExpandEventArgs> Expanded;

    /// <summary>
    /// 当立体图形正要折叠时发生
    /// </summary>
    public event EventHandler<FoldEventArgs> Folding;

    /// <summary>
    /// 当立体图形完成折叠时发生
    /// </summary>
    public event EventHandler<FoldEventArgs> Folded;

    /// <summary>
    /// 获取动画故事板
    /// </summary>
    protected Storyboard Storyboard { get; }

    /// <summary>
    /// 展开时心中心点
    /// </summary>
    protected Point3D ExpandCenter { get; set; }

    /// <summary>
    /// 折叠时的中心点
    /// </summary>
    protected Point3D FoldCenter { get; set; }

    /// <summary>
    /// 获取当前立体图形
    /// </summary>
    public GeometryVisual3D GeometryVisual3D
    {
        get
        {
            return Geometry3D;
        }
        set
        {
            // Null clears the geometry. Any other value must be a TGeometry3D or an
            // ArgumentException is thrown, so GeometryVisual3D and Geometry3D always return the
            // same object.
            if (value is null)
            {
                Geometry3D = null;
                return;
            }

            if (value is not TGeometry3D geometry)
            {
                throw new ArgumentException("TGeometry3D expected.");
            }

            Geometry3D = geometry;
        }
    }

    /// <summary>
    /// 获取当前立体图形
    /// </summary>
    public TGeometry3D Geometry3D { get; private set; }

    /// <summary>
    /// 获取立体图形展开和收起的动画时长
    /// </summary>
    public Duration Duration { get; set; }

    /// <summary>
    /// 注册名集合
    /// </summary>
    private readonly List<string> _nameList = new();

    /// <summary>
    /// 构建立体图形展开动画
    /// </summary>
    /// <param name="geometry">当前立体图形</param>
    protected Geometry3DPlayer(TGeometry3D geometry) : this(geometry, TimeSpan.FromSeconds(5))
    {
    }

    /// <summary>
    /// 构建立体图形展开动画
    /// </summary>
    /// <param name="geometry">当前立体图形</param>
    /// <param name="duration">展开、折叠动画持续时间</param>
    protected Geometry3DPlayer(TGeometry3D geometry, Duration duration)
    {
        // AutoReverse lets one storyboard hold both directions: the forward half expands, and the
        // reversed half, reached when Fold resumes the paused clock, folds.
        Storyboard = new Storyboard
        {
            AutoReverse = true
        };
        // Completed comes only after the reversed half, so it goes to the fold-finished path;
        // OnFolded ignores it unless a fold was requested.
        Storyboard.Completed += Storyboard_Completed;
        // Time ticks are watched to find the end of the forward half, because no event marks that
        // point.
        Storyboard.CurrentTimeInvalidated += Storyboard_CurrentTimeInvalidated;
        Geometry3D = geometry;
        Duration = duration;
        _cameraController = new CameraController(geometry);
    }

    /// <summary>
    /// 释放当前实例持有的全部资源
    /// </summary>
    public void Dispose()
    {
        // Only names generated by this instance are unregistered, and nothing happens when no
        // viewport is found for the geometry.
        RemoveAllRegisteredName();
    }

    /// <summary>
    /// 令立体图形发生自转
    /// </summary>
    public virtual void Rotate()
    {
        Rotate(new Vector3D(0, 0, 0), 0, 360);
    }

    /// <summary>
    /// 令立体图形沿某个方向展开
    /// </summary>
    /// <param name="type">展开方式</param>
    public virtual void Expand(int type)
    {
        Expand(type, 0, 1);
    }

    /// <summary>
    /// 令立体图形从外部折叠
    /// </summary>
    public virtual void Fold()
    {
        Fold(0, 1);
    }

    /// <summary>
    /// 停止立体图形的动画
    /// </summary>
    public virtual void Stop()
    {
        // Each stop does nothing unless its own operation is in progress, so Stop with nothing
        // running changes nothing.
        StopExpanding();
        StopFolding();
    }

    /// <summary>
    /// 令立体图形发生自转
    /// </summary>
    /// <param name="axis">旋转轴</param>
    /// <param name="start">动画起始点</param>
    /// <param name="end">动画终止点</param>
    public virtual void Rotate(Vector3D axis, double start, double end)
    {
    }

    /// <summary>
    /// 令立体图形沿某个方向展开
    /// </summary>
    /// <param name="type">展开方式</param>
    /// <param name="start">动画起始点</param>
    /// <param name="end">动画终止点</param>
    public virtual void Expand(int type, double start, double end)
    {
        // A second Expand while one is running is ignored; the flag is cleared only in
        // OnExpanded's dispatcher callback.
        if (_isExpanding)
        {
            return;
        }

        _isExpanding = true;

        // Marks the geometry as expanding and not expanded, and turns off viewport clipping while
        // parts move; OnExpanded and OnFolded turn clipping back on.
        SetupExpandingState(true, false);

        SetViewportClipToBounds(false);

        // Rebuilt on every expansion because the type selects the rotation normal and up
        // direction, and subclasses rebuild hinge animations from the current geometry.
        InitializeStoryboard(type);

        // 获取展开时所绕的中心点
        ExpandCenter = CalculateExpandingCenter(type);

        OnExpanding(type);

        // Begun as controllable (the true argument) on the viewport, which the later Seek, Pause,
        // Resume and SkipToFill calls on the same viewport depend on.
        Storyboard.Begin(Visual3DHelper.GetViewport3D(Geometry3D), true);
    }

    /// <summary>
    /// 令立体图形从外部折叠
    /// </summary>
    /// <param name="start">起始角度</param>
    /// <param name="end">终止角度</param>
    public virtual void Fold(double start, double end)
    {
        // Fold builds no storyboard of its own; it relies on the one StopExpanding left paused at
        // the end of its forward half.
        if (_isFolding)
        {
            return;
        }

        _isFolding = true;

        // Same state as during expansion (IsExpanding true, IsExpanded false) until OnFolded sets
        // both to false.
        SetupExpandingState(true, false);

        SetViewportClipToBounds(false);

        FoldCenter = CalculateFoldingCenter();

        OnFolding();

        // 由于 Storyboard 的开始时刻总须领先于第一个动画点开始 1 像素宽度刻度，相当于
        // 此时 播放进度已是 100%，再对 Storyboard 执行 Reverse 无法从终点回到起点。
        Storyboard.Resume(Visual3DHelper.GetViewport3D(Geometry3D));
    }

    /// <summary>
    /// 触发 <see cref="Expanding"/> 事件
    /// </summary>
    /// <param name="type">展开方式</param>
    protected void OnExpanding(int type)
    {
        Expanding?.Invoke(this, new ExpandEventArgs { Center3D = ExpandCenter });
    }

    /// <summary>
    /// 触发 <see cref="Expanded"/> 事件
    /// </summary>
    protected void OnExpanded()
    {
        // Deferred to the dispatcher so the state change and event run after the current timing
        // callback. Several calls can be queued, because each tick near the end while paused calls
        // this again, and the flag check lets only the first one act.
        Dispatcher.CurrentDispatcher.InvokeAsync(() =>
        {
            if (!_isExpanding)
            {
                return;
            }
            
            // Geometry state and clipping are restored before Expanded is raised, so handlers see
            // the final state.
            SetupExpandingState(true, true);
            
            SetViewportClipToBounds(true);
            
            Expanded?.Invoke(this, new ExpandEventArgs { Center3D = ExpandCenter });
            
            // Clearing _isExpanding re-enables Expand and turns StopExpanding into a no-op.
            _isExpanding = false;
            
            _isStoppingExpanding = false;
        }, DispatcherPriority.Normal);
    }

    /// <summary>
    /// 触发 <see cref="Folding"/> 事件
    /// </summary>
    protected void OnFolding()
    {
        Folding?.Invoke(this, new FoldEventArgs { Center3D = FoldCenter });
    }

    /// <summary>
    /// 触发 <see cref="Folded"/> 事件
    /// </summary>
    protected void OnFolded()
    {
        // Completed is routed here for every finished run, so the flag check discards it when no
        // fold was requested.
        Dispatcher.CurrentDispatcher.InvokeAsync(() =>
        {
            if (!_isFolding)
            {
                return;
            }
            
            // Both flags go false, leaving the geometry in its folded form.
            SetupExpandingState(false, false);

            SetViewportClipToBounds(true);

            Folded?.Invoke(this, new FoldEventArgs { Center3D = FoldCenter });
            
            _isFolding = false;
            
            _isStoppingFolding = false;
        }, DispatcherPriority.Normal);
    }

    /// <summary>
    /// 初始化动画
    /// </summary>
    /// <param name="type">展开方式</param>
    protected virtual void InitializeStoryboard(int type)
    {
        // Names from the previous build are unregistered before their animations are dropped, so
        // the viewport's name scope does not keep growing across expansions.
        RemoveAllRegisteredName();

        Storyboard.Children.Clear();

        // 获取绕轴旋转的方向
        Vector3D normal = CalculateExpandingNormal(type);
        // 获取立体图形正面朝上的方向
        Vector3D up = CalculateExpandingUpDirection(type);

        var animation = _cameraController.CreateRotationAnimation(normal, up, Duration);
        // The camera turn starts only after Duration, once the hinge animations (which begin at
        // zero and last Duration) are done; with the default 5 seconds it begins at 5 s. Duration
        // must hold a TimeSpan here, or Duration.TimeSpan throws.
        animation.BeginTime = Duration.TimeSpan;
        Storyboard.Children.Add(animation);
    }

    /// <summary>
    /// 获取展开中心点
    /// </summary>
    /// <param name="type">展开方式</param>
    /// <returns>展开中心点</returns>
    protected virtual Point3D CalculateExpandingCenter(int type)
    {
        // The default center is the origin; subclasses override this for their shape.
        return default;
    }

    /// <summary>
    /// 获取绕轴旋转的方向
    /// </summary>
    /// <param name="type">展开方式</param>
    /// <returns>绕轴旋转的方向</returns>
    protected virtual Vector3D CalculateExpandingNormal(int type)
    {
        // The untransformed y axis, carried into the geometry's current orientation.
        var axis = new Vector3D(0, 1, 0);
        var axisActiveTransform = ApplyGeometryTransform(axis);

        return axisActiveTransform;
    }

    /// <summary>
    /// 获取展开后正反面展示方向
    /// </summary>
    /// <param name="type">展开方式</param>
    /// <returns>展开后正反面展示方向</returns>
    public virtual Vector3D CalculateExpandingUpDirection(int type)
    {
        var vector = new Vector3D(0, 0, -1);
        var vectorActiveTransform = ApplyGeometryTransform(vector);

        return vectorActiveTransform;
    }

    /// <summary>
    /// 获取折叠中心点
    /// </summary>
    /// <returns>折叠中心点</returns>
    protected virtual Point3D CalculateFoldingCenter()
    {
        // The default center is the origin, as for expansion.
        return default;
    }

    /// <summary>
    /// 创建展开呈现动画
    /// </summary>
    /// <param name="hingedComponents">展开组件集合</param>
    /// <param name="angle">旋转角度</param>
    /// <returns>构建好的展开动画</returns>
    protected Storyboard CreateAnimation(IList<HingedComponents> hingedComponents, double angle = 90)
    {
        // Each call returns a separate child storyboard for the caller to add to Storyboard;
        // GetTotalTime recurses into it.
        var animation = new Storyboard();
        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        // RegisterName needs a name scope on the viewport. One is created only if none exists, so
        // all builds share the same scope.
        if (NameScope.GetNameScope(viewport) is null)
        {
            NameScope.SetNameScope(viewport, new NameScope());
        }
        // 需要设置一个初始为单位矩阵的 Transform3DGroup
        // 否则独立设置旋转矩阵不能和原有 RenderTransform 进行正确叠加
        foreach (var component in hingedComponents)
        {
            // Each model's Transform is replaced by an empty group in a separate pass first, so
            // rotations from several hinges accumulate in one group. Any transform the model had
            // before is discarded.
            foreach (var model in component.Components)
            {
                model.Transform = new Transform3DGroup();
            }
        }

        foreach (var component in hingedComponents)
        {
            for (int i = 0; i < component.Hinges.Count; i++)
            {
                // Hinge i rotates components 0 through i, so component k collects hinges k, k+1
                // and onward, in that order. Example with 3 hinges and 3 components: component 0
                // turns about hinges 0, 1 and 2, component 1 about 1 and 2, and component 2 about
                // 2 only. Because a group applies its children in order, pivots can stay at their
                // unmoved positions.
                for (var index = 0; index <= i; index++)
                {
                    // When hinges outnumber components, indices past the component list are
                    // skipped, so extra hinges move only the components that exist.
                    if (index >= component.Components.Count)
                    {
                        continue;
                    }

                    var rotateTransform = new RotateTransform3D
                    {
                        CenterX = component.Hinges[i].Pivot.X,
                        CenterY = component.Hinges[i].Pivot.Y,
                        CenterZ = component.Hinges[i].Pivot.Z,
                        Rotation = new AxisAngleRotation3D
                        {
                            Axis = component.Hinges[i].Axis,
                        }
                    };

                    ((Transform3DGroup)component.Components[index].Transform).Children.Add(rotateTransform);
                    
                    // Every rotation runs from 0 to -angle over Duration and holds the end, so a
                    // negative angle argument turns the other way. All of them start at zero in
                    // this child storyboard, so chained hinges move together.
                    var expandingAnimation = new DoubleAnimation
                    {
                        From = 0,
                        To = -angle,
                        Duration = Duration,
                        FillBehavior = FillBehavior.HoldEnd
                    };
                    // The name is recorded in _nameList so RemoveAllRegisteredName can unregister
                    // it later.
                    var name = GenerateUniqueNewName();
                    viewport.RegisterName(name, rotateTransform);
                    animation.Children.Add(expandingAnimation);
                    Storyboard.SetTargetName(expandingAnimation, name);
                    // The path reaches the Angle of the AxisAngleRotation3D held in the
                    // transform's Rotation property.
                    Storyboard.SetTargetProperty(expandingAnimation, new PropertyPath("Rotation.(AxisAngleRotation3D.Angle)"));
                }
            }
        }

        return animation;
    }

    /// <summary>
    /// 对目标向量施加当前立体图形的变换
    /// </summary>
    /// <param name="vector">目标向量</param>
    /// <returns>施加变换后的向量</returns>
    protected Vector3D ApplyGeometryTransform(Vector3D vector)
    {
        // Only the geometry's own Transform is applied, and with none the vector comes back
        // unchanged. Transforming a Vector3D ignores translation.
        var applied = vector;
        var transform = Geometry3D.Transform;
        if (transform != null)
        {
            applied = transform.Transform(applied);
        }

        return applied;
    }

    /// <summary>
    /// 动画播报完成时进行的操作
    /// </summary>
    /// <param name="sender">事件发送者</param>
    /// <param name="e">不存在额外的实数</param>
    private void Storyboard_Completed(object sender, EventArgs e)
    {
        OnFolded();
    }

    /// <summary>
    /// 动画播放时间无效化处理
    /// </summary>
    /// <param name="sender">事件发送者</param>
    /// <param name="e">不存在额外的实体</param>
    private void Storyboard_CurrentTimeInvalidated(object sender, EventArgs e)
    {
        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        var current = Storyboard.GetCurrentTime(viewport);
        if (current != null)
        {
            // This is the forward length only, because GetTotalTime does not count AutoReverse.
            var total = GetTotalTime(Storyboard);
            //当动画展示时间距离总时间较小时，调用停止动画方法
            if (total - current.Value.TotalMilliseconds < total / 25)
            {
                // Example: a total of 10000 ms gives a 400 ms window, so this applies from 9600 ms
                // on. If StopExpanding already paused the clock, only OnExpanded is queued;
                // otherwise StopExpanding seeks and pauses. If this fires again after expansion
                // ended, StopExpanding returns at its first guard.
                if (Storyboard.GetIsPaused(viewport))
                {
                    OnExpanded();
                }
                else
                {
                    StopExpanding();
                }
            }
        }
    }

    /// <summary>
    /// 停止展开
    /// </summary>
    private void StopExpanding()
    {
        if (!_isExpanding)
        {
            return;
        }

        if (_isStoppingExpanding)
        {
            return;
        }

        // Set before the seek, so a re-entrant call from the time handler returns at once.
        _isStoppingExpanding = true;

        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        var total = GetTotalTime(Storyboard);
        // Jumps to the end of the forward half and pauses there; Fold later resumes from this
        // point into the reversed half.
        Storyboard.Seek(viewport, TimeSpan.FromMilliseconds(total), TimeSeekOrigin.BeginTime);
        Storyboard.Pause(viewport);

        if (viewport.IsLoaded)
        {
            // Invoking an empty action at Background priority blocks until higher-priority
            // dispatcher work is processed, so the seek and pause take effect before the paused
            // check. This is skipped when the viewport is not loaded.
            viewport.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);
        }

        // Expansion is finished here only if the pause took effect; otherwise the time handler's
        // paused branch completes it.
        if (Storyboard.GetIsPaused(viewport))
        {
            OnExpanded();
        }
    }

    /// <summary>
    /// 停止折叠
    /// </summary>
    private void StopFolding()
    {
        if (!_isFolding)
        {
            return;
        }

        if (_isStoppingFolding)
        {
            return;
        }

        _isStoppingFolding = true;

        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        // SkipToFill jumps to the end of the whole active period, reversed half included, so the
        // animated values land back at their start values.
        Storyboard.SkipToFill(viewport);
        if (viewport.IsLoaded)
        {
            viewport.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);
        }
    }

    /// <summary>
    /// Returns, in milliseconds, the end of the latest child: each child's BeginTime plus either
    /// its nested group's total or its own Duration. Children without a TimeSpan duration count
    /// only their BeginTime. Example: a child group whose animations last 5000 ms and an animation
    /// beginning at 5000 ms lasting 3000 ms give 8000. An empty group gives 0.
    /// </summary>
    private static double GetTotalTime(TimelineGroup group)
    {
        double total = 0d;
        foreach (var timeline in group.Children)
        {
            double current = 0d;

            if (timeline.BeginTime.HasValue)
            {
                current += timeline.BeginTime.Value.TotalMilliseconds;
            }

            if (timeline is TimelineGroup g)
            {
                current += GetTotalTime(g);
            }
            else if (timeline.Duration.HasTimeSpan)
            {
                current += timeline.Duration.TimeSpan.TotalMilliseconds;
            }

            if (current > total)
            {
                total = current;
            }
        }

        return total;
    }

    /// <summary>
    /// 设置展开状态
    /// </summary>
    /// <param name="isExpanding">当前是否正在展开</param>
    /// <param name="isExpanded">当前是否已经展开</param>
    private void SetupExpandingState(bool isExpanding, bool isExpanded)
    {
        Geometry3D.IsExpanded = isExpanded;
        Geometry3D.IsExpanding = isExpanding;
    }

    /// <summary>
    /// 设置 Viewport3D 的 ClipToBounds 值
    /// </summary>
    /// <param name="clipToBounds">Viewport3D 的 ClipToBounds 值</param>
    private void SetViewportClipToBounds(bool clipToBounds)
    {
        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        viewport.ClipToBounds = clipToBounds;
    }

    /// <summary>
    /// 释放由当前实例持有的名称
    /// </summary>
    private void RemoveAllRegisteredName()
    {
        var viewport = Visual3DHelper.GetViewport3D(Geometry3D);
        if (viewport is null)
        {
            return;
        }

        foreach (var name in _nameList)
        {
            viewport.UnregisterName(name);
        }

        _nameList.Clear();
    }

    /// <summary>
    /// 生成唯一的新名称
    /// </summary>
    /// <returns>生成的唯一的新名称</returns>
    private string GenerateUniqueNewName()
    {
        // A GUID in N format (32 hex digits, no hyphens) keeps names distinct in the shared
        // viewport scope, and the letter prefix makes each name start with a letter.
        string name = $"Rotation{Guid.NewGuid():N}";
        _nameList.Add(name);
        return name;
    }
}
