/*
 * Extension helpers for Revit geometry: copying and re-elevating points, curves and curve loops,
 * building rectangular outline loops from bounding boxes, keeping the part of a solid above a
 * given height, sampling curves, comparing loops by shape, and turning a solid into a CGAL
 * polyhedron. Each helper is stateless and returns new geometry, except BoxOutline, which changes
 * the box it is given. CutSolid tries a half-space cut first and falls back to
 * CutSolidByExtrusion, and both return null when Revit throws rather than passing the exception
 * on.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using CGALDotNet.Polyhedra;

using System;
using System.Collections.Generic;
using System.Linq;

using CGALPoint3d = CGALDotNetGeometry.Numerics.Point3d;
using EIK = CGALDotNet.EIK;

internal static partial class CurveSampling
{
    public static UV CloneUV(this UV curve) =>
        new UV(curve.U, curve.V);

    public static XYZ CloneXYZ(this XYZ curve) =>
        new XYZ(curve.X, curve.Y, curve.Z);

    public static Point ToPoint(this XYZ curve) => Point.Create(curve);

    /// <summary>
    /// Each point becomes a new Revit Point through ToPoint, in the same order.
    /// </summary>
    public static List<Point> ToPoints(this List<XYZ> curves) => curves.Select(x => x.ToPoint()).ToList();

    /// <summary>
    /// Each point is copied into a new XYZ and no transform is applied.
    /// </summary>
    public static List<XYZ> TransformPoints(this List<XYZ> curves) => curves.Select(x => x.CloneXYZ()).ToList();

    public static XYZ WithZ(this XYZ pt, double z) => new XYZ(pt.X, pt.Y, z);

    public static List<XYZ> SetAllZ(this List<XYZ> pts, double z) => pts.Select(p => p.WithZ(z)).ToList();

    /// <summary>
    /// Shifts the curve so its start point lands on z = 0, and the rest of the curve keeps its
    /// offsets from that point; for example, a start at z = 12 and an end at z = 15 become 0 and 3.
    /// </summary>
    public static Curve FlattenCurve(this Curve curve) => curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * -curve.GetEndPoint(0).Z));

    /// <summary>
    /// The shift is plane minus the start's Z, so with plane = 5 and a start at z = 12 the whole
    /// curve moves down by 7.
    /// </summary>
    public static Curve SetCurveElevation(this Curve curve, double plane) => curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (plane - curve.GetEndPoint(0).Z)));

    public static CurveLoop FlattenLoop(this CurveLoop curve, double _) => CurveLoop.CreateViaTransform(curve, Transform.CreateTranslation(XYZ.BasisZ * -curve.First().GetEndPoint(0).Z));

    /// <summary>
    /// Only the first curve's start point sets the offset, and every curve in the loop moves by
    /// that same amount.
    /// </summary>
    public static CurveLoop ElevateLoop(this CurveLoop curve, double plane) => CurveLoop.CreateViaTransform(curve, Transform.CreateTranslation(XYZ.BasisZ * (plane - curve.First().GetEndPoint(0).Z)));

    /// <summary>
    /// Math.Round rounds halves to even by default, so 2.5 at zero decimals gives 2.
    /// </summary>
    public static XYZ RoundXYZ(this XYZ xyz, int roundToDecimals) => new XYZ(Math.Round(xyz.X, roundToDecimals), Math.Round(xyz.Y, roundToDecimals), Math.Round(xyz.Z, roundToDecimals));

    public static double RoundToThousandths(this double d) => Math.Round(d, 3);

    public static double RoundTo(this double d, int roundToDecimals) => Math.Round(d, roundToDecimals);

    public static List<Solid> GetSolids(this Element e, Options opt)
    {
        if (opt == null) opt = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };
        // Only top-level Solid objects are kept, so solids nested inside geometry instances are
        // not returned.
        return e.get_Geometry(opt).Where(x => x is Solid).Cast<Solid>().Where(x => x != null).ToList();
    }

    public static Solid CutSolid(this Solid solid, double height)
    {
        // The half-space cut keeps the part of the solid on the side the normal points to, so only
        // the part above the given height remains.
        var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.BasisZ * height);

        Solid result = null;

        try
        {
            result = BooleanOperationsUtils.CutWithHalfSpace(solid, plane);
        }
        catch (Exception)
        {
        }

        // A null result means the half-space cut threw, and an extrusion intersect is tried next;
        // if that also fails the caller gets null.
        if (result == null)
        {
            try
            {
                result = CutSolidByExtrusion(solid, height);
            }
            catch (Exception)
            {
            }
        }

        return result;
    }

    public static Solid CutSolidByExtrusion(Solid solid, double height)
    {
        var bbx = solid.GetBoundingBox();
        // The box corners are mapped into model coordinates and widened by 1 in X and Y so the
        // cutting prism fully covers the solid in plan.
        bbx.Min = bbx.Transform.OfPoint(bbx.Min) - new XYZ(1, 1, 0);
        bbx.Max = bbx.Transform.OfPoint(bbx.Max) + new XYZ(1, 1, 0);
        // The prism runs from the cut height up to one unit above the box top; for example, a box
        // top of 10 and a height of 4 give h = 7, reaching z = 11.
        var h = Math.Abs((bbx.Max.Z + 1) - height);

        var pts = new List<XYZ>
        {
            bbx.Min.WithZ(0),
            new XYZ(bbx.Min.X, bbx.Max.Y, 0),
            bbx.Max.WithZ(0),
            new XYZ(bbx.Max.X, bbx.Min.Y, 0),
        };

        pts = pts.Select(pt => pt.WithZ(bbx.Max.Z + 1)).Select(pt => pt.WithZ(height)).ToList();

        Solid cut = null;

        try
        {
            var curves = new List<Curve>();
            for (int i = 0; i < pts.Count; i++)
            {
                // The last corner links back to the first (i = 3 gives next = 0), which closes the
                // rectangle into a loop.
                int next = i.Equals(pts.Count - 1) ? 0 : i + 1;
                var line = Line.CreateBound(pts[i], pts[next]);
                curves.Add(line);
            }

            var loop = CurveLoop.Create(curves);

            // Intersecting the prism with the solid keeps only the volume between the cut height
            // and the prism top.
            cut = BooleanOperationsUtils.ExecuteBooleanOperation(
                GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { loop }, XYZ.BasisZ, h),
                solid, BooleanOperationsType.Intersect);
        }
        catch
        {
        }

        return cut;
    }

    public static CurveLoop SketchOutline(this Sketch s, double ext)
    {
        var bb = s.get_BoundingBox(null);
        // The sketch box grows by ext on each side in X and Y; with ext = 2, a box from (0,0) to
        // (10,5) becomes (-2,-2) to (12,7), drawn at z = 0.
        bb.Min -= new XYZ(ext, ext, 0);
        bb.Max += new XYZ(ext, ext, 0);

        var pts = new List<XYZ>
        {
            bb.Min.WithZ(0),
            new XYZ(bb.Min.X, bb.Max.Y, 0),
            bb.Max.WithZ(0),
            new XYZ(bb.Max.X, bb.Min.Y, 0),
        };

        var curves = new List<Curve>();
        for (int i = 0; i < pts.Count; i++)
        {
            int next = i.Equals(pts.Count - 1) ? 0 : i + 1;
            var line = Line.CreateBound(pts[i], pts[next]);
            curves.Add(line);
        }

        return CurveLoop.Create(curves);
    }

    public static CurveLoop BoxOutline(this BoundingBoxXYZ bb, double ext)
    {
        // These assignments change the caller's box, so passing the same box twice widens it
        // twice.
        bb.Min -= new XYZ(ext, ext, 0);
        bb.Max += new XYZ(ext, ext, 0);

        var pts = new List<XYZ>
        {
            bb.Min.WithZ(0),
            new XYZ(bb.Min.X, bb.Max.Y, 0),
            bb.Max.WithZ(0),
            new XYZ(bb.Max.X, bb.Min.Y, 0),
        };

        var curves = new List<Curve>();
        for (int i = 0; i < pts.Count; i++)
        {
            int next = i.Equals(pts.Count - 1) ? 0 : i + 1;
            var line = Line.CreateBound(pts[i], pts[next]);
            curves.Add(line);
        }

        return CurveLoop.Create(curves);
    }

    /// <summary>
    /// Returns null when the first non-null geometry object is not a Mesh.
    /// </summary>
    public static Mesh GetTopographyMesh(this TopographySurface z) => z.get_Geometry(new Options()).FirstOrDefault(x => x != null) as Mesh;

    public static System.Collections.Generic.IEnumerable<XYZ> SampleCurve(this Curve self, double step = 1.0, double ext = 5)
    {
        var step_xyz = self.GetEndParameter(1) - self.GetEndParameter(0);
        var step_uvw = step_xyz / step;
        // The parameter step is the parameter range divided by step and then by 1000; a range of
        // 10 with step 1 advances by 0.01 and yields about 1001 points, computed lazily as the
        // caller enumerates.
        var step_val = step_uvw / 1000;

        for (var p = self.GetEndParameter(0); p <= self.GetEndParameter(1); p += step_val)
        {
            yield return self.Evaluate(p, false);
        }
    }

    public static bool HasVariableLayer(this ToposolidType type)
    {
        // A VariableLayerIndex of -1 means the compound structure has no variable layer.
        return !type.GetCompoundStructure().VariableLayerIndex.Equals(-1);
    }

    public static bool AreLoopsEquivalent(this CurveLoop a, CurveLoop b, int precision)
    {
        // Loops match when their rounded total lengths match, they have the same count, and each
        // curve at the same position has the same type name and rounded length; positions in space
        // are not compared, so a moved copy of a loop still matches.
        if (Math.Round(a.GetExactLength(), precision).Equals(Math.Round(b.GetExactLength(), precision)))
        {
            if (a.Count().Equals(b.Count()))
            {
                var aCrv = a.ToList();
                var bCrv = b.ToList();

                for (int i = 0; i < aCrv.Count; i++)
                {
                    if (aCrv[i].GetType().Name.Equals(bCrv[i].GetType().Name))
                    {
                        if (Math.Round(aCrv[i].Length, precision).Equals(Math.Round(bCrv[i].Length, precision)))
                        {
                            continue;
                        }
                        else return false;
                    }
                    else return false;
                }

                return true;
            }
        }

        return false;
    }

    public static Polyhedron3<EIK> ToPolyhedron(this Solid solid)
    {
        TriangulatedSolidOrShell tessellatedSolid = null;

        try
        {
            tessellatedSolid = SolidUtils.TessellateSolidOrShell(solid, new SolidOrShellTessellationControls());
        }
        catch
        {
            // If tessellation with default controls throws, it is retried once with an explicit
            // accuracy value, and an exception from this second try is passed on to the caller.
            tessellatedSolid = SolidUtils.TessellateSolidOrShell(solid, new SolidOrShellTessellationControls { Accuracy = 0.0032808398950131233 });
        }

        // Only the last shell component is converted into the polyhedron.
        var shellComponent = tessellatedSolid.GetShellComponent(tessellatedSolid.ShellComponentCount - 1);

        var indices = new int[shellComponent.TriangleCount * 3];
        for (var i = 0; i < shellComponent.TriangleCount; i++)
        {
            var triangle = shellComponent.GetTriangle(i);
            // Triangle i fills slots 3i to 3i+2, so triangle 2 writes slots 6, 7 and 8 with its
            // three vertex indices.
            indices[i * 3] = triangle.VertexIndex0;
            indices[i * 3 + 1] = triangle.VertexIndex1;
            indices[i * 3 + 2] = triangle.VertexIndex2;
        }

        return new Polyhedron3<EIK>(shellComponent.GetVertices().Select(x => new CGALPoint3d(x.X, x.Y, x.Z)).ToArray(), indices);
    }
}
