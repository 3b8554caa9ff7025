/*
 * Builds an ink stroke's outline polygon from width-tagged input points and splices it into a
 * running outline kept by the caller. get_stroke_polygon places a scaled copy of a fixed point
 * table around each input point and reduces all of them to a convex hull: sort by X, sort by slope
 * from the leftmost point, then a counterclockwise scan. It then adds points from caps that a long
 * hull edge skips over. Perpendiculars at the first and last input points split the hull into a
 * down run and an up run, each point tagged with MergeDirection. The first call, or a failed
 * splice, stores that split as the running MergePoly; otherwise the new hull's ends are tested
 * against nearby points of the running outline and joined when each side has exactly one crossing.
 */
using Sytazo.Paint.Inks;
using Sytazo.Paint.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using SPoint = System.Windows.Point;
namespace Sytazo.Paint.Inks;

/// <summary>
/// Besides the two read-only point tables the class holds no state; every call works only on its
/// arguments and the caller's MergePoly.
/// </summary>
static class PolygonGenerator
{
    /// <summary>
    /// Offsets in units of half the pen width; get_cap_points multiplies each by Width / 2 and adds
    /// it to the input point's position.
    /// </summary>
    private static readonly System.Collections.Immutable.ImmutableArray<Point> PenCapPoints = System.Collections.Immutable.ImmutableArray.Create(new Point(-0.7973063625574074, -0.6026110738428195), new Point(-0.7329583569843644, -0.6314567315134939), new Point(-0.6686103514113215, -0.6514268022085762), new Point(-0.5842922751431961, -0.6647401826719644), new Point(-0.5132875793384591, -0.6691779761597605), new Point(-0.4489395737654161, -0.6669590794158624), new Point(-0.3890293616801692, -0.6558645956963723), new Point(-0.32690025285102425, -0.640332318489086), new Point(-0.14051292636358942, -0.5804221064038392), new Point(0.05918778058723364, -0.507198513855204), new Point(0.37427111822075443, -0.3873780896847102), new Point(0.5895041023788637, -0.2964033231848908), new Point(0.7625780484029103, -0.21652304040456158), new Point(0.8335827442076474, -0.18102069250219305), new Point(0.9090252335001806, -0.12111048041694614), new Point(0.9600598586098353, -0.041230197636616915), new Point(0.9911244130244079, 0.05196346560710051), new Point(1.0, 0.13184374838742974), new Point(0.9889055162805098, 0.22725630837504518), new Point(0.9667165488415295, 0.3093554878992724), new Point(0.9068063367562825, 0.44248929253315444), new Point(0.8513339181588317, 0.5112750915939935), new Point(0.806955983280871, 0.5556530264719542), new Point(0.6871355591103773, 0.6510655864595697), new Point(0.5828474121471696, 0.7087569018009185), new Point(0.48521595541565615, 0.7486970431910831), new Point(0.343206563806182, 0.7886371845812478), new Point(0.2411373135868724, 0.8063883585324321), new Point(0.12797357964807268, 0.7997316683007379), new Point(0.043655503379947405, 0.7753238041178595), new Point(-0.022911398936993614, 0.739821456215491), new Point(-0.14051292636358942, 0.6599411734351618), new Point(-0.3468703235461066, 0.477991640435523), new Point(-0.5598844109603178, 0.23391299860673928), new Point(-0.6486402807162391, 0.12962485164353169), new Point(-0.7418339439599566, 0.016461117704731968), new Point(-0.8039630527891015, -0.05898137158780119), new Point(-0.9149078899840032, -0.21652304040456158), new Point(-0.9415346509107796, -0.2697765622581144), new Point(-0.9570669281180658, -0.3296867743433613), new Point(-0.96372361834976, -0.3940347799164043), new Point(-0.9570669281180658, -0.45616388874554925), new Point(-0.9104700964962071, -0.5271685845502864));
    /// <summary>
    /// Holds the same array as PenCapPoints, so every input point gets the same shape.
    /// </summary>
    private static readonly System.Collections.Immutable.ImmutableArray<Point> SimplePoints = PenCapPoints;

    /// <summary>
    /// Result of check_point_poly_relation for one point tested against the sub-polygon built by
    /// get_sub_poly.
    /// </summary>
    internal enum point_poly_relation
    {
        out_poly = 1,
        on_poly = 2,
        in_poly = 3,
        relation_unknow = 4
    }

    /// <summary>
    /// Line in slope-intercept form y = k*x + b; when k_unavailable is set the line is vertical, x
    /// = ref_x, and k and b are not used.
    /// </summary>
    internal class line_info
    {
        public double k;
        public double b;
        public double ref_x;
        public bool k_unavailable;
    }

    /// <summary>
    /// Line in general form a*x + b*y + c = 0, as built by get_normal_line.
    /// </summary>
    internal struct normal_line
    {
        public double a;
        public double b;
        public double c;
    }

    internal struct my_vector
    {
        public double X;
        public double Y;
    }

    /// <summary>
    /// Index is the position in the input list of the point whose cap produced this vertex;
    /// Direction stays MergeUnknow until split_cap_points or get_sub_poly tags it.
    /// </summary>
    internal readonly record struct PolyPoint
    {
        public PolyPoint()
        {
            Point = default;
            Index = 0;
            Direction = MergeDirection.MergeUnknow;
        }

        public Point Point { get; init; }
        public double X => Point.X;
        public double Y => Point.Y;
        public int Index { get; init; }
        public MergeDirection Direction { get; init; }
    }

    /// <summary>
    /// UpPoly and DownPoly are the two runs made by split_cap_points; WholePoly is the point list
    /// handed out as the complete outline.
    /// </summary>
    internal class MergePoly
    {
        public List<PolyPoint> UpPoly = new List<PolyPoint>();
        public List<PolyPoint> DownPoly = new List<PolyPoint>();
        public List<Point> WholePoly = new List<Point>();
    }

