/*
 * Cuts openings into a railing's host that follow the railing's path. Create caches the document
 * and its short-curve tolerance in fields, then turns the railing path into a CurveLoop. It hands
 * that loop to CreateOpening together with the caller's offset and the railing's host id. A closed
 * loop is split into several loops by GeomUtils, while an open loop stays whole. Each piece is
 * offset twice to the same side to form a band, capped at both ends when open, cut into the host,
 * then moved out and back. One opening per piece is returned, in piece order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Utils.GeomUtilsNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;

public class OpeningCreator : IOpeningCreator
{
    private Document doc;
    private double   shortCurveTolerance;
    private readonly double tolerance = Common.DTOClasses.Tolerance.CurbBaseOffset;

    public IList<Element> Create(Railing railing, double offset)
    {
        doc = railing.Document;
        shortCurveTolerance = doc.Application.ShortCurveTolerance;

        var curveLoop = GetCurveLoop(railing);

        var elements = CreateOpening(
            curveLoop,
            offset,
            railing.HostId);
        return elements;
    }

    private CurveLoop GetCurveLoop(Railing railing)
    {
        // CurveLoop.Create throws unless the curves form a contiguous chain, so the path's curves
        // are ordered first.
        var curves = GeomUtils.SortCurvesWithoutReversing(railing.GetPath());

        var curveLoop = Autodesk.Revit.DB.CurveLoop.Create(curves);

        return curveLoop;
    }

    private IList<Element> CreateOpening(CurveLoop railingCurveLoop,
        double offset,
        ElementId hostId)
    {
        var elements = new List<Element>();
        var curveLoops = SplitOpeningToShortSegments(railingCurveLoop);
        for(var i = 0; i < curveLoops.Count; i++)
        {
            var curveLoop = curveLoops[i];
            // With tolerance t and offset d, the inner chain lies t from the path and the outer
            // chain d + 20t from it. Both go to the same side because they share the normal −Z.
            // For d = 10t the band between them is 29t wide.
            var curveArrayInside = CurveLoop.CreateViaOffset(curveLoop, tolerance, XYZ.BasisZ.Negate());
            var curveArrayOutside = CurveLoop.CreateViaOffset(
                curveLoop,
                offset + 20 * tolerance,
                XYZ.BasisZ.Negate());
            var curveArray = new CurveArray();
            curveArrayInside.ToList()
               .ForEach(curveArray.Append);
            curveArrayOutside.ToList()
               .ForEach(curveArray.Append);

            // An open piece gives two open chains, so two lines join their start points and their
            // end points to close the boundary.
            if(curveLoop.IsOpen())
            {
                var line = Autodesk.Revit.DB.Line.CreateBound(
                    curveArrayInside.ToList()
                       .First()
                       .GetEndPoint(0),
                    curveArrayOutside.ToList()
                       .First()
                       .GetEndPoint(0));

                var line1 = Autodesk.Revit.DB.Line.CreateBound(
                    curveArrayInside.ToList()
                       .Last()
                       .GetEndPoint(1),
                    curveArrayOutside.ToList()
                       .Last()
                       .GetEndPoint(1));
                curveArray.Append(line);
                curveArray.Append(line1);
            }

            // Passing false asks for a vertical cut through the host rather than one perpendicular
            // to its face.
            var opening = doc.Create.NewOpening(
                doc.GetElement(hostId),
                curveArray,
                false);

            //после создания проема возвращаем на место, чтобы не было смещения и нахлеста
            MoveOpeningReverse(opening);
            elements.Add(opening);
        }

        return elements;
    }

    /// <summary>
    ///     Разбиваем проем на набор отдельных замкнутых строк
    /// </summary>
    /// <param name="curveLoop"></param>
    /// <returns></returns>
    private IList<CurveLoop> SplitOpeningToShortSegments(CurveLoop curveLoop)
    {
        // Only closed loops are split. An open loop comes back as a one-element list, so
        // CreateOpening handles both cases the same way.
        if(!curveLoop.IsOpen())
        {
            var retVal1 = GeomUtils.SplitCurveLoop(curveLoop, shortCurveTolerance).ToList();
            return retVal1;
        }

        var retVal = new List<CurveLoop>
        {
            curveLoop
        };
        return retVal;
    }

    /// <summary>
    /// The net displacement is zero: 0.1 along X, then back. Regenerate between the two moves makes
    /// Revit rebuild the opening at the shifted place before it returns.
    /// </summary>
    private static void MoveOpeningReverse(Opening opening)
    {
        var doc = opening.Document;
        ElementTransformUtils.MoveElement(doc, opening.Id, 0.1 * XYZ.BasisX);
        doc.Regenerate();
        ElementTransformUtils.MoveElement(doc, opening.Id, -0.1 * XYZ.BasisX);
    }


    private CurveLoop DesignCurveLoop(CurveLoop curveLoop)
    {
        var lst = curveLoop.ToList();

        var first = lst.First() as Autodesk.Revit.DB.Line;
        if(first.Length < doc.Application.ShortCurveTolerance + 0.0032808398950131233)
        {
            lst.RemoveAt(0);
        }
        else
        {
            lst[0] = Autodesk.Revit.DB.Line.CreateBound(
                first.GetEndPoint(0) + first.Direction * 1 / 304.8,
                first.GetEndPoint(1));
        }

        var last = lst.Last() as Autodesk.Revit.DB.Line;
        if(last.Length < doc.Application.ShortCurveTolerance + 0.0032808398950131233)
        {
            lst.RemoveAt(lst.Count - 1);
        }
        else
        {
            lst[lst.Count - 1] = Autodesk.Revit.DB.Line.CreateBound(
                last.GetEndPoint(0),
                last.GetEndPoint(0) + last.Direction.Normalize() * (last.Length - 0.0032808398950131233));
        }

        var curveLoop1 = Autodesk.Revit.DB.CurveLoop.Create(lst);
        return curveLoop1;
    }
}
