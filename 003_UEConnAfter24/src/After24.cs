/*
 * Collects boundary curves from topography surfaces and toposolids that are visible in a 3D view
 * or that come before the current phase. The two id helpers pass both terrain types to the phase
 * utilities. GetTopoLines takes those ids and appends each element's curves within the given X/Y
 * bounds to one shared list. The toposolid step gathers top and bottom face curves and drops
 * repeats using an endpoint comparer that ignores direction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;
using FenriTro.Refactoring;

namespace UEConnAfter24
{
    public partial class After24
    {
        public static List<ElementId> GetVisibleTopoIds(Document doc, View3D V3D)
        {
            List<Type> tps = new List<Type> {
                typeof(TopographySurface),
                typeof(Toposolid)
            };

            return clPhases.ElementIdVisible(doc, tps, V3D);
        }

        public static List<ElementId> GetElementIdBeforeCurrentPhaseTopo(Document doc)
        {
            List<Type> tps = new List<Type> {
                typeof(TopographySurface),
                typeof(Toposolid)
            };

            return clPhases.ElementIdBeforeCurrentPhase(doc, tps);
        }
        public static List<Curve> GetTopoLines(List<ElementId> elIds, Document doc, double MaxX, double MinX, double MaxY, double MinY)
        {
            List<Curve> tLs = new List<Curve>();

            foreach (ElementId id in elIds)
            {
                Element topo = doc.GetElement(id);

                // A new bounds record is built for each element. Both helpers receive the same
                // list by ref, so curves from all elements build up in id order.
                UESettings.ExtremumCoords ec = new FenriTro.Refactoring.UESettings.ExtremumCoords()
                {
                    MaxX = MaxX,
                    MinX = MinX,
                    MaxY = MaxY,
                    MinY = MinY

                };

                b(ref tLs, topo, ec);
                AddToposolidLines(ref tLs, topo, ec);
            }
            return tLs;
        }

        private static void AddToposolidLines(ref List<Curve> tLs, Element floor, UESettings.ExtremumCoords ec)
        {

            ICollection<ElementId> id_s = new List<ElementId>();
            id_s.Add(floor.Id);
            var doc = floor.Document;

            // The bounds are passed in MinX, MinY, MaxX, MaxY order, which differs from the
            // record's field order.
            List<Curve> tempCrvTop = GetFloorTopOrBottomGeometry<Toposolid>(doc, id_s, true, ec.MinX, ec.MinY, ec.MaxX, ec.MaxY);
            // Repeats are removed from the top and bottom sets separately, so a curve that appears
            // in both sets is kept twice.
            tempCrvTop = tempCrvTop.Distinct(new CurveEndpointComparer()).ToList();

            List<Curve> tempCrvBot = GetFloorTopOrBottomGeometry<Toposolid>(doc, id_s, false, ec.MinX, ec.MinY, ec.MaxX, ec.MaxY);
            tempCrvBot = tempCrvBot.Distinct(new CurveEndpointComparer()).ToList();

            // In each appended block, bottom curves come before top curves.
            tempCrvTop.InsertRange(0, tempCrvBot);
            tLs.AddRange(tempCrvTop);

        }

        /// <summary>
        /// A segment is rejected only when both endpoints lie beyond the same edge. For example,
        /// (-5,0) to (5,0) against a 0..1 box is kept because it crosses the box.
        /// </summary>
        public static bool InBox2(XYZ p0, XYZ p1, UESettings.ExtremumCoords ec)
        {

            if (p0.X < ec.MinX && p1.X < ec.MinX)
                return false;

            if (p0.X > ec.MaxX && p1.X > ec.MaxX)
                return false;

            if (p0.Y < ec.MinY && p1.Y < ec.MinY)
                return false;

            if (p0.Y > ec.MaxY && p1.Y > ec.MaxY)
                return false;

            return true;
        }

        private static void AddLineIfLong(XYZ p0, XYZ p1, ref List<Curve> list)
        {
            // Segments of 0.1 internal units or shorter, including exactly 0.1, are skipped rather
            // than turned into a Line.
            if (p0.DistanceTo(p1) > 0.1)
            {
                Line line = Line.CreateBound(p0, p1);
                list.Add(line);
            }
        }
        private static bool SegmentInBox(XYZ p0, XYZ p1, double ext_minX, double ext_maxX, double ext_minY, double ext_maxY)
        {

            if (p0.X < ext_minX && p1.X < ext_minX)
                return false;

            if (p0.X > ext_maxX && p1.X > ext_maxX)
                return false;

            if (p0.Y < ext_minY && p1.Y < ext_minY)
                return false;

            if (p0.Y > ext_maxY && p1.Y > ext_maxY)
                return false;

            return true;
        }
    }

}

/// <summary>
/// Two curves are equal when their start and end points match pairwise in either orientation, so a
/// reversed copy counts as a duplicate.
/// </summary>
internal sealed class CurveEndpointComparer : IEqualityComparer<Curve>
{
    public bool Equals(Curve x, Curve y)
    {
        iCurve ic1 = Fn.ToiCurve(x);
        iCurve ic2 = Fn.ToiCurve(y);

        XYZ v0 = Fn.StartPointFn(ic1);
        XYZ v1 = Fn.StartPointFn(ic2);

        XYZ v2 = Fn.EndPointFn(ic1);
        XYZ v3 = Fn.EndPointFn(ic2);
        if (Fn.XYCompareE(v0, v1, 2) && Fn.XYCompareE(v2, v3, 2))
            return true;
        if (Fn.XYCompareE(v0, v3, 2) && Fn.XYCompareE(v2, v1, 2))
            return true;

        return false;
    }

    public int GetHashCode(Curve obj)
    {
        // A constant hash puts every curve in one bucket, so Distinct must call Equals for each
        // pair. This is needed because equality ignores direction.
        return 0;
    }
}
