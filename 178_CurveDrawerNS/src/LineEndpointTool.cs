/*
 * Moves one end of a straight line to a new point while the other end stays fixed. The end to move
 * comes from the draw options or, under Auto, is whichever end lies nearer the picked point.
 * TransformCurves builds the moved line, ComputePoint places a point at a given length from the
 * fixed end, and OnApplying anchors the drawing context at the fixed end.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class LineEndpointTool : CurveDrawingTool3
{
    protected override void OnBeforePick(DrawOptions options)
    {
        // previewEnabled is a base field; it is set true before every pick.
        previewEnabled = true;
    }

    public override IList<Curve> TransformCurves(IList<Curve> curves, XYZ pickedPoint, XYZ newPoint, DrawOptions options, Transform transform)
    {
        // Only the first Line in the input is used; other curves are ignored.
        Line line = curves.FirstOrDefault(x => x is Line) as Line;

        if (line is null)
        {
            // Failure is signalled by a one-item list holding null rather than by an empty list.
            return new List<Curve> { null };
        }

        DrawOptions movedEnd = GetMovedEnd(line, pickedPoint, options);

        XYZ startPoint = movedEnd.Equals(DrawOptions.Start) ? newPoint : line.GetEndPoint(0);
        XYZ endPoint = movedEnd.Equals(DrawOptions.Start) ? line.GetEndPoint(1) : newPoint;

        // A line shorter than 1/304.8 is not built, and the same null result is returned.
        if (endPoint.DistanceTo(startPoint) < 1 / 304.8)
        {
            return new List<Curve> { null };
        }

        return new List<Curve> { Line.CreateBound(startPoint, endPoint) };
    }

    private DrawOptions GetMovedEnd(Line line, XYZ pickedPoint, DrawOptions options)
    {
        if (!options.Equals(DrawOptions.Auto))
        {
            return options;
        }

        double startDistance = line.GetEndPoint(0).DistanceTo(pickedPoint);
        double endDistance = line.GetEndPoint(1).DistanceTo(pickedPoint);

        // Under Auto the nearer end moves; for example, distances 3 to the start and 5 to the end
        // move the start. Ties move the end.
        return startDistance < endDistance ? DrawOptions.Start : DrawOptions.End;
    }

    protected override XYZ ComputePoint(CurveShape shape, double length, CurveModifyOptions modifyOptions, DrawOptions options, XYZ point)
    {
        XYZ p = null;
        // Lengths below 1/304.8 give no point.
        if (length < 1 / 304.8)
        {
            p = null;
        }
        else
        {
            var firstSegmentCurves = shape.GetCurves().FirstOrDefault(x => x is Line) as Line;

            if (firstSegmentCurves is null)
            {
                p = null;
            }
            else
            {
                bool firstCurveIndex = options.Equals(DrawOptions.Start);

                if (firstCurveIndex is true)
                {
                    // When the start moves, the point is measured back from the fixed end point
                    // against the line direction. Otherwise it is measured forward from the fixed
                    // start point.
                    p = firstSegmentCurves.GetEndPoint(1) - firstSegmentCurves.Direction * length;
                }
                else
                {
                    p = firstSegmentCurves.GetEndPoint(0) + firstSegmentCurves.Direction * length;
                }
            }

        }

        return p;
    }

    protected override CurveShape CreateDrawer(DrawOptions options)
    {
        CurveShape shape = new CurveShape(uiApplication);
        return shape;
    }

    protected override void OnApplying(IList<Reference> selectionCurve, XYZ reference, DrawOptions options)
    {
        Line firstCurve = GetCurves(selectionCurve).OfType<Line>().FirstOrDefault();

        if (firstCurve is null)
        {
            return;
        }
        else
        {
            // The fixed end is the one opposite the moved end. The drawing context is anchored
            // there before the document regenerates.
            XYZ firstPoint = GetMovedEnd(firstCurve, reference, options).Equals(DrawOptions.Start) ?
                                    firstCurve.GetEndPoint(1) :
                                    firstCurve.GetEndPoint(0);

            drawingContext.AddCurvesAt(uiApplication.ActiveUIDocument, firstPoint);

            document.Regenerate();
        }
    }
}