    /// <summary>
    /// big_idx indexes the sub-polygon from get_sub_poly, small_idx indexes one side list of the
    /// new hull, and add_point is the vertex placed at the join.
    /// </summary>
    internal struct connect_info
    {
        public int big_idx;
        public int small_idx;
        public PolyPoint add_point;
        public connect_info()
        {
            big_idx = -1;
            small_idx = -1;
            add_point = new PolyPoint();
        }
    }
    /// <summary>
    /// Filled by check_point_poly_relation; the on_big fields are set only for an exact vertex
    /// match, and small_p_idx is written by the caller afterwards.
    /// </summary>
    internal struct cross_region
    {
        public point_poly_relation relation;
        public PolyPoint on_big_point;
        public int on_big_p_idx;
        public PolyPoint small_point;
        public int small_p_idx;
        public MergeDirection small_p_direction;
        public cross_region()
        {
            on_big_point = default(PolyPoint);
            on_big_p_idx = 0;
            small_point = default(PolyPoint);
            small_p_idx = 0;
            small_p_direction = MergeDirection.MergeUp;
            relation = point_poly_relation.relation_unknow;
        }
    }

    /// <summary>
    /// Returns the hull of this call's inputs, not the merged outline, which is left in
    /// bigPolygon.WholePoly. newBigPolygon is true when bigPolygon was replaced and false when the
    /// new hull was spliced in. inter_points must not be empty, because the hull steps index the
    /// first point.
    /// </summary>
    public static List<SPoint> get_stroke_polygon(List<PointWithWidth> inter_points, ref MergePoly bigPolygon, out bool newBigPolygon)
    {
        // 多线段的凸包切分处理
        List<List<PolyPoint>> allPolyPoints = new List<List<PolyPoint>>();
        // allPolyPoints receives one unsorted list per input point; fix_poly_line later picks from
        // these by Index, while allCapPoints is reduced in place to the hull.
        var allCapPoints = get_cap_points(inter_points, allPolyPoints);
        merge_cap_points(allCapPoints, allPolyPoints);
     
        // split_cap_points also writes Direction back into allCapPoints, so the returned hull
        // points carry their up or down tag.
        var curListMergePoly = get_poly(inter_points.Select(x => x.Point).ToList(), allCapPoints);

        // An empty UpPoly means there is no running outline yet.
        if (bigPolygon.UpPoly.Count == 0)
        {
            bigPolygon = curListMergePoly;
            bigPolygon.WholePoly = allCapPoints.Select(x => x.Point).ToList();
            newBigPolygon = true;
        }
        else
        {
            // merge_poly replaces bigPolygon's UpPoly and DownPoly only when it returns true.
            if(merge_poly(ref bigPolygon, curListMergePoly))
            {
                var upPolys = bigPolygon.UpPoly;
                var downPolys = bigPolygon.DownPoly;
                List<PolyPoint> wholePolys = new List<PolyPoint>();
                // Down before up follows the cyclic walk in split_cap_points, so joining the two
                // runs traces the outline in one pass.
                wholePolys.AddRange(downPolys);
                wholePolys.AddRange(upPolys);
                bigPolygon.WholePoly = wholePolys.Select(x => x.Point).ToList();
                newBigPolygon = false;
            }
            else
            {
                // When the splice fails the old running outline is dropped and this hull starts a
                // new one.
                bigPolygon = curListMergePoly;
                bigPolygon.WholePoly = allCapPoints.Select(x => x.Point).ToList();
                newBigPolygon = true;
            }
        }

        return allCapPoints.Select(x => x.Point).ToList();
    }



    // 获取直线段左右侧多边形的顶点.
    private static List<PolyPoint> get_cap_points(List<PointWithWidth> interPoints, List<List<PolyPoint>> allCap)
    {
        List<PolyPoint> res = new List<PolyPoint>();
        for (var i = 0; i < interPoints.Count; i++)
        {
            var inter_point = interPoints[i];
            List<PolyPoint> oneCap = new List<PolyPoint>();
            // Both tables are the same array, so index 0 gets no different shape.
            var points = i == 0 ? PenCapPoints : SimplePoints;
            foreach (var newPoint in points)
            {
                // Example: an offset of (0.5, -0.5) with Width 4 at (10, 20) gives the vertex (11,
                // 19).
                PolyPoint newP = new PolyPoint()
                {
                    Point = new Point()
                    {
                        X = inter_point.Width / 2 * newPoint.X + inter_point.X,
                        Y = inter_point.Width / 2 * newPoint.Y + inter_point.Y,
                    },
                    Index = i
                };
                res.Add(newP);
                oneCap.Add(newP);
            }

            allCap.Add(oneCap);
        }

        return res;
    }

    // 按照y/x的斜率对几何图形进行排序.
    private static void sort_points_tan(List<PolyPoint> capPoints)
    {
        // After the X sort in merge_cap_points element 0 is a leftmost point, so every other point
        // has dx >= 0 and slope order matches angle order around it.
        var leftPoint = capPoints[0];
        var remainPoints = capPoints.Skip(1).ToArray();

        // Array.Sort reorders remainPoints by the parallel slope keys. The 0.00001 keeps dx from
        // being zero: a point straight above the pivot gets a large positive key and one straight
        // below a large negative key. Example: from pivot (0,0), (1,-1) keys near -1 and (1,1)
        // near 1, so the sweep runs from below to above.
        Array.Sort(remainPoints.Select(capPoint => (capPoint.Y - leftPoint.Y) / (capPoint.X - leftPoint.X + 0.00001)).ToArray(), remainPoints);

        capPoints.Clear();
        capPoints.Add(leftPoint);
        capPoints.AddRange(remainPoints);
    }

    // 判断是否为逆时针.
    private static bool check_ccw(PolyPoint p1, PolyPoint p2, PolyPoint p3)
    {
        // Sign of the cross product (p2 - p1) x (p3 - p1). Example: p1 (0,0), p2 (1,0), p3 (1,1)
        // gives 1 > 0, so true; collinear points give equality and return false.
        return (p3.Y - p1.Y) * (p2.X - p1.X) > (p2.Y - p1.Y) * (p3.X - p1.X);
    }

