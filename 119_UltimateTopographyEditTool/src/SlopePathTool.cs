/*
 * Draws a sloped path between two input points as a line or arc held in a DirectShape, then
 * rebuilds profile points sampled along it. The batch calls fix the order. ProcessDocument sets
 * the document and clears the points, ProcessPoints stores the input, and Execute adjusts the end
 * height, builds the curve and shape, and refreshes the profile inside one transaction. ProcessAll
 * deletes the shape, FlushBatch writes the current profile points, and CompleteBatch clears them.
 * The shape and curve stay in fields between Execute calls, so a later run reuses the same shape
 * while it is still valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using System.Windows.Forms;

using Autodesk.Revit.ApplicationServices;
using Application = Autodesk.Revit.ApplicationServices.Application;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

using System.Runtime.Versioning;

using System.Security.Cryptography;
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;


using View = Autodesk.Revit.DB.View;

using Line = Autodesk.Revit.DB.Line;
using ListBox = System.Windows.Controls.ListBox;
using Transform = Autodesk.Revit.DB.Transform;
using PolyLine = Autodesk.Revit.DB.PolyLine;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
#pragma warning disable CS0219
#pragma warning disable CS0414

internal sealed class SlopePathTool : IBatchProcessor
{
    readonly UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS.ISlopePathLineIntersector _intersector;
    readonly UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer _comparer;
    readonly UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS.IInterfaceManager _interfaceManager;
    readonly IProfileEditor _profileEditor;
    readonly IPointFactory _pointFactory;
    readonly ICurveWriter _curveWriter;
    readonly IOptionsHolder _optionsHolder;
    readonly IGeometryHost _geometryHost;
    Document _document;
    DirectShape _shape;
    Curve _curve;
    IList<IProfilePoint> _points;
    IList<XYZ> _inputPoints;

    public SlopePathTool(UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS.ISlopePathLineIntersector intersector, UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer comparer, UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS.IInterfaceManager interfaceManager, IProfileEditor profileEditor, IPointFactory pointFactory, ICurveWriter curveWriter, IOptionsHolder optionsHolder, IGeometryHost geometryHost)
    {
        _intersector = intersector;
        _comparer = comparer;
        _interfaceManager = interfaceManager;
        _profileEditor = profileEditor;
        _pointFactory = pointFactory;
        _curveWriter = curveWriter;
        _optionsHolder = optionsHolder;
        _geometryHost = geometryHost;
    }
    
    public double GetCurveLength(Curve curve)
    {
        // Measures the curve's plan length through its flattened spline. A null curve, or a spline
        // that fails to build, gives 0.
        return curve == null ? 0 : CreatePlanarSpline(curve)?.Length ?? 0;
    }

    public void Execute()
    {
        // Runs before the transaction and needs at least two input points, because the curve
        // builders read the first two.
        var data = AdjustEndPoint(_inputPoints);
        var trans = new Transaction(_document);
        try
        {
            trans.Start(StringResolver.Lookup2(-1193621643));
            CreatePathCurve(data);
            UpdateProfile();
            trans.Commit();
            _optionsHolder.ResetOptions();
        }
        finally
        {
            // If anything before Commit throws, disposing the started transaction rolls it back,
            // and the exception skips both the options reset and the length report.
            trans.Dispose();
        }
        
        ServiceContainer.mkz().__n3da78dd7a315fab3f951e20b(GetCurveLength(_curve));
    }
    void UpdateProfile()
    {
        // Writes out the points from before this run, then replaces them with points sampled along
        // the new curve.
        WriteCurrentPoints();
        _points = CreateProfilePoints();
        RunPointCommands();
    }
    void RunPointCommands()
    {
        // Every profile point must implement IEditCommand, or the cast throws.
        foreach (var node in _points)
            ((IEditCommand)node).__n5190d5b9988f65b9bedd195c();
    }
    IList<IProfilePoint> CreateProfilePoints()
    {
        return SamplePoints(5).Select(CreatePoint).ToList();
    }
    void WriteCurrentPoints()
    {
        _curveWriter.WriteProfilePoints(_document, _points);
    }

    void CreatePathCurve(IList<XYZ> points)
    {
        _curve = BuildCurve(points);
        if (_curve == null)
        {
            // Without a curve, no style or shape is set, and any shape from an earlier run keeps
            // its old geometry.
            return;
        }

        _interfaceManager.SetLineStyle(_curve, UltimateTopographyEditTool.Common.EnumsNS.InnerLineStyle.Sketch);
        _shape = GetOrCreateShape();
        _geometryHost.SetShapeForVersion(_shape, new List<GeometryObject> { _curve });
    }

    Curve BuildCurve(IList<XYZ> points)
    {
        var vTop = ServiceContainer.mkz().__nba848672322d2cb20b182fa2();
        if (vTop == null)
        {
            return null;
        }

        var value = vTop.Value;
        // A value within 0.05 of zero gives a straight line; a value of 0.2, for example, gives an
        // arc.
        if (!IsNearlyStraight(value))
        {
            return CreateArc(points, value);
        }
        else
        {
            return CreateLine(points);
        }
    }

    public void ProcessDocument(Document doc)
    {
        _document = doc;
        _points = new List<IProfilePoint>();
    }

    public IList<IProfilePoint> GetPoints()
    {
        return _points;
    }

    public void ProcessPoints(IList<XYZ> points)
    {
        _inputPoints = points;
    }

    public void ProcessAll()
    {
        DeleteShape();
    }

    public void FlushBatch()
    {
        _curveWriter.WriteProfilePoints(_document, _points);
    }

    void DeleteShape()
    {
        if (!IsShapeValid())
        {
            return;
        }

        // Revit only allows deletion inside an open transaction, and this method does not start
        // one.
        _document.Delete(_shape.Id);
    }

    public void CompleteBatch()
    {
        _points = new List<IProfilePoint>();
    }

    Curve CreatePlanarSpline(Curve curve)
    {
        var xyzs = curve.Tessellate().Select(Flatten).ToList();
        // The tessellated points, flattened to Z 0, are reduced to distinct points within a small
        // tolerance before the spline is built.
        var points = _comparer.InitialiseAndDistinct(xyzs, 0.0032808398950131233, true);
        try
        {
            return HermiteSpline.Create(points, false);
        }
        catch (Exception)
        {
            return null;
        }
    }

    XYZ Flatten(XYZ x)
    {
        return new XYZ(x.X, x.Y, 0);
    }

    IList<XYZ> AdjustEndPoint(IList<XYZ> points)
    {
        var lastPoint = points.Last();
        var vCurve = BuildCurve(points);
        var deviation = GetCurveLength(vCurve);
        // The end point keeps its X and Y but takes the Z returned for the plan length of the
        // curve through the input points. Every point between the first and the last is dropped.
        var z = ServiceContainer.mkz().__na2d63b274cd556c6283217e8(deviation);
        var point2 = new XYZ(lastPoint.X, lastPoint.Y, z);
        var finalPoints = new List<XYZ> { points.First(), point2 };
        return finalPoints;
    }

    IList<XYZ> SamplePoints(int count)
    {
        var topSurface = _document.GetElement(_profileEditor.__nb9b2824a96fc6bfdfe7d3d05()) as TopographySurface;

        var distancesOnCurve = _intersector.GetIntersectionPoints(topSurface, _curve);
        // The intersection results are normalized parameters; appending 1 makes the last interval
        // run to the curve's end, and inserting 0 makes the first interval start at the curve's start.
        distancesOnCurve.Insert(0, 0);
        distancesOnCurve.Add(1);
        return SampleBetween(_curve, distancesOnCurve, count - 1);
    }

    IList<XYZ> SampleBetween(Curve curve, IList<double> distances, int divCount)
    {
        var results = new List<XYZ>();
        for (var i = 1; i < distances.Count; i++)
        {
            var p1 = distances[i - 1];
            var p2 = distances[i];
            // Intervals narrower than 0.01 in normalized parameter are skipped.
            if (Math.Abs(p1 - p2) < 0.01)
            {
                continue;
            }

            // Each interval is split into divCount + 1 equal steps. With count 5, divCount is 4,
            // so the interval 0 to 0.5 yields 0, 0.1, 0.2, 0.3, 0.4 and 0.5. Neighbouring
            // intervals both include their shared parameter, so it is evaluated twice.
            var step = (p2 - p1) / (divCount + 1);
            var ps = Enumerable.Range(0, divCount + 1).Select(x => p1 + step * x).Select(x => curve.Evaluate(x, true)).ToList();
            ps.Add(curve.Evaluate(p2, true));
            results.AddRange(ps);
        }
 
        return results;
    }

    DirectShape GetOrCreateShape()
    {
        if (!HasValidShape())
        {
            return CreateShape();
        }

        return _shape;
    }

    bool HasValidShape()
    {
        // A shape deleted by ProcessAll fails IsValidObject, so a new one is created.
        return _shape != null && _shape.IsValidObject && !_shape.Id.Equals(ElementId.InvalidElementId);
    }

    DirectShape CreateShape()
    {
        var ds = DirectShape.CreateElement(_document, new ElementId(BuiltInCategory.OST_Topography));
        _geometryHost.ApplyShapeOptions(ds, true);
        return ds;
    }

    bool IsNearlyStraight(double deviation)
    {
        return Math.Abs(deviation) < 0.05;
    }

    Curve CreateArc(IList<XYZ> points, double value)
    {
        var d = points[1] - points[0];
        // n is the horizontal perpendicular to the chord, (-dy, dx, 0) normalized. The arc's
        // middle point sits value times half the chord away from the midpoint, on the side
        // opposite n. From (0,0,0) to (10,0,0) with value 0.2, n is (0,1,0) and the middle point
        // is (5,-1,0).
        var n = XYZ.BasisZ.CrossProduct(d).Normalize();
        var middlePoint = points[0] + d * 0.5;
        var distance = middlePoint.DistanceTo(points[0]);
        var middlePoint2 = middlePoint - n * value * distance;
        return Arc.Create(points[0], points[1], middlePoint2);
    }

    Curve CreateLine(IList<XYZ> points)
    {
        return Line.CreateBound(points[0], points[1]);
    }

    bool IsShapeValid()
    {
        return _shape != null && _shape.IsValidObject && !_shape.Id.Equals(ElementId.InvalidElementId);
    }

    IProfilePoint CreatePoint(XYZ point)
    {
        return _pointFactory.__n32ea88cbd6c4ceeaccfa5890(_document, point, true);
    }
}
