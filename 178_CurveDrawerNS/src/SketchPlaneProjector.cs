/*
 * Projects points and curves orthogonally onto one stored plane and keeps a view's sketch plane in
 * step with it. Project3 or Project6 must run first, because both store the world-to-plane
 * transform that every projection needs. Project3 also keeps the plane and tries to make it the
 * view's sketch plane, while Project6 adds a transparent sphere cut by the plane as a direct
 * shape. Each point projection maps into plane coordinates, drops Z and maps back. Curves lying in
 * a plane parallel to the stored one are moved by a single translation; all other curves are
 * tessellated and rebuilt from projected points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class SketchPlaneProjector : IViewProjector
{
    private readonly IViewPlaneAligner _circlesDrawer;
    /// <summary>
    /// Maps world coordinates into the stored plane's frame (origin, XVec, YVec, Normal). Its
    /// Inverse maps back, and Inverse.BasisZ is the plane normal used in every parallel check; the
    /// field is null until Project3 or Project6 runs.
    /// </summary>
    private Transform _directShapeToScreenTransform;
    /// <summary>
    /// Set only by Project3, and this is the plane that IsSuitableView applies.
    /// </summary>
    private Plane _planeForSketchPlane;

    public SketchPlaneProjector(IViewPlaneAligner circlesDrawer)
    {
        _circlesDrawer = circlesDrawer;
    }
    public void Project3(View view, Plane plane)
    {
        _planeForSketchPlane = plane;
        TryToSetSketchPlaneToView(view, plane);
        _directShapeToScreenTransform = CreateDirectShapeToScreenTransform(plane);
    }
    /// <summary>
    /// Creating a sketch plane changes the document, so without an open transaction the call throws
    /// and false is returned. False is also returned for views that are neither plans nor 3D views.
    /// </summary>
    private bool TryToSetSketchPlaneToView(View view, Plane plane)
    {
        if (!ViewAllowsSketchPlaneChanging(view)) return false;
        try
        {
            view.SketchPlane = SketchPlane.Create(view.Document, plane);
            return true;
        }
        catch
        {
            return false;
        }
    }
    private bool ViewAllowsSketchPlaneChanging(View view)
    {
        var allowChanging = view is ViewPlan || view is View3D;
        return allowChanging;
    }
    public void Project6(Document document, Plane planeForSketchPlane)
    {
        var halfSphere = CreateHalfSphere();
        // The ball of radius 100 around the origin is cut by the plane, and only one side of it is
        // kept.
        var cuttedByPlane = BooleanOperationsUtils.CutWithHalfSpace(halfSphere, planeForSketchPlane);
        var sphereSS = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
        var options = sphereSS.GetOptions();
        // NotReferenceable means the helper shape cannot be referenced by other elements.
        options.ReferencingOption = DirectShapeReferencingOption.NotReferenceable;
        sphereSS.SetOptions(options);
        sphereSS.SetShape(new List<GeometryObject>() {cuttedByPlane});
        var view = document.ActiveView;
        var os = view.GetElementOverrides(sphereSS.Id);
        // Thin lines and full surface transparency, applied only in the active view, leave just
        // the sphere's edges visible.
        os.SetProjectionLineWeight(1);
        os.SetSurfaceTransparency(100);
        view.SetElementOverrides(sphereSS.Id, os);
        // Only the transform is set here; _planeForSketchPlane keeps the plane from the last
        // Project3 call.
        _directShapeToScreenTransform = CreateDirectShapeToScreenTransform(planeForSketchPlane);
    }

    public bool Project4(View view)
    {
        var viewPlan = view;
        if (!ViewAllowsSketchPlaneChanging(viewPlan)) return false;
        var viewplanPlane = viewPlan.SketchPlane?.GetPlane();
        if ((viewplanPlane == null)) return false;
        // An opposite normal also fails this test, whereas the curve checks below accept either
        // sign.
        if (!viewplanPlane.Normal.IsAlmostEqualTo(_directShapeToScreenTransform.Inverse.BasisZ)) return false;
        // Projecting the sketch plane's origin onto the stored plane and measuring the gap tells
        // whether two parallel planes coincide. A gap under 0.00001 counts as the same plane.
        var originProjectionOnHProjectionSketchPlane = Project2(viewplanPlane.Origin);
        if ((originProjectionOnHProjectionSketchPlane == null)) return false;
        var distanceTo = originProjectionOnHProjectionSketchPlane.DistanceTo(viewplanPlane.Origin);
        var result = distanceTo < 0.00001;
        return result;
    }

    public bool IsSuitableView(View activeHProjectionView)
    {
        Transaction transaction = new Transaction(activeHProjectionView.Document);
        try
        {
            // Runs in its own transaction, so the caller must not already have one open on this
            // document. The change is kept only when the sketch plane was actually set.
            transaction.Start(StringCache.GetFunctionLabel(1629213403));
            var inited = TryToSetSketchPlaneToView(activeHProjectionView, _planeForSketchPlane);
            if (inited)
                transaction.Commit();
            else
                transaction.RollBack();

            return inited;
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private TessellatedFace CreateTessellatedFace(MeshTriangle meshTriangle)
    {
        // The face is built from the triangle's three vertices, with no material.
        var tessellatedFace = new TessellatedFace(Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).ToList(),
            ElementId.InvalidElementId);
        return tessellatedFace;
    }
    public void ConfigureDirectShapeOptions(DirectShape directShape, bool paint)
    {
        // Nothing happens before version 2021; int.Parse throws if VersionNumber is not a plain
        // integer.
        if(int.Parse(directShape.Document.Application.VersionNumber) < 2021)return;
        var options = directShape.GetOptions();
        if(options == null) return;
        // The property is looked up by name among non-public instance properties. When it is
        // absent, property is null and only SetOptions runs.
        var property = options.GetType().GetProperty("ShowSpecularMaterial", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        
        // A transaction is opened only when the document is not already inside one, and it is
        // committed only if it was opened here. This lets the method run both inside and outside a
        // caller's transaction.
        var transactionExpected = !directShape.Document.IsModifiable;
        Transaction transaction = new Transaction(directShape.Document);
        if (transactionExpected)
        {
            transaction.Start(StringCache.GetFunctionLabel(1629213430));
        }
        // Any exception from setting the property or the options is ignored, and the commit below
        // still runs.
        try
        {
            property?.SetValue(options, 2);
            directShape?.SetOptions(options);
        }
        catch (Exception){}

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
    }
    private GeometryObject CreateShape(List<TessellatedFace> tessellatedFaceList, ElementId materialElementId)
    {
        TessellatedShapeBuilder tessellatedShapeBuilder = new TessellatedShapeBuilder();
        tessellatedShapeBuilder.OpenConnectedFaceSet(true);
        // Null faces are dropped first so that AddFace never receives null, and all remaining
        // faces go into one connected face set.
        tessellatedFaceList = tessellatedFaceList.Where(x => x != null).ToList();
        tessellatedFaceList.ForEach(x=>tessellatedShapeBuilder.AddFace(x));
        tessellatedShapeBuilder.CloseConnectedFaceSet();
        tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
        // AnyGeometry with a Mesh fallback lets the builder return a mesh when it cannot form a
        // solid or sheet.
        tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Mesh;
        if (!materialElementId.Equals(ElementId.InvalidElementId))
            tessellatedShapeBuilder.GraphicsStyleId = materialElementId;
        tessellatedShapeBuilder.Build();
        var tessellatedShapeBuilderResult = tessellatedShapeBuilder.GetBuildResult();
        // Returns null when the build produces nothing; otherwise only the first produced object
        // is kept.
        if (!tessellatedShapeBuilderResult.AreObjectsAvailable)
            return null;
        var geometricalObjects = tessellatedShapeBuilderResult.GetGeometricalObjects();
        var geometryObject = geometricalObjects.First();
        return geometryObject;
    }
    private Transform CreateDirectShapeToScreenTransform(Plane plane)
    {
        // For a plane with origin (0,0,5), XVec X, YVec Y and normal Z, the returned transform
        // maps world (1,2,8) to (1,2,3). Local Z is thus the signed distance from the plane.
        Transform directShapeReferenceCoordinateSystem = Transform.Identity;
        directShapeReferenceCoordinateSystem.Origin = plane.Origin;
        directShapeReferenceCoordinateSystem.BasisX = plane.XVec;
        directShapeReferenceCoordinateSystem.BasisY = plane.YVec;
        directShapeReferenceCoordinateSystem.BasisZ = plane.Normal;
        Transform transformToCommonsystem = directShapeReferenceCoordinateSystem.Inverse;
        return transformToCommonsystem;
    }
    private Solid CreateHalfSphere()
    {
        // The arc from (0,0,-100) through (100,0,0) to (0,0,100) and the line back down the Z axis
        // close a half-disk in the XZ plane. Revolving it a full turn about Z gives a ball of
        // radius 100 centred on the origin.
        var frame = new Frame(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        var centerBottom = new XYZ(0, 0, -100);
        var centerTop = new XYZ(0, 0, 100);
        var xv = new XYZ(100, 0, 0);
        var arc = Arc.Create(centerBottom, centerTop, xv);
        var line = Line.CreateBound(centerTop, centerBottom);
        var lineLoopOfArcAndLine = CurveLoop.Create(new List<Curve>() {arc, line});
        var results = GeometryCreationUtilities.CreateRevolvedGeometry(frame, new List<CurveLoop>() {lineLoopOfArcAndLine}, 0,
            2 * Math.PI);
        return results;
    }
    private Transform GetFrontPerspectiveToHPerspectiveTransform(View view)
    {
        // Throws when the view has no sketch plane.
        Plane sketchPlane = view.SketchPlane.GetPlane();
        Transform hPerpectiveToScreenTransform = CreateDirectShapeToScreenTransform(sketchPlane);
        return hPerpectiveToScreenTransform;
    }

    public XYZ Project2(XYZ point)
    {
        // With the plane z = 5 and normal Z, (1,2,8) becomes (1,2,3) in plane coordinates, then
        // (1,2,0) after dropping Z, then (1,2,5) in world: the foot of the perpendicular.
        XYZ projectionOnHPerspectiveCoordinates =
            _directShapeToScreenTransform.OfPoint(point);
        var projected =  new XYZ(projectionOnHPerspectiveCoordinates.X, projectionOnHPerspectiveCoordinates.Y, 0);
        XYZ projectionOnFrontPerspectiveCoordinates =
            (_directShapeToScreenTransform.Inverse).OfPoint(projected);
        return projectionOnFrontPerspectiveCoordinates;
    }

    public Transform Project8()
    {
        // Plane-to-world transform: its origin is the stored plane's origin and its BasisZ is the
        // plane's normal.
        return _directShapeToScreenTransform.Inverse;
    }

    public XYZ Project5(Line line)
    {
        // Both points lie on the line, so the intersection is found on the line's unbounded
        // extension, not only between its ends.
        var start = line.Evaluate(0, false);
        var end = line.Evaluate(1, false);
        var s = _directShapeToScreenTransform.OfPoint(start);
        var e = _directShapeToScreenTransform.OfPoint(end);
        // t = -s.Z/(e.Z - s.Z) is where local height reaches zero; s.Z = 2 and e.Z = -2 give t =
        // 0.5. When both heights are equal, as for a line parallel to the plane, this divides by
        // zero and no finite point results.
        var directionFactor = (0 - s.Z) / (e.Z - s.Z);
        var directionVector = (e - s).Normalize();
        var distance = s.DistanceTo(e);
        // Unit direction times length equals e - s, so onPlane is s + (e - s)·t.
        var locationOnVector = directionVector * distance * directionFactor;
        var onPlane = s + locationOnVector;
        var projectionOnFrontPerspectiveCoordinates = _directShapeToScreenTransform.Inverse.OfPoint(onPlane);
        return projectionOnFrontPerspectiveCoordinates;
    }

    public Curve Project7(Curve circleCurve)
    {
        Curve curve;
        // A HermiteSpline goes to the overload that first looks for a common plane. The default
        // case passes a Curve, so it goes straight to the point-by-point rebuild, and several
        // branches can return null.
        switch (circleCurve)
        {
            case Line line: curve = ConvertLine(line);
            break;
            case Arc arc: curve = ConvertArc(arc);
            break;
            case Ellipse ellipse: curve = ConvertEllipse(ellipse);
            break;
            case HermiteSpline hermiteSpline: curve = ConvertHermiteSpline(hermiteSpline);
            break;
            case NurbSpline nurbSpline: curve = ConvertNurbSpline(nurbSpline);
            break;
            default:
                curve = ConvertHermiteSpline(circleCurve);
            break;
        }
        return curve;
    }

    private Curve ConvertNurbSpline(NurbSpline nurbSpline)
    {
        // Only control points are projected and the original weights are reused; if building the
        // spline throws, null is returned.
        var convertCurves = nurbSpline.CtrlPoints.Select(Project2).ToList();
        try
        {
            var nurbSplineResult = NurbSpline.CreateCurve(convertCurves, nurbSpline.Weights.Cast<double>().ToList());
            return nurbSplineResult;
        }
        catch
        {
            return null;
        }
    }

    private Curve ConvertHermiteSpline(HermiteSpline hermiteSpline)
    {
        var listOfSplinePoints = hermiteSpline.Tessellate();
        // When the tessellated points fit one plane parallel to the stored plane, the whole spline
        // is moved by one translation. Otherwise, and also when no plane fits, it is rebuilt from
        // projected points.
        Plane myPlane = ConstructPlane(listOfSplinePoints);
        if(myPlane == null)
        {
            // The cast selects the Curve overload rather than calling this method again.
            return ConvertHermiteSpline((Curve)hermiteSpline);
        }
        if(ConstructOriginVectorFromPlane(myPlane, out var originVector))
        {
            return ConvertHermiteSpline(hermiteSpline, originVector);
        }
        return ConvertHermiteSpline((Curve)hermiteSpline);
    }

    private Curve ConvertHermiteSpline(HermiteSpline hermiteSpline, XYZ originVector)
    {
        Transform transform = Transform.CreateTranslation(originVector);
        Curve curve = hermiteSpline.CreateTransformed(transform);
        return curve;
    }

    private bool ConstructOriginVectorFromPlane(Plane plane, out XYZ originVector)
    {
        originVector = XYZ.Zero;
        if(plane == null)return false;
        // Either sign of the normal counts as parallel.
        if (!_directShapeToScreenTransform.Inverse.BasisZ.IsAlmostEqualTo(plane.Normal) &&
            !_directShapeToScreenTransform.Inverse.BasisZ.Negate().IsAlmostEqualTo(plane.Normal)) return false;
        // A spline plane at z = 8 over the stored plane z = 5 gives (0,0,-3).
        originVector = Project2(plane.Origin) - plane.Origin;
        return true;
    }

    private Plane ConstructPlane(IList<XYZ> listOfPoints)
    {
        // Zero points give null, one point gives a horizontal plane through it, and two points
        // give a plane containing both.
        if (!listOfPoints.Any())
            return null;
        if (listOfPoints.Count == 1)
            return Plane.CreateByNormalAndOrigin(XYZ.BasisZ, listOfPoints[0]);
        if (listOfPoints.Count == 2)
            return Construct2PointPlane(listOfPoints[0], listOfPoints[1]);
        var root = listOfPoints[0];
        var checkingPoint = listOfPoints[1];
        // The plane must contain the direction from the first point to the second; a further point
        // off that direction fixes a second in-plane direction.
        var directionToInclude = (checkingPoint - root).Normalize();
        XYZ anotherDirection = ConstructDirectionToRoot(
            listOfPoints.Where(x => !PointIsSameOrAlmostSame(root, x)).ToList(), root,
            directionToInclude);
        if (anotherDirection == null) return null;
        var directionWithoutZ = (root - anotherDirection).Normalize();
        var normal = (directionToInclude.CrossProduct(directionWithoutZ)).Normalize();
        var plane = Plane.CreateByNormalAndOrigin(normal, root);
        //need to control every point projects to plane
        var pointsToControl = listOfPoints.Where(x => PointIsntSameOrAlmostSame(root, x)).ToList();
        // Any point farther than 0.00001 from the plane means the points are not coplanar, and
        // null is returned.
        foreach (var point in pointsToControl)
        {
            plane.Project(point, out var _, out var distance);
            var moreThanTenthamMicron = Math.Abs(distance) > 0.00001;
            var pointFromOtherPlane = moreThanTenthamMicron;
            if(pointFromOtherPlane)return null;
        }
        return plane;

        bool PointIsSameOrAlmostSame(XYZ rootDirection, XYZ xyz)
        {
            return rootDirection.IsAlmostEqualTo(xyz);
        }

        bool PointIsntSameOrAlmostSame(XYZ rootDirection, XYZ xyz)
        {
            return !PointIsSameOrAlmostSame(rootDirection, xyz);
        }
    }

    private XYZ ConstructDirectionToRoot(List<XYZ> points, XYZ pt, XYZ xyz)
    {
        // Returns the first point whose direction from pt differs from xyz, or null when every
        // point lies in that direction.
        foreach (var xyzToInclude in points)
        {
            var directionToCheck = (xyzToInclude - pt).Normalize();
            var directionIsAlmostSame = directionToCheck.IsAlmostEqualTo(xyz);
            if (directionIsAlmostSame) continue;
            return xyzToInclude;
        }

        return null;
    }

    private Plane Construct2PointPlane(XYZ xyz1, XYZ xyz2)
    {
        // The normal is perpendicular to the joining line, so both points lie on the plane.
        var direction = (xyz2 - xyz1).Normalize();
        var orthogonalDirection = GetOrthogonalDirection(direction);
        var planeByPoint = Plane.CreateByNormalAndOrigin(orthogonalDirection, xyz1);
        return planeByPoint;
    }

    private XYZ GetOrthogonalDirection(XYZ direction)
    {
        {
            // A zero component and a non-zero one are swapped with a sign change, so the dot
            // product a·b − b·a is zero. With no zero component, FirstOrDefault yields 0, which is
            // then replaced by the index after the non-zero one. For example, (0.6,0.48,0.64)
            // gives (0.48,-0.6,0), and the result is not unit length.
            var indexOfFirstZeroValue = Enumerable.Range(0, 3).FirstOrDefault(x => Math.Abs(direction[x]) < 0.00001);
            var indexOfFirstNonZeroValue = Enumerable.Range(0, 3).FirstOrDefault(x => Math.Abs(direction[x]) > 0.00001);
            if (Math.Abs(direction[indexOfFirstZeroValue]) > 0.00001)
                indexOfFirstZeroValue = (indexOfFirstNonZeroValue + 1) % 3;
            var valuesForPoint = new double[3];
            valuesForPoint[indexOfFirstZeroValue] = -direction[indexOfFirstNonZeroValue];
            valuesForPoint[indexOfFirstNonZeroValue] = direction[indexOfFirstZeroValue];
            var pt = new XYZ(valuesForPoint[0], valuesForPoint[1], valuesForPoint[2]);
            return pt;
        }
    }

    private Curve ConvertEllipse(Ellipse ellipse)
    {
        var center = ellipse.Center;
        Curve ellipseCurveResult;
        // An ellipse in a plane parallel to the stored one keeps its shape under orthogonal
        // projection, so moving its centre onto the plane moves the whole curve. Tilted ellipses
        // are rebuilt from points instead.
        if (ellipse.Normal.IsAlmostEqualTo(_directShapeToScreenTransform.Inverse.BasisZ) ||
            ellipse.Normal.Negate().IsAlmostEqualTo(_directShapeToScreenTransform.Inverse.BasisZ))
        {
            var convertedCenter = Project2(center);
            var translation = convertedCenter - center;
            Transform transform = Transform.CreateTranslation(translation);
            ellipseCurveResult = ellipse.CreateTransformed(transform);
        }
        else
        {
            ellipseCurveResult = ConvertHermiteSpline(ellipse);
        }
        return ellipseCurveResult;
    }

    private Curve ConvertArc(Arc arc)
    {
        var center = arc.Center;
        Curve arcResult;
        // The same rule as for ellipses applies: parallel arcs are translated by their centre's
        // offset, and tilted arcs are rebuilt from points.
        if (arc.Normal.IsAlmostEqualTo(_directShapeToScreenTransform.Inverse.BasisZ) ||
            arc.Normal.Negate().IsAlmostEqualTo(_directShapeToScreenTransform.Inverse.BasisZ))
        {
            var convertedCenter = Project2(center);
            var translation = convertedCenter - center;
            Transform transform = Transform.CreateTranslation(translation);
            arcResult = arc.CreateTransformed(transform);
        }
        else
        {
            arcResult = ConvertHermiteSpline(arc);
        }
        return arcResult;
    }

    private Curve ConvertHermiteSpline(Curve tesellatedCurve)
    {
        var ptCurve = tesellatedCurve.Tessellate();
        // Each tessellation point is projected, and a non-periodic Hermite spline is passed
        // through them; if creation throws, null is returned.
        var newPoints = ptCurve.Select(Project2).ToList();
        try
        {
            return HermiteSpline.Create(newPoints, false);
        }
        catch
        {
            return null;
        }
    }

    private Curve ConvertLine(Line line)
    {
        var points = new List<XYZ>() {line.GetEndPoint(0), line.GetEndPoint(1)};
        var startEnd = points.Select(Project2).ToList();
        // A projected length under 0.0032808398950131233 gives null. For example, a line along the
        // plane normal collapses to one point and ends here.
        if (startEnd[0].DistanceTo(startEnd[1]) < 0.0032808398950131233) return null;
        return Line.CreateBound(startEnd[0], startEnd[1]);
    }
}