    //为逆时针留下，不是逆时针的去掉
    private static void cap_point_filter(List<PolyPoint> capPoints)
    {
        // res is a stack of kept hull points, and res.Count == res_idx + 2 holds at each loop
        // test, so p1 and p2 are the top two entries. Needs at least two input points.
        List<PolyPoint> res = new List<PolyPoint>(80);
        res.Add(capPoints[0]);
        res.Add(capPoints[1]);
        int res_idx = 0;
        int i = 2;
        while (i < capPoints.Count)
        {
            PolyPoint p1 = res[res_idx], p2 = res[res_idx + 1], p3 = capPoints[i];
            if (check_ccw(p1, p2, p3))
            {
                res.Add(p3);
                res_idx++;
                i++;
            }
            else
            {
                // A clockwise or collinear turn removes the top point, because it cannot be a hull
                // corner.
                res.RemoveAt(res.Count - 1);
                // With one point left there is no pair to test, so p3 is pushed; otherwise step
                // back and test p3 again against the new top pair without advancing i.
                if (res_idx == 0)
                {
                    res.Add(p3);
                    i++;
                }
                else
                {
                    res_idx--;
                }
            }
        }
        capPoints.Clear();
        capPoints.AddRange(res);
    }

    /// <summary>
    /// Turns capPoints in place into the hull outline; allCaps is read only by fix_poly_line.
    /// </summary>
    public static void merge_cap_points(List<PolyPoint> capPoints, List<List<PolyPoint>> allCaps)
    {
        // 由左到右排序
        capPoints.Sort((PolyPoint left, PolyPoint right) => left.X.CompareTo(right.X));


        // 按照tan值排序，没有直接使用atan2的主要原因是单调性相同的时候，atan2太慢，占用运算量差不多1/3
        sort_points_tan(capPoints);

        // 进行逆时针测试,为逆时针留下，不是逆时针的去掉
        cap_point_filter(capPoints);
        // Runs after the hull is final, because it needs hull neighbours and their source indexes.
        fix_poly_line(capPoints, allCaps);
    }

    private static void fix_poly_line(List<PolyPoint> capPoints, List<List<PolyPoint>> allCaps)
    {
        // Starting at -1 makes the first edge always recorded; ties keep the earliest edge.
        int capSizeToFix = -1;
        int idxToFix1 = -1, idxToFix2 = -1;
        int res_idx1 = idxToFix1, res_idx2 = idxToFix2;
        for (var p1Idx = 0; p1Idx < capPoints.Count; p1Idx++)
        {
            // The modulo includes the closing edge from the last hull point back to the first.
            var p2Idx = (p1Idx + 1) % capPoints.Count;
            var p1 = capPoints[p1Idx];
            var p2 = capPoints[p2Idx];
            // How many input points apart the caps of the two edge ends are.
            var cutCount = Math.Abs(p2.Index - p1.Index);
            if (cutCount > capSizeToFix)
            {
                capSizeToFix = cutCount;
                idxToFix1 = p1Idx;
                idxToFix2 = p2Idx;
                res_idx1 = p1.Index;
                res_idx2 = p2.Index;
            }
        }

        //允许两段贴近点中有一个顶点，所以不插补的情况就是线段插补数小于2，即小于一
        if (capSizeToFix <= 1)
            return;

        // The edge may run from a higher cap index to a lower one, so the walk through the skipped
        // caps must go downward.
        bool is_reverse = (res_idx1 > res_idx2);
        int first_cap_idx = capSizeToFix;
        // Candidates are measured against the full line through the edge's two ends.
        normal_line dif_line = get_normal_line(capPoints[idxToFix1].Point, capPoints[idxToFix2].Point);
        var toFixPoints = new List<PolyPoint>();
        //需要排出两个末尾
        for (var fixIdx = 1; fixIdx < first_cap_idx; fixIdx++)
        {
            // fixIdx runs from 1 to capSizeToFix - 1, so the two end caps are left out. Example:
            // res_idx1 6 and res_idx2 2 visit caps 5, 4 and 3.
            var idxInCaps = is_reverse ? res_idx1 - fixIdx : res_idx1 + fixIdx;

            PolyPoint pp = new PolyPoint();
            if (get_nearest_point(allCaps[idxInCaps], dif_line, ref pp))
            {
                toFixPoints.Add(pp);
            }
        }

        if (toFixPoints.Count > 0)
        {
            // Inserting just after the edge's first end keeps the new points between the two ends,
            // in the order the caps were walked.
            capPoints.InsertRange(idxToFix1 + 1, toFixPoints);
        }
    }

    // 根据pri和p2求得两点式直线方程
    private static normal_line get_normal_line(Point p1, Point p2)
    {
        // Example: (0,0) and (2,2) give a 2, b -2, c 0, i.e. 2x - 2y = 0, the line y = x.
        normal_line res_line = new normal_line();

        res_line.a = p2.Y - p1.Y;
        res_line.b = p1.X - p2.X;
        res_line.c = p2.X * p1.Y - p1.X * p2.Y;

        return res_line;
    }

    //输出两个点中最靠近直线的点，输出的点是原来的点的引用.
    private static bool get_nearest_point(List<PolyPoint> capPoints, normal_line tmpLine, ref PolyPoint resPoint)
    {
        var tmpNearestP = new PolyPoint();
        // The 100000000 start is a cutoff: a point farther from the line than that is never
        // chosen.
        double min_dist = 100000000;
        bool res_p_available = false;
        foreach (var cp in capPoints)
        {
            double tmp_dist = -1;
            if (point_line_dist(cp.X, cp.Y, tmpLine, ref tmp_dist))
            {
                if (tmp_dist < min_dist)
                {
                    tmpNearestP = cp;
                    min_dist = tmp_dist;
                    res_p_available = true;
                }
            }
        }

        // resPoint is left untouched when nothing qualifies, e.g. an empty cap list or a line
        // whose two points coincide.
        if (res_p_available)
        {
            resPoint = tmpNearestP;
        }

        return res_p_available;
    }

