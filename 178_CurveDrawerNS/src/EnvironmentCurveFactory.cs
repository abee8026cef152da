/*
 * Turns up to three picked points into Revit curves of a chosen kind, placed with a transform and
 * shifted by an optional offset. CreateCurves dispatches on the curve type. Lines and three-point
 * arcs are built here; circles, rectangles and ellipses go to their own builders with these
 * points. The result is usually one curve, an empty list on failure or an unknown type, and null
 * for a line that is too short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class EnvironmentCurveFactory
{
    private readonly XYZ firstPoint;
    private readonly XYZ secondPoint;
    private readonly XYZ thirdPoint;
    private readonly EnvCurveType curveType;
    private readonly Transform transform;
    private readonly double? offset;
    private readonly double? dimension;

    public EnvironmentCurveFactory(IList<XYZ> points, EnvCurveType curveType, Transform transform, double? offset, double? dimension)
    {
        // Missing points stay null, so the caller must pass as many points as the chosen kind
        // reads: two for lines, circles and rectangles, and three for arcs.
        this.firstPoint = points.Any() ? points[0] : null;
        this.secondPoint = points.Count > 1 ? points[1] : null;
        this.thirdPoint = points.Count > 2 ? points[2] : null;
        this.curveType = curveType;
        this.transform = transform;
        this.offset = offset;
        this.dimension = dimension;
    }

    public IList<Curve> CreateCurves()
    {
        switch (this.curveType)
        {
            case EnvCurveType.Line:
                return CreateLine();
            case EnvCurveType.Circle:
                return CreateCircle();
            case EnvCurveType.Rectangle:
                return CreateRectangle();
            case EnvCurveType.ArcByThreePoints:
                return CreateArcByThreePoints();
            case EnvCurveType.Ellipse:
                return CreateEllipse(EnvCurveType.Ellipse);
            case EnvCurveType.PartialEllipse:
                return CreateEllipse(EnvCurveType.PartialEllipse);
            // An inscribed curve is drawn as a plain line between the first two points.
            case EnvCurveType.InscribedCurve:
                return CreateLine();
            default:
                return new List<Curve>();
        }
    }

    private IList<Curve> CreateEllipse(EnvCurveType ellipseType)
    {
        return new List<Curve>()
        {
            new EllipseBuilder(firstPoint, secondPoint, thirdPoint, this.transform, ellipseType).CreateCurve()
        };
    }
    
    private IList<Curve> CreateArcByThreePoints()
    {
        try
        {
            // The first two points are the arc's ends and the third is a point on it; any
            // exception while building gives an empty list.
            Arc start_arc = Arc.Create(this.firstPoint, this.secondPoint, this.thirdPoint);
            XYZ arc_normal = start_arc.XDirection.CrossProduct(start_arc.YDirection);
            double start_parameter = start_arc.Project(this.firstPoint).Parameter;
            double end_parameter = start_arc.Project(this.secondPoint).Parameter;
            double start_arc_start_to_end = end_parameter - start_parameter;
            double mid_parameter = start_arc.Project(this.thirdPoint).Parameter;
            double start_arc_start_to_mid = start_parameter - mid_parameter;
            XYZ start_plane_z = (this.thirdPoint - start_arc.Center).Normalize();

            XYZ end_a = this.transform.BasisZ.CrossProduct(start_plane_z).Normalize();

            // The Y axis is negated when the new X×Y points against the three-point arc's normal,
            // so the rebuilt arc turns the same way as the picked one.
            bool start_arc_normal_in_start_z = start_plane_z.CrossProduct(end_a).DotProduct(arc_normal) < 0;
            if (start_arc_normal_in_start_z)
            {
                end_a = end_a.Negate();
            }
            Arc primaryArc = Arc.Create(start_arc.Center, start_arc.Radius, start_arc_start_to_mid,
                start_arc_start_to_mid + start_arc_start_to_end, start_plane_z,
                end_a);


            
            double offset = this.offset ?? 0;
            // Offsets smaller than 0.001 return the arc unchanged; larger ones are applied along
            // the arc's normal.
            if (Math.Abs(offset) < 0.001)
            {
                return new List<Curve>
                {
                    primaryArc
                };
            }
            else
            {
                XYZ direction = Math.Abs(offset) < 0 ? primaryArc.Normal.Negate() : primaryArc.Normal;
                Curve offsetArc = primaryArc.CreateOffset(offset, direction);
                return new List<Curve>()
                {
                    offsetArc
                };
            }
        }
        catch
        {
            return new List<Curve>();
        }
    }

    private IList<Curve> CreateRectangle()
    {
        IList<Curve> curves = new RectangleProfile(firstPoint, secondPoint, this.transform, this.offset, this.dimension).CreateCurves();
        return curves;
    }

    private IList<Curve> CreateCircle()
    {
        IList<Curve> curves = new ArcCurveBuilder(firstPoint, secondPoint, this.transform, this.dimension).BuildCurves(this.offset);
        return curves;
    }

    private IList<Curve> CreateLine()
    {
        // Points closer together than this tolerance give null, unlike the empty list returned
        // when building the line throws.
        bool tooShort = firstPoint.DistanceTo(this.secondPoint) < 0.0032808398950131233;
        IList<Curve> curves;
        if (tooShort)
        {
            curves = null;
        }
        else
        {
            try
            {
                Line line = Line.CreateBound(this.firstPoint, this.secondPoint);
                double distance = this.offset ?? 0;
                // An offset of almost zero keeps the line itself; otherwise the line is offset by
                // that distance, with the transform's Z as the reference direction.
                Curve curve = Math.Abs(distance) < 0.00001 ? line : line.CreateOffset(distance, this.transform.BasisZ);
                curves = new List<Curve>()
                {
                    curve
                };
            }
            catch
            {
                curves = new List<Curve>();
            }
        }
        

        return curves;
    }
}
