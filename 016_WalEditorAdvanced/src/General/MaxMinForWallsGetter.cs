/*
 * Gives each wall a top height and a bottom height taken from point profiles, keeping the results
 * in wall order. With one profile, every wall shares that profile's heights. With several, each
 * wall uses the profile whose top-edge midpoints after Z00 lie nearest its curve midpoint after
 * Z00.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.TestDataWork;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.General
{
    internal static class MaxMinForWallsGetter
    {
        public static void Run(
            List<Wall> walls,
            List<PairLftRght> points,
            out List<double> maxs,
            out List<double> mins)
        {
            maxs = new List<double>();
            mins = new List<double>();
            // One profile needs no distance search. For example, top Z values 9 and 10 with bottom
            // values 0 and 1 give every wall max 10 and min 0.
            if (points.Count == 1)
            {
                double maxz = GetMaxz(points[0], MaxMin.Max);
                double minz = GetMaxz(points[0], MaxMin.Min);
                maxs = walls.Select(_ => maxz).ToList();
                mins = walls.Select(_ => minz).ToList();
            }
            else
            {
                List<List<XYZ>> verticalMidpoints = GetVerticalMidpoints(points);
                for (int index1 = 0; index1 < walls.Count; ++index1)
                {
                    XYZ zZ00 = walls[index1].ToiCurve().MidPoint().Z00();
                    double dist = double.PositiveInfinity;
                    int index2 = 0;
                    // index2 starts at 0, so if every profile has no points the first profile is
                    // used.
                    GetClosestLocIndexToPoint(verticalMidpoints, zZ00, ref index2, ref dist);
                    maxs.Add(GetMaxz(points[index2], MaxMin.Max));
                    mins.Add(GetMaxz(points[index2], MaxMin.Min));
                    dist = double.PositiveInfinity;
                }
            }
        }

        private static void GetClosestLocIndexToPoint(
            List<List<XYZ>> verti,
            XYZ zz00,
            ref int i,
            ref double dist)
        {
            for (int index = 0; index < verti.Count; ++index)
            {
                for (int index1 = 0; index1 < verti[index].Count; ++index1)
                {
                    // A strict less-than keeps the earlier profile when two distances tie.
                    if (verti[index][index1].DistanceTo(zz00) < dist)
                    {
                        dist = verti[index][index1].DistanceTo(zz00);
                        i = index;
                    }
                }
            }
        }

        /// <summary>
        /// Max gives the highest Z over both top lists, and Min gives the lowest Z over both bottom
        /// lists. First throws if the chosen lists are empty.
        /// </summary>
        private static double GetMaxz(PairLftRght v, MaxMin maxori)
        {
            return maxori == MaxMin.Max
                ? v.lftTop.Concat<XYZ>((IEnumerable<XYZ>)v.rghtTop).ToList<XYZ>()
                    .OrderByDescending<XYZ, double>((Func<XYZ, double>)(vv => vv.Z))
                    .First<XYZ>().Z
                : v.lftBot.Concat<XYZ>((IEnumerable<XYZ>)v.rghtBot).ToList<XYZ>()
                    .OrderBy<XYZ, double>((Func<XYZ, double>)(vv => vv.Z))
                    .First<XYZ>().Z;
        }

        private static List<List<XYZ>> GetVerticalMidpoints(List<PairLftRght> points)
        {
            var xyzListList = new List<List<XYZ>>();
            for (int index = 0; index < points.Count; ++index)
            {
                var list1 = points[index].lftTop.Select<XYZ, XYZ>((Func<XYZ, XYZ>)(v => v.Z00())).ToList<XYZ>();
                var list2 = points[index].rghtTop.Select<XYZ, XYZ>((Func<XYZ, XYZ>)(v => v.Z00())).ToList<XYZ>();
                List<XYZ> xyzList = new List<XYZ>();
                // Left and right top points pair by index, so rghtTop needs at least as many
                // points as lftTop. For example, (0,0,0) and (2,0,0) give (1,0,0).
                for (int index1 = 0; index1 < list1.Count; ++index1)
                    xyzList.Add((list1[index1] + list2[index1]) / 2.0);
                xyzListList.Add(xyzList);
            }

            return xyzListList;
        }
    }
}