    // 计算点到线的距离
    private static double point_line_dist(double x, double y, line_info lineParam)
    {
        if (lineParam.k_unavailable == false)
        {
            // Distance from (x, y) to y = kx + b, written as |kx - y + b| / sqrt(1 + k^2).
            return Math.Abs(lineParam.k * x - y + lineParam.b) / Math.Sqrt(1 + lineParam.k * lineParam.k);
        }
        else
        {
            return Math.Abs(x - lineParam.ref_x);
        }
    }
    private static bool point_line_dist(double x, double y, normal_line line, ref double dist)
    {
        var v1 = Math.Abs(line.a * x + line.b * y + line.c);
        var v2 = Math.Sqrt(line.a * line.a + line.b * line.b);
        // a and b are both zero only when the line was built from two equal points; the method
        // then reports no distance.
        if (0 != v2)
        {
            dist = v1 / v2;
            return true;
        }
        else
            return false;
    }

    // 根据首末两个顶点和四个几何点，得到多边形的顶点集合.
    private static MergePoly get_poly(List<Point> inter_points, List<PolyPoint> cap_points)
    {
        line_info startVerticalLine = new line_info();
        line_info endVerticalLine = new line_info();
        // Only the first and last input points set the split; middle points affect the outline
        // only through their caps.
        Point firstInterP = inter_points[0];
        Point lastInterP = inter_points[inter_points.Count - 1];
        // 获得第一个pen的中点做垂线
        get_vertical_line(firstInterP, lastInterP, ref startVerticalLine, true);
        // 获得第二个pen的中点做垂线
        get_vertical_line(firstInterP, lastInterP, ref endVerticalLine, false);

        // 把所有几何图形的端点分成两部分.
        return split_cap_points(cap_points, firstInterP, lastInterP, startVerticalLine, endVerticalLine);
    }

    // 用点法式得到垂线参数
    private static void get_vertical_line(Point startInterPoint, Point endInterPoint, ref line_info verticalLine, bool refFirstNode)
    {
        // The -1 defaults stay in the fields that the chosen branch does not use.
        double k = -1, b = -1, refX = -1;
        bool kUnAvailable = false;

        double y1 = startInterPoint.Y, x1 = startInterPoint.X;
        double y2 = endInterPoint.Y, x2 = endInterPoint.X;

        double dX = x2 - x1;
        double dY = y2 - y1;

        //不是垂直线
        if (dX != 0)
        {
            var mXY = dY / dX;
            if (mXY != 0)
            {
                // The perpendicular slope is the negative reciprocal. Example: first (0,0), last
                // (2,2) gives m 1 and k -1; the start line has b 0 (y = -x) and the end line b 4
                // (y = -x + 4).
                k = -1 / mXY;
                if (refFirstNode)
                {
                    b = y1 - x1 * k;
                }
                else
                {
                    b = y2 - x2 * k;
                }
            }
            else//水平线
            {
                // A horizontal segment has a vertical perpendicular, stored as x = ref_x through
                // the chosen end.
                kUnAvailable = true;
                refX = refFirstNode ? x1 : x2;
            }
        }
        else//垂直线
        {
            // A vertical segment has a horizontal perpendicular y = b.
            k = 0;
            b = refFirstNode ? y1 : y2;
        }

        verticalLine.b = b;
        verticalLine.k = k;
        verticalLine.ref_x = refX;
        verticalLine.k_unavailable = kUnAvailable;
    }

    // 把所有端点集合分割为上下两个集合，每个集合的端点都是顺时针排序的.
    private static MergePoly split_cap_points(List<PolyPoint> cap_points, Point start_inter_point, Point end_inter_point, line_info start_vertical, line_info end_vertical)
    {
        // 判断第一个间隔点在哪边
        bool firstInterPosition = point_line_side(end_inter_point.X, end_inter_point.Y, start_vertical);
        // 判断最后一个间隔点在哪边
        bool secondInterPosition = point_line_side(start_inter_point.X, start_inter_point.Y, end_vertical);


        // After negation each flag names the side of its perpendicular away from the other end
        // point. Example: start (0,0), end (2,2): (2,2) is above y = -x, so the start flag becomes
        // false and selects points behind the start.
        firstInterPosition = !firstInterPosition;
        secondInterPosition = !secondInterPosition;

        // These track the hull point farthest behind the start and the one farthest beyond the
        // end; the strict comparison keeps the first of equal distances.
        int curMaxMinDistStartIdx = -1;
        int curMaxMinDistEndIdx = -1;
        double curMaxMinDistStart = -1;
        double curMaxMinDistEnd = -1;

        bool curPointPos = false;

        double tmpDist = 0;
        for (var i = 0; i < cap_points.Count; i++)
        {
            var p = cap_points[i];
            var x = p.X;
            var y = p.Y;

            curPointPos = point_line_side(x, y, start_vertical);
            var endSide = point_line_side(x, y, end_vertical);

            if (curPointPos == firstInterPosition)
            {
                tmpDist = point_line_dist(x, y, start_vertical);
                if (tmpDist > curMaxMinDistStart)
                {
                    curMaxMinDistStart = tmpDist;
                    curMaxMinDistStartIdx = i;
                }
            }

            if (endSide == secondInterPosition)
            {
                tmpDist = point_line_dist(x, y, end_vertical);
                if (tmpDist > curMaxMinDistEnd)
                {
                    curMaxMinDistEnd = tmpDist;
                    curMaxMinDistEndIdx = i;
                }
            }
        }

        bool findEnd = false;

        var mergePoly = new MergePoly();

        // 开始检测几何图形顶点属于哪个区域.
        for (var i = curMaxMinDistStartIdx; ; i++)
        {
            var tmpI = i % cap_points.Count;
            if (tmpI == curMaxMinDistStartIdx && i > curMaxMinDistStartIdx)
            {
                break;
            }
            // Points before the far end point go to DownPoly, and the far end point and everything
            // after it go to UpPoly.
            if (tmpI == curMaxMinDistEndIdx)
            {
                findEnd = true;
            }
            if (findEnd)
            {
                // PolyPoint is an immutable record struct, so the tagged copy is written back into
                // cap_points before being added.
                var tmpP = cap_points[tmpI] with { Direction = MergeDirection.MergeUp };
                cap_points[tmpI] = tmpP;
                mergePoly.UpPoly.Add(cap_points[tmpI]);
            }

            else
            {
                var tmpP = cap_points[tmpI] with { Direction = MergeDirection.MergeDown };
                cap_points[tmpI] = tmpP;
                mergePoly.DownPoly.Add(cap_points[tmpI]);
            }
        }
        return mergePoly;
    }


