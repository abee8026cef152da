/*
 * Builds small marker solids in Revit (cones, cylinders, square lofts and single triangles) and
 * sizes them from the current view's zoom. GetScale compares the distance between the zoom corners
 * with the diagonal of the window rectangle, CalculateRadius turns that into a radius, and
 * CreateSphere feeds a UIView into it. The Create methods share a pattern: return null for a null
 * base point, look up a material by the color's code in AlignmentSetup.NamedMaterials, and return
 * null if Revit throws. TranslateToPoint moves a built solid onto a target point, and IsSphere and
 * IsConus classify solids by their face types.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Geometry.GeometryCreation
{
    public static class ShapeCreator
    {
        /// <summary>
        /// Divides the distance between the first and last zoom corners by the diagonal of the
        /// window rectangle. For an 800×600 window (diagonal 1000) and corners 50 apart, the scale
        /// is 0.05. With no corners it falls back to 6. A zero-size rectangle makes the divisor
        /// zero, which in double arithmetic gives infinity or NaN rather than an exception.
        /// </summary>
        private static double GetScale(Rectangle rectangle, IList<XYZ> corners)
        {
            double scale;
            if (!corners.Any())
            {
                scale = 6;
            }
            else
            {
                var width = Math.Abs(rectangle.Right - rectangle.Left);
                var height = Math.Abs(rectangle.Bottom - rectangle.Top);
                var rectResult = Math.Sqrt(Math.Pow(width, 2) + Math.Pow(height, 2));
                var cornerResult = corners.First().DistanceTo(corners.Last());
                var ratio = cornerResult / rectResult;
                scale = ratio;
            }

            return scale;
        }

        /// <summary>
        /// Moves the solid so the center of its bounding box lands on point. The box's Min and Max
        /// are local to its Transform, so both are mapped to model space before they are averaged.
        /// The result is a new transformed solid, which is assigned back to the parameter.
        /// </summary>
        public static Solid TranslateToPoint(XYZ point, Solid solid)
        {
            var boundingBox = solid.GetBoundingBox();
            var centroid = boundingBox.Transform.OfPoint(boundingBox.Min).Add(boundingBox.Transform.OfPoint(boundingBox.Max))
                .Multiply(0.5);
            solid = SolidUtils.CreateTransformed(solid, Transform.CreateTranslation(point - centroid));
            var result = solid;
            return result;
        }

        /// <summary>
        /// The radius is the view scale times 10, halved, which is scale × 5: a scale of 0.05 gives
        /// 0.25, and an empty corner list (scale 6) gives 30.
        /// </summary>
        public static double CalculateRadius(Rectangle rectangle, IList<XYZ> corners)
        {
            var result = GeometrySettings.ShortCurveTolerance;
            var data = GetScale(rectangle, corners);
            var resultRadius = data * 10;
            result = resultRadius / 2;
            return result;
        }

        /// <summary>
        /// Returns early, leaving radius at ShortCurveTolerance, when center is null or the view is
        /// null or no longer valid. Otherwise radius comes from CalculateRadius on the view's
        /// window rectangle and zoom corners. The view check must run first because both of those
        /// calls go through uiView.
        /// </summary>
        public static GeometryObject CreateSphere(UIView uiView, XYZ center, out double radius)
        {
            radius = GeometrySettings.ShortCurveTolerance;
            var isValid = center is null || !(uiView?.IsValidObject ?? false);
            if (isValid)
            {
                return default;
            }

            radius = CalculateRadius(uiView.GetWindowRectangle(), uiView.GetZoomCorners());
            return default;
        }

        /// <summary>
        /// Builds a cone whose base center is basePoint, with the apex height above it. The profile
        /// is a right triangle in the XZ plane, revolved a full 2π about the frame's Z axis through
        /// basePoint. For height 2 and radius 0.5, the loop runs from basePoint to +0.5 along X,
        /// then to +2 along Z above basePoint, and back.
        /// </summary>
        public static Solid CreateConus(XYZ basePoint, double height, double conusRadius, Autodesk.Revit.DB.Color color)
        {
            if (basePoint is null)
            {
                return default;
            }
            try
            {
                var frame = new Frame(basePoint, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
                var maxPointBase = basePoint + conusRadius * XYZ.BasisX;
                var conusTopPoint = basePoint + XYZ.BasisZ * height;
                var curveLoop = new CurveLoop();
                curveLoop.Append(Line.CreateBound(basePoint, maxPointBase));
                curveLoop.Append(Line.CreateBound(maxPointBase, conusTopPoint));
                curveLoop.Append(Line.CreateBound(conusTopPoint, basePoint));
                // Materials are matched on the string form of the color's code. When the list is
                // null or the material found is not valid, the solid gets InvalidElementId and so
                // carries no material.
                var material = AlignmentSetup.NamedMaterials?.FirstOrDefault(predicate => predicate.Item1 == color.GetColorCode().ToString()).Item2;
                var isValid = material?.IsValidObject;
                var options = new SolidOptions(isValid.GetValueOrDefault() ? material.Id : ElementId.InvalidElementId, ElementId.InvalidElementId);
                var result = GeometryCreationUtilities.CreateRevolvedGeometry(frame, new List<CurveLoop> { curveLoop }, 0,
                    2.0 * Math.PI, options);
                return result;
            }
            catch
            {
                // Any Revit failure, such as a profile line too short because radius or height is
                // near zero, yields null instead of an exception.
                return default;
            }
        }

        /// <summary>
        /// Builds a vertical cylinder. Two half-circle arcs in the XY plane around basePoint join
        /// into one closed circle, which is extruded along +Z by extrusionDistance.
        /// </summary>
        public static Solid CreateExtrusion(XYZ basePoint, double baseRadius, double extrusionDistance, Autodesk.Revit.DB.Color color)
        {
            if (basePoint is null)
            {
                return default;
            }
            try
            {
                var top = Arc.Create(basePoint, baseRadius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                var bottom = Arc.Create(basePoint, baseRadius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                var loop = new CurveLoop();
                loop.Append(top);
                loop.Append(bottom);
                var material = AlignmentSetup.NamedMaterials?.FirstOrDefault(predicate => predicate.Item1 == color.GetColorCode().ToString()).Item2;
                var isValid = material?.IsValidObject;
                var options = new SolidOptions(isValid.GetValueOrDefault() ? material.Id : ElementId.InvalidElementId, ElementId.InvalidElementId);
                var result = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop },
                    XYZ.BasisZ, extrusionDistance, options);
                return result;
            }
            catch
            {
                return default;
            }
        }

        public static Solid CreatePyramid(XYZ basePoint, double height, double inscribedCircleRadius,
            Autodesk.Revit.DB.Color color)
        {
            if (basePoint is null)
            {
                return default;
            }
            try
            {
                // The side of the base square is inscribedCircleRadius × √2. For an input of 1 the
                // side is about 1.414, so the square spans X and Y ±0.707 around basePoint.
                var circleRadius = inscribedCircleRadius * Math.Sqrt(2);
                // A side at or below ShortCurveTolerance is raised to it, so Line.CreateBound
                // never gets an edge shorter than that tolerance.
                var isBadRadius = circleRadius <= GeometrySettings.ShortCurveTolerance;
                if (isBadRadius)
                {
                    circleRadius = GeometrySettings.ShortCurveTolerance;
                }

                // The first entry is the base square and the second is the near-point top. This
                // order decides which loop is placed at basePoint.Z and which is raised by height.
                var extraPoints = new List<double>
                {
                    circleRadius,
                    GeometrySettings.ShortCurveTolerance
                };
                var loops = new List<CurveLoop>();
                foreach (var circleRadiusX in extraPoints)
                {
                    try
                    {
                        // Corners run counterclockwise seen from above: (−,−), (+,−), (+,+),
                        // (−,+). Each lies half a side from the center, at Z 0 until TranslateToZ
                        // sets the elevation.
                        var x = new[]
                        {
                            basePoint.X - circleRadiusX / 2, basePoint.X + circleRadiusX / 2,
                            basePoint.X + circleRadiusX / 2, basePoint.X - circleRadiusX / 2
                        };
                        var y = new[]
                        {
                            basePoint.Y - circleRadiusX / 2, basePoint.Y - circleRadiusX / 2,
                            basePoint.Y + circleRadiusX / 2, basePoint.Y + circleRadiusX / 2
                        };
                        var points = Enumerable.Range(0, x.Count())
                            .Select(i => new XYZ(x[i], y[i], 0))
                            .ToList();
                        var pointLines = new List<Curve>();
                        for (var i = 0; i < points.Count; i++)
                        {
                            // The last corner links back to the first, so CurveLoop.Create
                            // receives a closed square.
                            var iNext = i.Equals(points.Count - 1) ? 0 : i + 1;
                            pointLines.Add(Line.CreateBound(points[i], points[iNext]));
                        }

                        loops.Add(CurveLoop.Create(pointLines));
                    }
                    catch { }
                }

                // If either square failed and was skipped by the inner catch, fewer than two loops
                // remain and the method returns null.
                var isValid = loops.Count.Equals(2);
                if (isValid)
                {
                    var loop1 = loops.First().TranslateToZ(basePoint.Z);
                    var loop2 = loops.Last().TranslateToZ(basePoint.Z + height);
                    loops = new List<CurveLoop> { loop1, loop2 };
                    var material = AlignmentSetup.NamedMaterials?.FirstOrDefault(predicate => predicate.Item1 == color.GetColorCode().ToString()).Item2;
                    var options = new SolidOptions(material?.IsValidObject ?? false ? material.Id : ElementId.InvalidElementId,
                        ElementId.InvalidElementId);
                    var result = GeometryCreationUtilities.CreateLoftGeometry(loops, options);
                    return result;
                }
            }
            catch
            {
                return default;
            }

            return default;
        }

        /// <summary>
        /// True only for a solid with exactly two faces, both of them CylindricalFace.
        /// </summary>
        public static bool IsSphere(Solid solid)
        {
            var faces = solid.Faces.Cast<Face>().ToList();
            var faceLength = faces.Count;
            var isValid = faceLength.Equals(2) && solid.Faces.Cast<Face>().All(face => face is CylindricalFace);
            return isValid;
        }

        /// <summary>
        /// Requires exactly two conical and two planar faces. Other face types are not counted.
        /// </summary>
        public static bool IsConus(Solid solid)
        {
            var faces = solid.Faces.Cast<Face>().ToList();
            var cones = faces.Where(face => face is ConicalFace).ToList();
            var planes = faces.Where(face => face is PlanarFace).ToList();
            var isValid = cones.Count.Equals(2) && planes.Count.Equals(2);
            return isValid;
        }

        /// <summary>
        /// Builds geometry for one triangle from exactly three points; any other count returns
        /// null, and a null list throws before the try block. A single face is added with the Mesh
        /// fallback, so the builder may produce a Mesh; the as Solid cast then returns null.
        /// </summary>
        public static Solid CreateTriangle(List<XYZ> points)
        {
            var isValid = points.Count.Equals(3);

            if (!isValid)
            {
                return default;
            }
            try
            {
                var tsb = new TessellatedShapeBuilder
                {
                    Fallback = TessellatedShapeBuilderFallback.Mesh,
                    Target = TessellatedShapeBuilderTarget.Solid
                };
                tsb.OpenConnectedFaceSet(true);
                var tf = new TessellatedFace(points, ElementId.InvalidElementId);
                tsb.AddFace(tf);
                tsb.CloseConnectedFaceSet();
                tsb.Build();
                var result = tsb.GetBuildResult();
                // isBad is true when the builder produced anything, and that is the case that
                // returns the first built object. A Nothing outcome or an exception falls through
                // to null.
                var isBad = !result.Outcome.Equals(TessellatedShapeBuilderOutcome.Nothing);
                if (isBad)
                {
                    return result.GetGeometricalObjects().FirstOrDefault() as Solid;
                }
            }
            catch
            {
            }

            return default;
        }
    }
}
