/*
 * Maps a layout number from 1 to 11 to a hard-coded list of HingedComponents built from a CubeData
 * instance. GetHinges is the only public entry; it sends each number to its own private builder
 * and throws for any other number. Each builder groups Model3D pieces with Hinge objects. The
 * pieces come from CubeData.GetLine (two indices) and CubeData.GetSurface (four indices), and the
 * hinges come from CubeData.GetHinge; every index used is between 0 and 7. Each builder then
 * appends whatever CubeData.GetLeftHingedComponents returns. The class keeps no state, and every
 * call builds and returns a new list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 铰接关系工厂类
    /// </summary>
    static class CubeHingeFactory
    {
        /// <summary>
        /// Returns the entry list for layout numbers 1 to 11. The number is checked before cubeData
        /// is touched, so an unknown value such as 0, 12 or -1 fails with
        /// ArgumentOutOfRangeException naming the parameter "type", and no CubeData method runs.
        /// The result is the builder's List&lt;HingedComponents&gt; typed as IList. A caller may
        /// add or remove entries without changing the list another call returns, because each call
        /// creates its own list.
        /// </summary>
        public static IList<HingedComponents> GetHinges(int type, CubeData cubeData)
        {
            // Each case returns the list from the builder with the same number unchanged. Nothing
            // else maps numbers to builders, so a new layout needs both a case here and a new
            // builder method.
            switch (type)
            {
                case 1:
                    return GetCubeExpandingDataType1(cubeData);
                case 2:
                    return GetCubeExpandingDataType2(cubeData);
                case 3:
                    return GetCubeExpandingDataType3(cubeData);
                case 4:
                    return GetCubeExpandingDataType4(cubeData);
                case 5:
                    return GetCubeExpandingDataType5(cubeData);
                case 6:
                    return GetCubeExpandingDataType6(cubeData);
                case 7:
                    return GetCubeExpandingDataType7(cubeData);
                case 8:
                    return GetCubeExpandingDataType8(cubeData);
                case 9:
                    return GetCubeExpandingDataType9(cubeData);
                case 10:
                    return GetCubeExpandingDataType10(cubeData);
                case 11:
                    return GetCubeExpandingDataType11(cubeData);
                // Reached for every value outside 1 to 11. The message is Chinese; it says there
                // is no hinge relation for the given type and embeds the rejected value.
                default:
                    throw new ArgumentOutOfRangeException("type", $"没有type为 {type} 的铰接关系。");
            }
        }

        /// <summary>
        /// Builds layout 1: nine entries of its own, then the shared remainder. The first five
        /// entries are tied to hinges (0,4), (0,3), (1,2) and (5,6), except the fourth, which drops
        /// (0,4) and keeps the other three. Entries six to nine are each tied to hinge (6,7) alone.
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType1(CubeData cubeData)
        {
            // In the first group, entries one to four hold only lines, and entry five holds the
            // surfaces (0,4,5,1), (0,3,7,4), (0,1,2,3) and (1,5,6,2). The (6,7) group has three
            // one-line entries and then the single surface (3,2,6,7). Wherever an entry's hinge
            // list is shorter than its group's, it is the group's list with leading hinges
            // removed; every layout in this class keeps that rule.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,5), cubeData.GetLine(4, 7), cubeData.GetLine(0, 3), cubeData.GetLine(1,2)
                    }, new List<Hinge> { cubeData.GetHinge(0, 4), cubeData.GetHinge(0, 3), cubeData.GetHinge(1, 2),cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1), cubeData.GetLine(0, 4), cubeData.GetLine(0, 1), cubeData.GetLine(1,5)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 4), cubeData.GetHinge(0, 3), cubeData.GetHinge(1, 2),cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(4,5),cubeData.GetLine(3, 7), cubeData.GetLine(2, 3), cubeData.GetLine(2,6)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 4), cubeData.GetHinge(0, 3), cubeData.GetHinge(1, 2),cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4),cubeData.GetLine(3, 0), cubeData.GetLine(1, 2)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 3), cubeData.GetHinge(1, 2),cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,4,5,1), cubeData.GetSurface(0,3,7,4), cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(1,5,6,2)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 4), cubeData.GetHinge(0, 3), cubeData.GetHinge(1, 2),cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,6)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(3,2,6,7)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
            };

            // The entries from GetLeftHingedComponents go after the nine built above, so result
            // positions 0 to 8 are fixed here and anything later comes from CubeData.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 2 with fourteen entries in three groups before the shared remainder. The
        /// first five are tied to hinges (1,2) and (5,6), the next four to (4,5), and the last five
        /// to (7,3) and (7,4).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType2(CubeData cubeData)
        {
            // In the first and third groups, the fourth entry drops the leading hinge and keeps
            // only (5,6) or (7,4), and the fifth gathers that group's two surfaces. The (4,5)
            // group is three single lines and then surface (0,4,5,1). Surface (1,5,2,6) uses the
            // same four indices as layout 1's (1,5,6,2) but in another order; how that order is
            // read is decided by GetSurface.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,0), cubeData.GetLine(1, 2)
                    }, new List<Hinge> { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1), cubeData.GetLine(1, 5)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3),cubeData.GetLine(2, 6)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,2)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(1,5,2,6)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,5)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,4,5,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,6), cubeData.GetLine(3, 0)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 3), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3),cubeData.GetLine(0, 4)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 3), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(6,7), cubeData.GetLine(3, 7)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 3), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3, 7)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(3, 2, 6, 7), cubeData.GetSurface(0,3,7,4)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 3), cubeData.GetHinge(7, 4) })
            };

            // Positions 0 to 13 of the result come from this method; the shared entries follow.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 3 with thirteen entries. The first five are tied to hinges (3,2), (3,0)
        /// and (7,4), followed by four entries on (4,5) and four on (5,6).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType3(CubeData cubeData)
        {
            // The first three entries carry three lines each, and the fourth carries the surfaces
            // (3,2,6,7), (0,1,2,3) and (0,3,7,4). The fifth entry comes after the surfaces and
            // keeps only (3,0) and (7,4). In the two single-hinge groups, every entry holds
            // exactly one Model3D: three lines and then one surface.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(6,7), cubeData.GetLine(2, 3),cubeData.GetLine(0, 3)
                    }, new List<Hinge> { cubeData.GetHinge(3, 2), cubeData.GetHinge(3, 0), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,6), cubeData.GetLine(1, 2), cubeData.GetLine(0, 4)
                    }, new List<Hinge>  { cubeData.GetHinge(3, 2), cubeData.GetHinge(3, 0), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(7,3),cubeData.GetLine(1, 0), cubeData.GetLine(3, 7)
                    }, new List<Hinge>  { cubeData.GetHinge(3, 2), cubeData.GetHinge(3, 0), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(3,2,6,7), cubeData.GetSurface(0, 1, 2, 3), cubeData.GetSurface(0, 3, 7, 4)
                    }, new List<Hinge>  { cubeData.GetHinge(3, 2), cubeData.GetHinge(3, 0), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3), cubeData.GetLine(0, 3)
                    }, new List<Hinge>  { cubeData.GetHinge(3, 0), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,5)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,4,5,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,1)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(5,1)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(6,2)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(1, 5, 6, 2)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 6) })
            };

            // Positions 0 to 12 belong to this layout; CubeData's shared entries are added after
            // them.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 4 with thirteen entries. The first five are tied to hinges (0,3), (1,2)
        /// and (5,6), followed by four on (4,5) and four on (6,7).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType4(CubeData cubeData)
        {
            // Unlike layout 3, the shortened entry comes fourth, before the surface entry; it
            // keeps (1,2) and (5,6) and holds lines (3,0) and (1,2). The (4,5) group makes the
            // same four calls as in layouts 2 and 3, and the (6,7) group the same four as the end
            // of layout 1.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(7,4), cubeData.GetLine(3, 0), cubeData.GetLine(1, 2)
                    }, new List<Hinge> { cubeData.GetHinge(0, 3), cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4), cubeData.GetLine(0, 1), cubeData.GetLine(1, 5)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 3), cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7), cubeData.GetLine(2, 3), cubeData.GetLine(2, 6)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 3), cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,0), cubeData.GetLine(1, 2)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0, 3, 7, 4), cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(1,5,6,2)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 3), cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,5)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,4,5,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,6)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(3,2,6,7)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) })
            };

            // The entries from CubeData start at position 13.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 5, which ties with layout 6 as the longest at seventeen entries. There are
        /// five entries on hinges (1,2) and (5,6), four on (5,1) and (5,6), four on (7,4) and four
        /// on (6,7).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType5(CubeData cubeData)
        {
            // The first group puts its two surfaces fourth and its shortened entry, line (1,2) on
            // (5,6) alone, fifth. The (5,1) group's first entry mixes surface (0,4,5,1) with line
            // (5,1) in one list; the Model3D element type allows this, since both calls fill the
            // same list. The next three entries hold one line each. Line (7,3) is requested in
            // both the (7,4) and (6,7) groups, once under each hinge.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3), cubeData.GetLine(1, 2)
                    }, new List<Hinge> { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3), cubeData.GetLine(2, 6)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,0), cubeData.GetLine(1, 5)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(1,5,6,2)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,2)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,4,5,1), cubeData.GetLine(5, 1)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 1), cubeData.GetHinge(5,6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0, 4)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 1), cubeData.GetHinge(5,6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 1), cubeData.GetHinge(5,6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(4,5)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 1), cubeData.GetHinge(5,6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0, 3)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(7,3)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(4,0)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,3,7,4)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(7,3)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(6,2)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(3, 2, 6, 7)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
            };

            // Positions 0 to 16 come from above; the shared entries start at 17.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 6 with seventeen entries. Its first four entries match layout 2's call for
        /// call, and its fifth covers the same surfaces but passes (1,5,6,2) where layout 2 passes
        /// (1,5,2,6). These are followed by four single-Model3D entries each on hinges (7,4), (4,5)
        /// and (6,7).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType6(CubeData cubeData)
        {
            // Each trailing group lists three lines and then one surface: (0,3,7,4) under (7,4),
            // (0,4,5,1) under (4,5), and (3,2,6,7) under (6,7). Line (0,4) is requested in both
            // the (7,4) and (4,5) groups, once under each hinge.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,0), cubeData.GetLine(1, 2)
                    }, new List<Hinge> { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1), cubeData.GetLine(1, 5)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3), cubeData.GetLine(2, 6)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,2)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(1,5,6,2)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,3,7,4)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,5)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,4,5,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,6)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(3,2,6,7)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) })
            };

            // Positions 0 to 16 come from above, and CubeData's entries follow from 17.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 7 with fourteen entries. There are five on hinges (1,2) and (5,6), four on
        /// (4,5), and five on (3,7) and (6,7).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType7(CubeData cubeData)
        {
            // The first group has the same shape as layout 5's, with some line pairs written the
            // other way round, such as (6,2) and (5,1). Surfaces here are passed as (0,1,4,5),
            // (1,2,5,6) and (0,3,4,7), the same index sets that earlier layouts pass as (0,4,5,1),
            // (1,5,6,2) and (0,3,7,4). The last group puts line (2,3), on hinge (6,7) alone, just
            // before its two-surface entry.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3), cubeData.GetLine(1, 2)
                    }, new List<Hinge> { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3), cubeData.GetLine(6, 2)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,0), cubeData.GetLine(5, 1)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(1,2,5,6)
                    }, new List<Hinge>  { cubeData.GetHinge(1, 2), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,2)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0, 1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(5,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(4,0)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,4,5)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(4,0), cubeData.GetLine(7,3)
                    }, new List<Hinge>  { cubeData.GetHinge(3,7), cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3), cubeData.GetLine(3,7)
                    }, new List<Hinge>  { cubeData.GetHinge(3,7),cubeData.GetHinge(6,7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(4,7), cubeData.GetLine(2, 6)
                    }, new List<Hinge>  { cubeData.GetHinge(3,7),cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,3,4,7), cubeData.GetSurface(2,3,6,7)
                    }, new List<Hinge>  { cubeData.GetHinge(3,7),cubeData.GetHinge(6, 7) })
            };

            // Positions 0 to 13 come from above; the shared entries start at 14.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 8 with thirteen entries. The first five are tied to hinges (2,3), (2,6)
        /// and (5,6), followed by four single-Model3D entries on (7,4) and four on (4,5).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType8(CubeData cubeData)
        {
            // The fourth entry keeps only (2,6) and (5,6), and the fifth holds the surfaces
            // (0,1,2,3), (2,3,6,7) and (1,2,5,6). Lines (2,3) and (2,6) are requested in both of
            // the first two entries. Layouts 9 and 10 start with these same five entries call for
            // call, so a change meant for all three must be made in each.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1), cubeData.GetLine(2, 3), cubeData.GetLine(2, 6)
                    }, new List<Hinge> { cubeData.GetHinge(2, 3), cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3), cubeData.GetLine(2, 3), cubeData.GetLine(2, 6)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 3), cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,2), cubeData.GetLine(6,7), cubeData.GetLine(1, 5)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 3), cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7),cubeData.GetLine(1, 2)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(2,3,6,7), cubeData.GetSurface(1,2,5,6)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 3), cubeData.GetHinge(2,6), cubeData.GetHinge(5,6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,3,4,7)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,5)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,4,5)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) })
            };

            // Positions 0 to 12 come from above, and the shared entries follow.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 9 with ten entries: the five it shares with layouts 8 and 10, then five on
        /// hinges (0,4) and (7,4).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType9(CubeData cubeData)
        {
            // In the second group, three two-line entries come first. The fourth entry, line
            // (0,3), keeps only (7,4), and the fifth holds surfaces (0,1,4,5) and (0,4,3,7).
            // Layout 10 has the same shape but uses hinges (4,0) and (4,5) in place of (0,4) and
            // (7,4).
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1), cubeData.GetLine(2, 3), cubeData.GetLine(2, 6)
                    }, new List<Hinge> { cubeData.GetHinge(2, 3), cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3), cubeData.GetLine(2, 3), cubeData.GetLine(2, 6)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 3), cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,2), cubeData.GetLine(6,7), cubeData.GetLine(1, 5)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 3), cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7),cubeData.GetLine(1, 2)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(2,3,6,7), cubeData.GetSurface(1,2,5,6)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 3), cubeData.GetHinge(2,6), cubeData.GetHinge(5,6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,5), cubeData.GetLine(0, 4)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 4), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(4,5), cubeData.GetLine(0, 4)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 4), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,0), cubeData.GetLine(3,7)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 4), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,4,5), cubeData.GetSurface(0,4,3,7)
                    }, new List<Hinge>  { cubeData.GetHinge(0, 4), cubeData.GetHinge(7,4) })
            };

            // Positions 0 to 9 come from above; the shared entries start at 10.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 10 with ten entries: the five it shares with layouts 8 and 9, then five on
        /// hinges (4,0) and (4,5).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType10(CubeData cubeData)
        {
            // The second group's two-line entries pair (3,7) with (0,4), (4,7) with (0,4), and
            // (3,0) with (5,1). The fourth entry, line (0,1), keeps only (4,5), and the fifth
            // holds surfaces (0,3,4,7) and (0,1,4,5). Hinge (4,0) reverses layout 9's (0,4);
            // whether that changes the Hinge returned is up to GetHinge.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1), cubeData.GetLine(2, 3), cubeData.GetLine(2, 6)
                    }, new List<Hinge> { cubeData.GetHinge(2, 3), cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3), cubeData.GetLine(2, 3), cubeData.GetLine(2, 6)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 3), cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,2), cubeData.GetLine(6,7), cubeData.GetLine(1, 5)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 3), cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7),cubeData.GetLine(1, 2)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 6), cubeData.GetHinge(5, 6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(2,3,6,7), cubeData.GetSurface(1,2,5,6)
                    }, new List<Hinge>  { cubeData.GetHinge(2, 3), cubeData.GetHinge(2,6), cubeData.GetHinge(5,6) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,7), cubeData.GetLine(0, 4)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 0), cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(4,7), cubeData.GetLine(0, 4)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 0),cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(3,0), cubeData.GetLine(5, 1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 0), cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 5) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0, 3, 4, 7), cubeData.GetSurface(0,1,4,5)
                    }, new List<Hinge>  { cubeData.GetHinge(4, 0), cubeData.GetHinge(4,5) })
            };

            // The entries from CubeData start at position 10.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }

        /// <summary>
        /// Builds layout 11 with eleven entries. The first six use hinges taken from (5,1), (6,2)
        /// and (6,7), and the last five use (3,0) and (7,4).
        /// </summary>
        private static IList<HingedComponents> GetCubeExpandingDataType11(CubeData cubeData)
        {
            // The first group's shortened entries sit on either side of the three-surface entry.
            // Entry four, line (2,3), keeps only (6,7), and entry six, line (1,5), keeps (6,2) and
            // (6,7). The second group has three two-line entries, then surfaces (0,1,2,3) and
            // (0,3,4,7), then line (0,3) on (7,4) alone. As a result, the last entry built here
            // holds a line and no surface.
            var hinges = new List<HingedComponents>
            {
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,4), cubeData.GetLine(1, 5), cubeData.GetLine(2, 6)
                    }, new List<Hinge> { cubeData.GetHinge(5, 1), cubeData.GetHinge(6, 2), cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,1), cubeData.GetLine(1, 2), cubeData.GetLine(2, 6)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 1), cubeData.GetHinge(6, 2), cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(4,5), cubeData.GetLine(6,5), cubeData.GetLine(3, 7)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 1), cubeData.GetHinge(6, 2), cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,4,5), cubeData.GetSurface(1,2,5,6), cubeData.GetSurface(2,6,3,7)
                    }, new List<Hinge>  { cubeData.GetHinge(5, 1), cubeData.GetHinge(6, 2), cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,5)
                    }, new List<Hinge>  { cubeData.GetHinge(6, 2), cubeData.GetHinge(6, 7) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,2), cubeData.GetLine(3,0)
                    }, new List<Hinge>  { cubeData.GetHinge(3, 0), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(2,3), cubeData.GetLine(3, 7)
                    }, new List<Hinge>  { cubeData.GetHinge(3, 0), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(1,0), cubeData.GetLine(4,0)
                    }, new List<Hinge>  { cubeData.GetHinge(3, 0), cubeData.GetHinge(7, 4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetSurface(0,1,2,3), cubeData.GetSurface(0,3,4,7)
                    }, new List<Hinge>  { cubeData.GetHinge(3, 0), cubeData.GetHinge(7,4) }),
                new HingedComponents(new List<Model3D>
                    {
                        cubeData.GetLine(0,3)
                    }, new List<Hinge>  { cubeData.GetHinge(7, 4) })
            };

            // Positions 0 to 10 come from above, and CubeData's shared entries follow.
            hinges.AddRange(cubeData.GetLeftHingedComponents());
            return hinges;
        }
    }
}