    // 判断一个点在一条直线的上或下,这里定义是左上方或右下方.
    private static bool point_line_side(double x, double y, line_info lineParam)
    {
        // A vertical line (k_unavailable) counts points to its right; otherwise true means
        // strictly above y = kx + b, including the k = 0 case from a vertical segment.
        if (lineParam.k_unavailable == false)
        {
            return y > x * lineParam.k + lineParam.b;
        }
        else//x = p(x)定义为在右边
        {
            return x > lineParam.ref_x;
        }
    }




    // 如果最后一个阻断的这条线段和之前所有阻断的线段有相交点无法聚合.
    private static bool merge_poly(ref MergePoly big_poly, MergePoly small_poly)
    {

        // get_sub_poly fills the bounding box and side sizes that the later steps need, so the
        // three calls must keep this order.
        double max_x = 0, max_y = 0, min_x = 0, min_y = 0;
        int up_size = 0;
        int downSubsize = 0;
        var sub_poly = get_sub_poly(big_poly, ref up_size, ref downSubsize, ref max_x, ref max_y, ref min_x, ref min_y);
        List<connect_info> curUpConnectInfo = new List<connect_info>(), curDownConnectInfo = new List<connect_info>();
        get_cross_point(sub_poly, small_poly, max_x, max_y, min_x, min_y,
            ref curUpConnectInfo, ref curDownConnectInfo);
        var step = connect_poly(ref big_poly, small_poly, ref up_size, downSubsize, curUpConnectInfo, curDownConnectInfo);

        return step;

    }

    #region 拼接两个形状的顶点以得到最终的形状

    // 比较container是否在small_poly的上面
    private static void get_cross_point(List<PolyPoint> sub_poly, MergePoly small_poly, double max_x, double max_y, double min_x, double min_y,
        ref List<connect_info> up_connect_info, ref List<connect_info> down_connect_info)
    {
        var small_poly_up = small_poly.UpPoly;
        var small_poly_down = small_poly.DownPoly;

        // Each side is searched separately; connect_poly needs exactly one result from each.
        up_connect_info = get_one_side_cross_point(sub_poly, small_poly_up, MergeDirection.MergeUp, max_x, max_y, min_x, min_y);
        down_connect_info = get_one_side_cross_point(sub_poly, small_poly_down, MergeDirection.MergeDown, max_x, max_y, min_x, min_y);
    }

    private static List<connect_info> get_one_side_cross_point(List<PolyPoint> sub_poly, List<PolyPoint> small_poly, MergeDirection side_direction,
        double max_x, double max_y, double min_x, double min_y)
    {
        int small_p_start_idx = 0;
        int small_next_idx = 0;
        var small_poly_size = small_poly.Count;
        var on_poly_info = new List<connect_info>();
        PolyPoint curSmallP, smallNextP;
        // The up run is walked from its last point backwards and the down run from its first point
        // forwards, so both walks start at the same end of the new hull.
        if (side_direction == MergeDirection.MergeUp)//上面的点从小的开始
        {
            curSmallP = small_poly[small_poly_size - 1];
            smallNextP = small_poly[small_poly_size - 2];
            small_p_start_idx = small_poly_size - 2;
            small_next_idx = small_poly_size - 1;
        }
        else//下面的点从大的开始
        {
            curSmallP = small_poly[0];
            smallNextP = small_poly[1];
            small_p_start_idx = 1;
            small_next_idx = 0;
        }

        // 检查直线的最后一个短线和上方图形的关系
        var init_crs = check_point_poly_relation(curSmallP, sub_poly, max_x, max_y, min_x, min_y);
        var curRelation = init_crs.relation;

        // Stores the index of the starting point so the on_poly branch can step from it.
        init_crs.small_p_idx = small_next_idx;
        if (curRelation != point_poly_relation.in_poly)
        {
            return on_poly_info;
        }
        for (var i = small_p_start_idx; ; )
        {
            PolyPoint curshort, newSmallP;
            if (side_direction == MergeDirection.MergeUp)//上面的点从小的开始
            {
                //投票的时候采用放射线法
                curshort = small_poly[i];
                // newSmallP is the point visited just before curshort, so the pair is the segment
                // just walked.
                newSmallP = small_poly[i + 1];
            }
            else//下面的点从大的开始
            {
                //投票的时候采用放射线法
                curshort = small_poly[i];
                newSmallP = small_poly[i - 1];
            }

            var shortpointpolyrelation = check_point_poly_relation(curshort, sub_poly, max_x, max_y, min_x, min_y);
            shortpointpolyrelation.small_p_idx = i;

            // A connection is sought only where the walk leaves the sub-polygon, i.e. this point
            // is out and the previous one was not.
            if (shortpointpolyrelation.relation == point_poly_relation.out_poly && curRelation != point_poly_relation.out_poly)
            {

                // The previous point sat exactly on a big vertex of the same side, so that vertex
                // is the join and no intersection is computed.
                if (curRelation == point_poly_relation.on_poly && init_crs.on_big_point.Direction == init_crs.small_point.Direction)
                {
                    //之前堵塞的点一直在线上，直到这一轮的点才冲出去
                    //此时线上的点加一，下一点这里是需要连接的地方

                    if (init_crs.small_p_direction == MergeDirection.MergeUp)//上方基点就在线上，这一轮首先在线下，碰撞点为下一个大基点index
                    {
                        connect_info connect_info;
                        // small_idx works out to the current index i in both branches: the
                        // previous index was i + 1 on the up walk and i - 1 on the down walk.
                        connect_info.big_idx = init_crs.on_big_p_idx + 1;
                        connect_info.small_idx = init_crs.small_p_idx - 1;
                        //它的下一个
                        connect_info.add_point = init_crs.on_big_point;
                        on_poly_info.Add(connect_info); 
                    }

                    if (init_crs.small_p_direction == MergeDirection.MergeDown)//同上一步
                    {
                        connect_info connect_info;
                        connect_info.big_idx = init_crs.on_big_p_idx - 1;
                        connect_info.small_idx = init_crs.small_p_idx + 1;

                        //它的下一个
                        connect_info.add_point = init_crs.on_big_point;
                        on_poly_info.Add(connect_info);
                    }

                }
                else
                {
                    connect_info connect_info = new connect_info();
                    int big_poly_sub_idx1 = -1, big_poly_sub_idx2 = -1;
                    PolyPoint big_add_point = new PolyPoint();
                    // Needs exactly one crossing edge whose ends and both walk points share a side
                    // tag; otherwise nothing is recorded for this exit.
                    if (search_cross_point(sub_poly, curshort, newSmallP, ref big_poly_sub_idx1, ref big_poly_sub_idx2, ref big_add_point))//上方基点就在线上，这一轮首先在线下，碰撞点为下一个大基点index
                    {
                        if (curshort.Direction == MergeDirection.MergeUp)
                        {
                            // The up side joins at the edge's second end and the down side at its
                            // first, matching the direction each side is spliced in connect_poly.
                            connect_info.big_idx = big_poly_sub_idx2;
                            connect_info.small_idx = i;
                            //它的下一个
                            connect_info.add_point = big_add_point;
                            on_poly_info.Add(connect_info);
                        }

                        if (curshort.Direction == MergeDirection.MergeDown)//同上一步
                        {
                            connect_info.big_idx = big_poly_sub_idx1;
                            connect_info.small_idx = i;
                            //它的下一个

                            connect_info.add_point = big_add_point;
                            on_poly_info.Add(connect_info);
                        }
                    }
                }
            }
            //左边为点序
            //为下一次集合构造准备
            if (side_direction == MergeDirection.MergeUp)//上面的点从小的开始
            {
                i--;
                if (i < 0)
                {
                    break;
                }
            }

            else//下面的点从大的开始
            {
                ++i;
                if (i >= small_poly.Count)
                {
                    break;
                }
            }

            // The current point becomes the previous one for the next step.
            curRelation = shortpointpolyrelation.relation;
            init_crs = shortpointpolyrelation;
        }

        #region 清理掉多交点的类型
        // Zero or several exits on one side give no usable join, so anything but exactly one is
        // discarded.
        if (on_poly_info.Count != 1)
        {
            on_poly_info.Clear();
            return on_poly_info;
        }
        else
        {
            return on_poly_info;
        }

        #endregion
    }

