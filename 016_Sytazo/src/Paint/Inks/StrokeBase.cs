/*
 * Provides base stroke types with optional per-point details and a save-info hook. The generic
 * variant routes the untyped GetInkSaveInfo and SetInkSaveInfo to typed abstract methods, while
 * the non-generic defaults return null and ignore their input.
 */
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Inks.Storage;

namespace Sytazo.Paint.Inks;

public abstract class StrokeBase : Stroke
{
    /// <summary>
    /// A WPF Stroke rejects an empty point collection, so the parameterless constructor seeds one
    /// point at (0,0).
    /// </summary>
    protected StrokeBase()
        : base(new StylusPointCollection(new[] { new StylusPoint(0, 0) }))
    {
    }

    protected StrokeBase([NotNull] StylusPointCollection stylusPoints)
        : base(stylusPoints)
    {
    }

    protected StrokeBase([NotNull] StylusPointCollection stylusPoints, [NotNull] DrawingAttributes drawingAttributes)
        : base(stylusPoints, drawingAttributes)
    {
    }

    [CanBeNull]
    public StrokePointCollection StrokePointDetailsList { get; set; }

    public virtual InkSaveInfo GetInkSaveInfo()
    {
        return null;
    }

    public virtual void SetInkSaveInfo(InkSaveInfo saveInfo)
    {
    }
}

/// <summary>
/// 笔画的抽象基类
/// </summary>
/// <typeparam name="TSaveInfo">用于保存状态的类</typeparam>
public abstract class StrokeBase<TSaveInfo> : StrokeBase where TSaveInfo : InkSaveInfo
{
    protected StrokeBase()
        : base(new StylusPointCollection(new[] { new StylusPoint(0, 0) }))
    {
    }

    protected StrokeBase([NotNull] StylusPointCollection stylusPoints)
        : base(stylusPoints)
    {
    }

    protected StrokeBase([NotNull] StylusPointCollection stylusPoints, [NotNull] DrawingAttributes drawingAttributes)
        : base(stylusPoints, drawingAttributes)
    {
    }

    public abstract TSaveInfo GetSaveInfo();

    public abstract void SetSaveInfo(TSaveInfo saveInfo);

    public override InkSaveInfo GetInkSaveInfo()
    {
        return GetSaveInfo();
    }

    public override void SetInkSaveInfo(InkSaveInfo saveInfo)
    {
        // The as cast yields null for any other save-info type, so SetSaveInfo receives null
        // rather than an exception.
        SetSaveInfo(saveInfo as TSaveInfo);
    }
}
