/*
 * Samples quadratic Bézier curves to smooth ink. Two tables of Bernstein weights are built once.
 * bezier_interpolation picks a row based on how far apart the latest raw points are, then blends
 * three PointWithWidth control points with those weights, so position and width are interpolated
 * together. Rows of the regular table stop just past the curve's middle, while rows of the tail
 * table run to its end.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Windows.Documents;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 提供贝塞尔曲线相关插值交互的函数。
/// </summary>
internal static class BezierPointInterpolation
{
    /// <summary>
    /// Number of rows in the regular table.
    /// </summary>
    private const int MaxInterTimes = 12;

    private static ImmutableArray<ImmutableArray<ImmutableArray<double>>> BezierParams { get; } = get_bezier_params();

    /// <summary>
    /// Row k is built with index = k + 1 and holds index + 2 weight triples at t = 0, 0.5/index, …
    /// up to 0.5 + 0.5/index. Each triple is (1-t)², 2t(1-t), t², which sum to 1. For example, row
    /// 3 (index 4) steps by 0.125 and gives six t values from 0 to 0.625.
    /// </summary>
    private static ImmutableArray<ImmutableArray<ImmutableArray<double>>> get_bezier_params()
    {
        var list = ImmutableArray.CreateBuilder<ImmutableArray<ImmutableArray<double>>>();
        for (var index = 1; index <= MaxInterTimes; index += 1)
        {
            var num = 0.5 / index;

            var list2 = ImmutableArray.CreateBuilder<ImmutableArray<double>>();
            for (var index2 = 0; index2 <= index + 1; index2 += 1)
            {
                var d = index2 * num;
                var item = ImmutableArray.Create(Math.Pow(1.0 - d, 2.0), 2.0 * d * (1.0 - d), Math.Pow(d, 2.0));
                list2.Add(item);
            }

            list.Add(list2.ToImmutable());
        }

        return list.ToImmutable();
    }

    private static ImmutableArray<ImmutableArray<ImmutableArray<double>>> BezierParamsTail { get; } =
        get_bezier_params_tail();

    /// <summary>
    /// Tail row k (index = k + 1, up to 24) samples t from 0 to 1 in steps of 1/index, giving index
    /// + 1 triples. For example, row 3 gives t = 0, 0.25, 0.5, 0.75 and 1.
    /// </summary>
    private static ImmutableArray<ImmutableArray<ImmutableArray<double>>> get_bezier_params_tail()
    {
        var list = ImmutableArray.CreateBuilder<ImmutableArray<ImmutableArray<double>>>();
        for (var index = 1; index <= 24; index += 1)
        {
            var num = 1.0 / index;
            var list2 = ImmutableArray.CreateBuilder<ImmutableArray<double>>();
            for (var index2 = 0; index2 <= index; index2 += 1)
            {
                var d = index2 * num;
                var item = ImmutableArray.Create(Math.Pow(1.0 - d, 2.0), 2.0 * d * (1.0 - d), Math.Pow(d, 2.0));
                list2.Add(item);
            }

            list.Add(list2.ToImmutable());
        }

        return list.ToImmutable();
    }

    /// <summary>
    /// 对给定的笔迹点进行贝塞尔曲线插值。
    /// </summary>
    /// <exception cref="NotSupportedException"></exception>
    public static List<PointWithWidth> bezier_interpolation(
        bool isTail,
        IReadOnlyList<PointWithWidth> rawPoints,
        PointWithWidth lastWidthPoint)
    {
        var rawPointList = rawPoints;
        if (rawPointList.Count < 3)
        {
            throw new NotSupportedException($"当前笔迹点数量超过 2 个点时才能计算贝塞尔曲线插值");
        }

        // With exactly three raw points the first one is the start control point; after that the
        // caller's lastWidthPoint is used. p1 and p2 are always the last two raw points.
        var p0 = rawPointList.Count == 3 ? rawPointList[0] : lastWidthPoint;
        var p1 = rawPointList[rawPointList.Count - 2];
        var p2 = rawPointList[rawPointList.Count - 1];
        // The gap between the second-last and third-last raw points sets the sample density. For
        // example, a gap of 15 selects row 4: seven points with t up to 0.6 in the regular table,
        // or six points with t up to 1 in the tail table.
        var distance = p1.Point.Distance(rawPointList[rawPointList.Count - 3].Point);
        int interValue;
        if (distance < 10.0)
        {
            interValue = 3;
        }
        else if (distance < 20.0)
        {
            interValue = 4;
        }
        else if (distance < 40.0)
        {
            interValue = 5;
        }
        else if (distance < 60.0)
        {
            interValue = 6;
        }
        else
        {
            interValue = 7;
        }

        List<PointWithWidth> interpolationPoints = new();
        var pParam = (isTail ? BezierParamsTail : BezierParams)[interValue];
        foreach (var pp in pParam)
        {
            var pa = pp[0];
            var pb = pp[1];
            var pc = pp[2];
            // The weighted sum uses the PointWithWidth operators, so Width is blended exactly like
            // X and Y.
            var resultPoint = p0 * pa +
                              p1 * pb +
                              p2 * pc;
            interpolationPoints.Add(resultPoint);
        }

        return interpolationPoints;
    }
}