    //检查可能的交点，返回他相交的子多边形的边，用于计算相交点.
    private static cross_region check_point_poly_relation(PolyPoint small_p, List<PolyPoint> poly, double max_x, double max_y, double min_x, double min_y)
    {
        var x = small_p.X;
        var y = small_p.Y;
        cross_region res = new cross_region();
        res.relation = point_poly_relation.relation_unknow;
        res.small_point = small_p;
        res.small_p_direction = small_p.Direction;
        // A point outside the sub-polygon's bounding box is out without scanning edges.
        bool outsizeMaxmin = x > max_x || x < min_x || y > max_y || y < min_y; // 比最大值还大，多边形外.
        if (outsizeMaxmin)
        {
            res.relation = point_poly_relation.out_poly;
            return res;
        }

        var polySize = poly.Count;

        List<double> rayX = new List<double>();
        for (int i = 0; i < polySize; i++)
        {
            var curPoint = poly[i];
            var nextPoint = poly[((i + 1) % polySize)];

            //新添加判断：点是否在端点上
            if (curPoint.X == x && curPoint.Y == y)
            {
                res.relation = point_poly_relation.on_poly;
                res.on_big_point = curPoint;
                res.on_big_p_idx = i;
                return res;
            }

            if (nextPoint.X == x && nextPoint.Y == y)
            {
                res.relation = point_poly_relation.on_poly;
                res.on_big_point = nextPoint;
                res.on_big_p_idx = ((i + 1) % polySize);
                return res;
            }


            //根据射线算法得到无数射线交点
            if ((y >= curPoint.Y && y <= nextPoint.Y) || (y <= curPoint.Y && y >= nextPoint.Y))
            {
                line_info t_m = new line_info();
                line_fitting(curPoint.X, curPoint.Y, nextPoint.X, nextPoint.Y, ref t_m);

                double line_x_value = 0;
                // A vertical edge keeps k at its -1 default from line_fitting, so it also takes
                // this path and line_x returns its ref_x.
                if (t_m.k != 0)
                {
                    line_x_value = line_x(y, t_m);
                }
                else
                {
                    // A horizontal edge counts only when the point lies on it, and then as a
                    // crossing at the point's own x.
                    if (y == curPoint.Y && ((x >= curPoint.X && x <= nextPoint.X) || (x >= nextPoint.X && x <= curPoint.X)))
                    {
                        line_x_value = x;
                    }
                    else
                    {
                        continue;
                    }

                }

                rayX.Add(line_x_value);
            }


        }
        //投票法得到最近的交点，以及选择使用的多边形.
        int rightCount = 0, leftCount = 0, sameCount = 0;
        // Crossings are sorted into right of, left of or at the point's x.
        for (var i = 0; i < rayX.Count; i++)
        {
            var dif = rayX[i] - x;
            if (dif > 0) rightCount++;
            else if (dif == 0) sameCount++;
            else leftCount++;
        }
        // Inside means crossings on both sides, or at the point plus on one side. Example: (0,0)
        // in the square from -1 to 1 meets x = -1 and x = 1, one left and one right, so in_poly.
        if (rightCount > 0 && leftCount > 0)
        {
            res.relation = point_poly_relation.in_poly;
        }
        else if (rightCount > 0 && sameCount > 0)
        {
            res.relation = point_poly_relation.in_poly;
        }
        else if (leftCount > 0 && sameCount > 0)
        {
            res.relation = point_poly_relation.in_poly;
        }
        else
        {
            res.relation = point_poly_relation.out_poly;
        }

        return res;
    }

