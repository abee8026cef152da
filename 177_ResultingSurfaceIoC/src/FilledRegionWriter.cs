/*
 * Draws filled regions on a floor plan for each surface loop, and falls back to plain geometry
 * where Revit rejects a shape. SetVisibility stores the document first and then works inside a
 * sub-transaction, so it needs an open transaction around it. Each loop's line lists become curve
 * loops in one of two ways: 3D lines are used directly, or a Hermite spline is fitted through
 * sampled points and closed by one 2D line. Lists that fail to form a loop are drawn as line
 * elements, and regions that fail are drawn as one direct shape per curve.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class FilledRegionWriter : IVisibilityController
{
    /// <summary>
    /// Set by SetVisibility before any other method reads it.
    /// </summary>
    private Document _doc;

    public void SetVisibility(Document doc, IList<SurfaceLoop> simpleListOfLines, bool isInterrupted)
    {            
        Create(doc);
        Create(simpleListOfLines);
    }

    private void Create(Document doc)
    {
        this._doc = doc;
    }

    /// <summary>
    /// The sub-transaction is committed only when TryCreate returns normally. The finally block
    /// disposes it either way, so a thrown error leaves it uncommitted and the exception still
    /// reaches the caller.
    /// </summary>
    private void Create(IList<SurfaceLoop> simpleListOfLines)
    {
        SubTransaction subTransaction = new SubTransaction(_doc);
        try
        {
            subTransaction.Start();
            TryCreate(simpleListOfLines);
            subTransaction.Commit();
        }
        finally
        {
            subTransaction.Dispose();
        }
    }

    private void TryCreate(IList<SurfaceLoop> simpleListOfLines)
    {
        ElementId filledRegionTypeId = this.GetFilledRegionTypeId();
        // Without a filled region type or a floor plan view, nothing is drawn for any loop.
        if (filledRegionTypeId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        ElementId activeViewId = this.GetActiveViewId();
        if (activeViewId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        foreach (SurfaceLoop singleLineWithParameters in simpleListOfLines)
        {
            TryCreate(singleLineWithParameters, filledRegionTypeId, activeViewId);
        }
    }
       

    private void TryCreate(SurfaceLoop lineWithParameters, ElementId regionType, ElementId activeViewId)
    {
        // Line lists that cannot form a CurveLoop come back as null and are dropped, so the region
        // is built from the remaining loops only.
        List<CurveLoop> curveLoops = lineWithParameters.GetLoops()
        .Select(TryCreateCurveLoop)
        .Where(curveLoop => curveLoop != null)
        .ToList();

        try
        {
            FilledRegion filledRegion = FilledRegion.Create(_doc, regionType, activeViewId, curveLoops);
            // The material id is stored as text in the instance Comments parameter. The
            // null-conditional skips this step when the element has no such parameter.
            filledRegion.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.Set(lineWithParameters.GetMaterialId().ToString());
        }
        catch
        {
            // If Revit rejects the region, each curve of the kept loops is drawn as its own direct
            // shape instead.
            foreach (var curveLoop in curveLoops)
            {
                foreach (var curve in curveLoop)
                {
                    new GeometryHelpers().CreateDirectShape(_doc, new List<GeometryObject> { curve });
                }
            }
        }
    }


    /// <summary>
    /// Returns null when the curves do not form a valid loop, after drawing each input line as its
    /// own line element.
    /// </summary>
    private CurveLoop TryCreateCurveLoop(IList<ResultingSurfaceIoC.Entities.LineNS.IRevitLine> lineWithParameter)
    {
        IList<Curve> curves = GetCurve(lineWithParameter);

        try
        {
            return CurveLoop.Create(curves);
        }
        catch
        {
            foreach (ResultingSurfaceIoC.Entities.LineNS.IRevitLine singleLine in lineWithParameter)
            {
                new GeometryHelpers().CreateLineElements(_doc, new List<ResultingSurfaceIoC.Entities.LineNS.IRevitLine> { singleLine }, false);
            }

            return null;
        }
    }
    
    private IList<Curve> GetCurve(IList<ResultingSurfaceIoC.Entities.LineNS.IRevitLine> lineWithParameters)
    {                    
        // A list made only of 3D lines is used as it is, one curve per line in the given order.
        if (lineWithParameters.All(l => l is ResultingSurfaceIoC.Entities.LineNS.Line3d))
        {
            return lineWithParameters.Select(l => l.Line).Cast<Curve>().ToList();
        }

        // Otherwise the first 2D line is set aside to close the loop. If there is none, no curve
        // list is built.
        ResultingSurfaceIoC.Entities.LineNS.IRevitLine lastLine = lineWithParameters.FirstOrDefault(l => l is ResultingSurfaceIoC.Entities.LineNS.Line2d);

        if (lastLine == null)
        {
            return null;
        }

        // Every other line is sampled into points, and the points of all lines are joined in list
        // order to feed one spline.
        List<List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint>> twoDimensionPoints = lineWithParameters.Except(new List<ResultingSurfaceIoC.Entities.LineNS.IRevitLine>() { lastLine })
                .ToList()
                .Select(Get2DDimensionCurve)
                .ToList();

        List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint> nurbsPoints = twoDimensionPoints.SelectMany(p => p).ToList();
        // A point that repeats the one before it, such as an end shared by two segments, is
        // dropped so the spline gets no coincident points.
        nurbsPoints = nurbsPoints.Where((p, i) => i == 0 || !p.ToXYZ().IsAlmostEqualTo(nurbsPoints[i - 1].ToXYZ())).ToList();

        var hermiteSpline = HermiteSpline.Create(nurbsPoints.Select(p => p.ToXYZ()).ToList(), false);

        // The open spline (false above) and the kept 2D line are returned as the loop's two
        // curves.
        return new List<Curve> {
        hermiteSpline
        , lastLine.Line };
    }

    private List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint> Get2DDimensionCurve(ResultingSurfaceIoC.Entities.LineNS.IRevitLine curve)
    {
        List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint> doublePoint = new List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint>() { curve.GetEndPoint(0) };

        // The length is cut to a whole number before dividing by 0.1. A length of 2.7 gives 20
        // divisions, and any length under 1 gives 0, which is raised to the minimum of 4.
        double division = (int)curve.Length / 0.1;
        if (division < 4)
        {
            division = 4;
        }

        // Interior points sit at normalized parameters (i+1)/division, so with 4 divisions they
        // are 0.25, 0.5 and 0.75. The list then holds division+1 points, both ends included.
        for (int i = 0; i < division - 1; i++)
        {
            double d = (1.0 / division) * (i + 1);
            var p = curve.Evaluate(d, true);
            doublePoint.Add(p);
        }

        doublePoint.Add(curve.GetEndPoint(1));

        return doublePoint;
    }

    private ElementId GetActiveViewId()
    {
        // Takes the first floor plan the collector finds, which need not be the view open in the
        // user interface.
        return new FilteredElementCollector(_doc)
            .OfClass(typeof(ViewPlan))
            .Select(v => v as ViewPlan)
            .Where(v => v != null)
            .FirstOrDefault(v => v.ViewType == ViewType.FloorPlan)?
            .Id ?? ElementId.InvalidElementId;
    }

    private ElementId GetFilledRegionTypeId()
    {
        // A type with this exact name is preferred. Otherwise the first filled region type is
        // used, or InvalidElementId when the document has none.
        return GetFilledRegionTypeIdByCustomualId()
            ?? GetFilledRegionTypeIdByBuiltInCategory();
    }

    private ElementId GetFilledRegionTypeIdByCustomualId()
    {
        FilteredElementCollector filledElements = new FilteredElementCollector(_doc)
            .OfClass(typeof(FilledRegionType));

        if (filledElements == null)
        {
            return null;
        }


        return filledElements.FirstOrDefault(x => x.Name == "Invalid Contour Filled Region")?.Id;
    }

    private ElementId GetFilledRegionTypeIdByBuiltInCategory()
    {
        FilteredElementCollector filledElements = new FilteredElementCollector(_doc)
            .OfClass(typeof(FilledRegionType));

        return filledElements?.FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
    }
}
