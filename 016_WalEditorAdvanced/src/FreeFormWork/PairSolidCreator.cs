/*
 * Builds pairs of Revit solids, one top and one bottom, from four point rows per pair. Every
 * public Run overload ends in the out-parameter Run. That method takes an extremum height from
 * Geometric.GetExtremumHeight for each half and passes it to ReturnFreeFromSolid, which retries
 * SolidForFreeFormCreator.Run with other splitters and flags until one succeeds.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.Enums;
using WalEditorAdvancedData;
using WalEditorAdvanced.FreeFormWork.RectangleToTwoTriangleNS;
using WalEditorAdvanced.PointsWork;

namespace WalEditorAdvanced.FreeFormWork;



internal class PairSolidCreator
{
    /// <summary>
    /// Builds one PairSolid per input pair, in input order, passing the same delta to every pair.
    /// </summary>
    public static LstPairSolid Run(Document doc, List<PairLftRght> pairLftRghts, double delta = 0.2)
    {
        var lst = new LstPairSolid();
        for (var i = 0; i < pairLftRghts.Count; i++)
        {
            PairSolid pSldSet = Run(doc, pairLftRghts[i], delta);
            lst.Add(pSldSet);
        }

        return lst;
    }

    public static PairSolid Run(Document doc, PairLftRght pairLftRght, double delta = 0.2)
    {
        PairSolid pSldSet = new();
        // The out arguments write straight into pSldSet's solid fields.
        Run(doc, pairLftRght.lftTop, pairLftRght.rghtTop, pairLftRght.lftBot, pairLftRght.rghtBot, out pSldSet.solidTop, out pSldSet.solidBot, delta: delta);
        return pSldSet;
    }

    public static PairSolid Run(Document doc, List<XYZ> lftT, List<XYZ> rghtT, List<XYZ> lftB, List<XYZ> rghtB, double delta = 0.2)
    {
        PairSolid pSldSet = new();
        Run(doc, lftT, rghtT, lftB, rghtB, out pSldSet.solidTop, out pSldSet.solidBot, delta: delta);
        return pSldSet;
    }

    /// <summary>
    /// A half whose left list is empty is skipped, and its solid stays null. Only lftT and lftB
    /// counts are checked, so the matching right list must have points whenever the left one does.
    /// </summary>
    public static void Run(Document doc, List<XYZ> lftT, List<XYZ> rghtT, List<XYZ> lftB, List<XYZ> rghtB, out Solid solidTop, out Solid solidBot, double delta = 0.2)
    {
        solidTop = null;
        solidBot = null;

        if (lftT.Count > 0)
        {
            // TopBottom.Top with delta selects this height; the same call with TopBottom.Bottom
            // feeds the bottom solid.
            var hMax = Geometric.GetExtremumHeight(lftT, rghtT, TopBottom.Top, delta); //максимальная высота Tesselation-а
            solidTop = ReturnFreeFromSolid(doc, lftT, rghtT, hMax);
        }
        if (lftB.Count > 0)
        {
            var hMin = Geometric.GetExtremumHeight(lftB, rghtB, TopBottom.Bottom, delta);
            solidBot = ReturnFreeFromSolid(doc, lftB, rghtB, hMin);
        }
    }

    /// <summary>
    /// Tries eight setups in a fixed order: flag pairs (false, false), (false, true), (true,
    /// false), (true, true), with the width split before the height split within each. The first
    /// success is returned, and if all eight fail it throws.
    /// </summary>
    private static Solid ReturnFreeFromSolid(Document doc, List<XYZ> lftData, List<XYZ> rghtData, double upp)
    {
        Solid solid;

        if (SolidForFreeFormCreator.Run(doc, lftData, rghtData, upp, new RectangleToTwoTriangleInWidth(), out solid, false, false)) { return solid; }
        if (SolidForFreeFormCreator.Run(doc, lftData, rghtData, upp, new RectangleToTwoTriangleInHeight(), out solid, false, false)) { return solid; }

        Solid solid2;

        if (SolidForFreeFormCreator.Run(doc, lftData, rghtData, upp, new RectangleToTwoTriangleInWidth(), out solid2, false, true)) { return solid2; }
        if (SolidForFreeFormCreator.Run(doc, lftData, rghtData, upp, new RectangleToTwoTriangleInHeight(), out solid2, false, true)) { return solid2; }

        Solid solid3;
        if (SolidForFreeFormCreator.Run(doc, lftData, rghtData, upp, new RectangleToTwoTriangleInWidth(), out solid3, true, false)) { return solid3; }
        if (SolidForFreeFormCreator.Run(doc, lftData, rghtData, upp, new RectangleToTwoTriangleInHeight(), out solid3, true, false)) { return solid3; }

        Solid solid4;
        if (SolidForFreeFormCreator.Run(doc, lftData, rghtData, upp, new RectangleToTwoTriangleInWidth(), out solid4, true, true)) { return solid4; }
        if (SolidForFreeFormCreator.Run(doc, lftData, rghtData, upp, new RectangleToTwoTriangleInHeight(), out solid4, true, true)) { return solid4; }

        throw new Exception("У solid-а слишком краткие доступные данные, рекомендуется исправить исходные data.\nВерная точка сливания значений точек на высоте варьируется в промежутке (0, 0.1]");
    }

    /// <summary>
    /// Removes the same index from both lists so left and right stay paired. The index comes from
    /// whichever list has the tighter consecutive gap, moved off 0 so the first point survives. For
    /// example, a tightest gap between points 0 and 1 removes point 1.
    /// </summary>
    private static void RemovePointsWithMinDelta(List<XYZ> left, List<XYZ> right)
    {
        int indx;
        var indxL = GetIndexOfClosestPoint(left, out var dL);
        var indxR = GetIndexOfClosestPoint(right, out var dR);
        indx = dL < dR ? indxL : indxR;
        if (indx == 0) indx = 1;
        if (indx == left.Count - 1) indx = left.Count - 2;

        left.RemoveAt(indx);
        right.RemoveAt(indx);
    }

    /// <summary>
    /// Compares consecutive points by the distance between their Fn.Z00 forms and returns the index
    /// of the first point of the closest pair. Strict &lt; keeps the earliest index on ties. With
    /// fewer than two points it returns 0 and distance stays double.MaxValue.
    /// </summary>
    public static int GetIndexOfClosestPoint(List<XYZ> pts, out double distance)
    {
        int ind = 0;
        distance = double.MaxValue;

        for (int i = 0; i < pts.Count - 1; i++)
        {
            var pt = pts[i];
            var ptNext = pts[i + 1];
            var localDist = Fn.Z00(pt).DistanceTo(Fn.Z00(ptNext));
            if (localDist < distance)
            {
                distance = localDist;
                ind = i;
            }
        }

        return ind;
    }
}