    //直线拟合.
    private static void line_fitting(double x1, double y1, double x2, double y2, ref line_info res_line)
    {
        // Unlike get_vertical_line, this fits the line through the two points themselves, not a
        // perpendicular.
        double fittingK = -1, fittingB = -1;

        double fittingRefX = -1;
        bool kUnAvailable = false;
        double dY = y2 - y1;
        double dX = x2 - x1;
        if (dX != 0)
        {
            fittingK = dY / dX;
            fittingB = y1 - x1 * fittingK;
        }
        else
        {
            kUnAvailable = true;
            fittingRefX = x1;
        }

        res_line = new line_info();
        res_line.b = fittingB;
        res_line.k = fittingK;
        res_line.ref_x = fittingRefX;
        res_line.k_unavailable = kUnAvailable;
    }

    //直线得到对应点的x坐标，前提是知道在直线上. 后面可以使用以获得交点.
    private static double line_x(double y, line_info line)
    {
        // Solves y = kx + b for x; a vertical line returns ref_x whatever y is.
        double resX = 0;
        if (line.k_unavailable)
        {
            resX = line.ref_x;
        }
        else
        {
            resX = (y - line.b) / line.k;
        }
        return resX;
    }

    //没能在大边形、小边形之间得到交点
    private static bool search_cross_point(List<PolyPoint> sub_poly, PolyPoint now_small_point, PolyPoint last_small_point,
        ref int cross_sub_idx1, ref int cross_sub_idx2, ref PolyPoint res_cross_point)
    {
        var tmp = new List<PolyPoint>();
        for (int i = 0; i < sub_poly.Count; i++)
        {
            var next_idx = (i + 1) % sub_poly.Count;
            var p1 = sub_poly[i];
            var p2 = sub_poly[next_idx];

            var is_cross = check_segment_cross(p1, p2, now_small_point, last_small_point);
            // All four points must carry the same side tag, so an up segment of the new hull is
            // matched only with up edges of the sub-polygon.
            var same_big_poly = p1.Direction == p2.Direction;
            var big_poly_same_now_small = p1.Direction == now_small_point.Direction;
            var big_poly_same_fore_small = p1.Direction == last_small_point.Direction;
            if (is_cross && same_big_poly && big_poly_same_now_small && big_poly_same_fore_small)
            {
                double cross_x = 0;
                double cross_y = 0;
                //此时肯定是可交情况，但是可能由于数据误差导致没有成功计算出有效顶点，也可算是另参考条件
                bool success = line_cross(p1, p2, now_small_point, last_small_point, ref cross_x, ref cross_y);
                if (success)
                {
                    PolyPoint new_cross_point = new PolyPoint() { Point = new Point(cross_x, cross_y) };
                    tmp.Add(new_cross_point);
                    cross_sub_idx1 = i;
                    cross_sub_idx2 = next_idx;
                }
            }
        }



        // Several crossings are ambiguous and none gives nothing, so only a single crossing is
        // returned; the edge indexes are then that crossing's.
        if (tmp.Count == 1)
        {
            res_cross_point = tmp[0];
            return true;
        }
        else
        {
            return false;
        }
    }

    //判断线段相交.
    private static bool check_segment_cross(PolyPoint a, PolyPoint b, PolyPoint c, PolyPoint d)
    {
        var vector_ac = new my_vector() { X = (c.X - a.X), Y = (c.Y - a.Y) };
        var vector_ad = new my_vector() { X = (d.X - a.X), Y = (d.Y - a.Y) };

        var vector_bc = new my_vector() { X = (c.X - b.X), Y = (c.Y - b.Y) };
        var vector_bd = new my_vector() { X = (d.X - b.X), Y = (d.Y - b.Y) };



        var vector_ca = new my_vector() { X = (a.X - c.X), Y = (a.Y - c.Y) };
        var vector_cb = new my_vector() { X = (b.X - c.X), Y = (b.Y - c.Y) };
        var vector_da = new my_vector() { X = (a.X - d.X), Y = (a.Y - d.Y) };
        var vector_db = new my_vector() { X = (b.X - d.X), Y = (b.Y - d.Y) };

        double taldevan = 1e-9;
        //可能出现一条线的两个点相同的情况，此时两向量都是0，而0叉乘0不属于相交情况
        var vector1 = vector_product(vector_ac, vector_ad);
        // Each product is the cross product of the vectors from one end of ab to c and to d.
        var vector2 = vector_product(vector_bc, vector_bd);
        // Straddle test: the ends of one segment lie on opposite sides of the other, or touch it.
        // The taldevan tolerance allows touching, and the nonzero check rejects two zero products from
        // degenerate segments.
        bool Is_Cross2 = (vector1 * vector2 <= taldevan) && (vector1 != 0 || vector2 != 0);

        var vector3 = vector_product(vector_ca, vector_cb);
        var vector4 = vector_product(vector_da, vector_db);
        // The same test with the roles swapped: a and b against segment cd.
        bool Is_Cross1 = (vector3 * vector4 <= taldevan) && (vector3 != 0 || vector4 != 0);

        return Is_Cross1 && Is_Cross2;
    }

    /// <summary>
    /// z component of the 2D cross product. Example: (1,0) and (0,1) give 1; the sign tells which
    /// side b lies on from a.
    /// </summary>
    public static double vector_product(my_vector a, my_vector b)
    {
        return a.X * b.Y - b.X * a.Y;
    }


    //求线段的交点，点斜式存储.
    private static bool line_cross(PolyPoint p11, PolyPoint p12, PolyPoint p21, PolyPoint p22, ref double cross_x, ref double cross_y)
    {
        var line1 = get_normal_line(p11.Point, p12.Point);
        var line2 = get_normal_line(p21.Point, p22.Point);
        // Cramer's rule on the two general-form lines; d is zero when they are parallel.
        var d = line1.a * line2.b - line2.a * line1.b;

        if (d == 0)
        {
            cross_x = 0;
            cross_y = 0;
            return false;
        }
        // Example: through (0,0),(2,2) gives 2, -2, 0, and through (0,2),(2,0) gives -2, -2, 4; d
        // is -8, d1 -8, d2 -8, so the crossing is (1,1).
        var d1 = line1.b * line2.c - line2.b * line1.c;
        var d2 = line2.a * line1.c - line1.a * line2.c;
        cross_x = d1 / d;
        cross_y = d2 / d;


        return true;
    }

    //连接两个多边形
    private static bool connect_poly(ref MergePoly big_poly, MergePoly small_poly,
        ref int up_sub_size, int down_sub_size, List<connect_info> up_connect_info, List<connect_info> down_connect_info
        )
    {
        bool res = false;
        //同向有2个交点，需要利用交点重新分割新的多边形，；异向只要一个交点就够了因为多边形这样的后方边交集总是存在一个有的是
        if (up_connect_info.Count != 1 || down_connect_info.Count != 1)
        {
            return res;
        }
        var up_big_idx = up_connect_info[0].big_idx;
        var up_small_idx = up_connect_info[0].small_idx; ;
        var up_add_point = up_connect_info[0].add_point;
        // Up connect indexes are into sub_poly, where the down tail comes first, so the
        // down_sub_size-1 down points actually placed there are subtracted.
        var up_connect_b_idx = up_big_idx - (down_sub_size - 1);
        var up_connect_s_idx = up_small_idx;
        var small_up = small_poly.UpPoly;
        var big_up = big_poly.UpPoly;
        // The index checks keep both Take and Skip inside the lists and reject joins at the very
        // ends of either run.
        bool is_available_idx = up_connect_b_idx >= 0
            && up_connect_b_idx < (big_up.Count - 1) && up_connect_s_idx > 0
            && up_connect_s_idx < (small_up.Count - 1);
        if (!is_available_idx)
        {
            res = false;
            return res;
        }

        List<PolyPoint> new_up_polys = new List<PolyPoint>();
        // New up run: small up points before the join, the join point, then the big up run from
        // the join on.
        new_up_polys.InsertRange(0, small_up.Take(up_connect_s_idx));//小指针对应的索引这个上面的元素是包括的
        new_up_polys.Add(up_add_point);
        new_up_polys.AddRange(big_up.Skip(up_connect_b_idx));//大指针对应的索引这个位置的元素是要被丢掉的


        var down_big_idx = down_connect_info[0].big_idx;
        var down_small_idx = down_connect_info[0].small_idx; ;
        var down_add_point = down_connect_info[0].add_point;

        //原来是up_connect_b_idx临界值为size的，或者未交点为0不用修改，所以size需要-1 因为从0开始的.
        var down_connect_b_idx = down_big_idx;
        var down_connect_s_idx = down_small_idx;
        var small_down = small_poly.DownPoly;
        var big_down = big_poly.DownPoly;
        // down_connect_b_idx indexes the down tail at the front of sub_poly, whose entries are the
        // last down_sub_size - 1 points of big_down.
        bool is_down_available_idx = down_connect_b_idx > 0
            && down_connect_b_idx < (big_down.Count - 1) && down_connect_s_idx >= 0
            && down_connect_s_idx < (small_down.Count - 1);
        if (!is_down_available_idx)
        {
            res = false;
            return res;
        }
        List<PolyPoint> new_down_polys = new List<PolyPoint>();


        //比如原来只是3个顶点，前面都超出了其实就只有一个，这个长度不变的，
        new_down_polys.InsertRange(0, big_down.Take(big_down.Count - down_sub_size + (int)down_connect_b_idx));
        new_down_polys.Add(down_add_point);
        // The new down run ends with the new hull's down points from the join on.
        new_down_polys.AddRange(small_down.Skip((int)down_connect_s_idx));

        big_poly.UpPoly = new_up_polys;
        big_poly.DownPoly = new_down_polys;

        res = true;
        return res;

    }

    //测试ssp，得到子多边形构件
    private static List<PolyPoint> get_sub_poly(MergePoly big_poly, ref int up_size, ref int down_size, ref double max_x, ref double max_y, ref double min_x, ref double min_y)
    {
        var up_poly = big_poly.UpPoly;
        var down_poly = big_poly.DownPoly;

        // Each side is capped at 25 points; only 24 are used, and the caller receives the 25 as
        // up_size and down_size.
        var up_rect_dif = 25 > up_poly.Count ? up_poly.Count : 25;
        var down_rect_dif = 25 > down_poly.Count ? down_poly.Count : 25;
        List<PolyPoint> res = new List<PolyPoint>();
        // Takes the start of UpPoly and the end of DownPoly, the parts nearest where the previous
        // stroke ended.
        res.AddRange(up_poly.Take(up_rect_dif - 1));
        List<PolyPoint> down_children = new List<PolyPoint>();
        down_children.AddRange(down_poly.TakeLast(down_rect_dif - 1));
        up_size = up_rect_dif;
        down_size = down_rect_dif;

        for (int i = 0; i < res.Count; i++)
        {
            var cur_ssp = res[i];
            // Copies are re-tagged so that search_cross_point's direction match works even for
            // points merged in earlier calls.
            cur_ssp = cur_ssp with { Direction = MergeDirection.MergeUp };
            res[i] = cur_ssp;
            if (i == 0)
            {
                // The bounding box starts at the first up point; the down points only widen it.
                max_x = cur_ssp.X;
                min_x = cur_ssp.X;
                max_y = cur_ssp.Y;
                min_y = cur_ssp.Y;
                continue;
            }

            if (cur_ssp.X > max_x) max_x = cur_ssp.X;
            if (cur_ssp.X < min_x) min_x = cur_ssp.X;
            if (cur_ssp.Y > max_y) max_y = cur_ssp.Y;
            if (cur_ssp.Y < min_y) min_y = cur_ssp.Y;
        }
        for (int i = 0; i < down_children.Count; i++)
        {
            var cur_ssp = down_children[i];
            cur_ssp = cur_ssp with { Direction = MergeDirection.MergeDown };
            down_children[i] = cur_ssp;

            if (cur_ssp.X > max_x) max_x = cur_ssp.X;
            if (cur_ssp.X < min_x) min_x = cur_ssp.X;
            if (cur_ssp.Y > max_y) max_y = cur_ssp.Y;
            if (cur_ssp.Y < min_y) min_y = cur_ssp.Y;
        }
        // Down tail before up head matches the index shift connect_poly applies to up joins.
        List<PolyPoint> final_children = new List<PolyPoint>();
        final_children.AddRange(down_children);
        final_children.AddRange(res);
        return final_children;
    }

    #endregion
}
