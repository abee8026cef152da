/*
 * Creates detail, model and symbolic curves, plus arrows and circles built from them. A document
 * and an optional line style are kept in static fields set by `ConfigureLineCreator`, and most
 * methods fall back to them when no document or view is passed. Each creation call chooses between
 * `FamilyCreate` and `Create` depending on whether the target document is a family document.
 * `CreateDetailLine` has a second path: when direct creation fails, it rebuilds the line between
 * the centres of two temporary circles.
 */
using Autodesk.Revit.DB;
using PluginLib.Extensions;
using PluginLib.Utils;
using System;

// ReSharper disable InvertIf

namespace PluginLib.Creators
{
    public static class CurveCreator
    {
        private static Document _doc;
        /// <summary>
        /// When set, this style is applied to every detail circle, every detail line and every
        /// model circle created afterwards.
        /// </summary>
        private static Element _lineStyle;

        /// <summary>
        /// Both fields are overwritten on each call, so a null line type clears any style set
        /// earlier.
        /// </summary>
        public static void ConfigureLineCreator(Document doc, Element lineType = null)
        {
            _doc = doc;
            _lineStyle = lineType;
        }

        /// <summary>
        /// Draws the arrow from the curve's start point to its end point, so the head sits at the
        /// end point.
        /// </summary>
        public static void CreateArrow(this Curve ln, View view = null, Element lineStyle = null)
        {
            ln.GetEndPoint(0).CreateArrow(ln.GetEndPoint(1), view);
        }

        /// <summary>
        /// Draws the shaft and two head strokes as detail lines. The sideways direction of the head
        /// comes from `_doc.ActiveView`, even when another view is passed.
        /// </summary>
        public static void CreateArrow(this XYZ p1, XYZ p2, View view = null)
        {
            if (view == null)
            {
                view = _doc.ActiveView;
            }

            var ln = Line.CreateBound(p1, p2);
            ln.CreateDetailLine(view);

            // Normalized parameter 0.8 is the point 80% along the shaft; for a 10 ft shaft that is
            // 8 ft from the start.
            var p3 = ln.Evaluate(0.8d, true);
            // The first head stroke runs from the tip to that point, shifted along direction ×
            // view direction by a tenth of the shaft length, which is 1 ft for a 10 ft shaft.
            var l2 = Line.CreateBound(ln.GetEndPoint(1), p3._MoveXyzByVector(ln.Direction.CrossProduct(_doc.ActiveView.ViewDirection), ln.ApproximateLength * 0.1));
            l2.CreateDetailLine(view);

            // The second head stroke mirrors the first by using the negated cross product.
            var l3 = Line.CreateBound(ln.GetEndPoint(1), p3._MoveXyzByVector(ln.Direction.CrossProduct(_doc.ActiveView.ViewDirection).Negate(),
                                                                             ln.ApproximateLength * 0.1));
            l3.CreateDetailLine(view);
        }

        public static void CreateArrowV(this XYZ p1, XYZ dir, double len = 2.0, View view = null, Element lineStyle = null)
        {
            var p2 = p1._MoveXyzByVector(dir, len);
        }

        /// <summary>
        /// Passes a null view, so the circle goes into the active view of `_doc`.
        /// </summary>
        public static DetailCurve CreateDetailCircle(this XYZ pt, double r)
        {
            var curve = CreateDetailCircle(pt, null, r);
            return curve;
        }

        /// <summary>
        /// Builds a full circle (0 to 2π) in the view's right/up plane. Returns null when there is
        /// no view or when creation throws; the exception is logged.
        /// </summary>
        public static DetailCurve CreateDetailCircle(this XYZ pt, View view = null, double r = 1.0)
        {
            try
            {
                if (view == null)
                {
                    view = _doc.ActiveView;
                }

                if (view == null)
                {
                    return null;
                }

                var doc = view.Document;

                var ell = Arc.Create(pt, r, 0.0, 2.0 * Math.PI, view.RightDirection, view.UpDirection);

                var newDetail = doc.IsFamilyDocument
                    ? doc.FamilyCreate.NewDetailCurve(view, ell)
                    : doc.Create.NewDetailCurve(view, ell);

                if (_lineStyle != null)
                {
                    newDetail.LineStyle = _lineStyle;
                }

                return newDetail;
            }
            catch (Exception e)
            {
                e.LogError();
            }

            return null;
        }

        /// <summary>
        /// Bound curves are placed directly. If Revit rejects the curve, the method retries with a
        /// line between the centres of two temporary detail circles placed at the endpoints.
        /// </summary>
        public static DetailCurve CreateDetailLine(this Curve line, View view = null)
        {
            if (view == null)
            {
                view = _doc.ActiveView;
            }

            if (!line.IsBound)
            {
                if (line is Arc a)
                {
                    a.MakeBoundArc();
                }
            }

            DetailCurve curve = null;
            try
            {
                curve = view.Document.IsFamilyDocument
                    ? view.Document.FamilyCreate.NewDetailCurve(view, line)
                    : view.Document.Create.NewDetailCurve(view, line);
            }
            catch
            {
                // Each circle uses the default radius of 1.0 in the same view; their centres are
                // read back to get the endpoints of the replacement line.
                var c1 = CreateDetailCircle(line.GetEndPoint(0), view);
                var c2 = CreateDetailCircle(line.GetEndPoint(1), view);

                // If either helper circle could not be created, the method returns null. One that
                // was created stays in the view.
                if (c1 == null || c2 == null)
                {
                    return null;
                }

                try
                {
                    var p1 = ((c1.GeometryCurve as Arc)?.Center);
                    var p2 = ((c2.GeometryCurve as Arc)?.Center);

                    curve = view.Document.IsFamilyDocument
                        ? view.Document.FamilyCreate.NewDetailCurve(view, Line.CreateBound(p1, p2))
                        : view.Document.Create.NewDetailCurve(view, Line.CreateBound(p1, p2));
                }
                catch (Exception e)
                {
                    e.LogError();
                }

                // The helper circles are deleted whether or not the replacement line was created.
                view.Document.Delete(c1.Id);
                view.Document.Delete(c2.Id);
            }

            // The style is applied only when one of the two attempts produced a curve; otherwise
            // null is returned.
            if (_lineStyle != null)
            {
                if (curve != null)
                {
                    curve.LineStyle = _lineStyle;
                }
            }

            return curve;
        }

        /// <summary>
        /// Same head geometry as `CreateArrow`, but made of model lines in `doc`. The sideways
        /// direction still comes from `_doc.ActiveView`, so `ConfigureLineCreator` must have run.
        /// </summary>
        public static void CreateModelArrow(this Curve curve, Document doc, Element lineStyle = null)
        {
            curve.CreateModelLine(doc);
            var ln = curve._ToLine();

            var p3 = ln.Evaluate(0.8d, true);
            var l2 = Line.CreateBound(ln.GetEndPoint(1), p3._MoveXyzByVector(ln.Direction.CrossProduct(_doc.ActiveView.ViewDirection), ln.ApproximateLength * 0.1));
            l2.CreateModelLine(doc);

            var l3 = Line.CreateBound(ln.GetEndPoint(1), p3._MoveXyzByVector(ln.Direction.CrossProduct(_doc.ActiveView.ViewDirection).Negate(),
                                                                                  ln.ApproximateLength * 0.1));
            l3.CreateModelLine(doc);
        }

        /// <summary>
        /// With no sketch plane given, a horizontal plane (normal Z) through the centre is created,
        /// and the circle is drawn in that plane's X and Y vectors.
        /// </summary>
        public static ModelCurve CreateModelCircle(this XYZ pt, double r = 1.0, Document document = null, SketchPlane pl = null)
        {
            if (document == null)
            {
                document = _doc;
            }

            if (pl == null)
            {
                pl = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, pt));
            }

            var face = pl.GetPlane();
            var p1 = face.XVec;
            var p2 = face.YVec;

            var ell = Arc.Create(pt, r, 0.0, 2.0 * Math.PI, p1, p2);
            var newDetail = document.IsFamilyDocument ?
                                document.FamilyCreate.NewModelCurve(ell, pl) :
                                document.Create.NewModelCurve(ell, pl);
            if (_lineStyle != null)
            {
                newDetail.LineStyle = _lineStyle;
            }

            return newDetail;
        }

        /// <summary>
        /// Traces the reference plane from its bubble end to its free end as a model line.
        /// </summary>
        public static ModelCurve CreateModelLine(this ReferencePlane pn)
        {
            var doc = pn.Document;
            var ln = Line.CreateBound(pn.BubbleEnd, pn.FreeEnd);
            var curve = ln.CreateModelLine(doc);
            return curve;
        }

        /// <summary>
        /// An unbound arc is first bound to 0–2π, giving a full circle.
        /// </summary>
        public static ModelCurve CreateModelLine(this Curve ln, Document doc = null, SketchPlane pl = null)
        {
            if (doc == null)
            {
                doc = _doc;
            }

            if (!ln.IsBound)
            {
                if (ln is Arc a)
                {
                    ln.MakeBound(0, 2.0 * Math.PI);
                }
            }

            // An arc gets a plane from its own normal. For a line, the first plane's normal is the
            // line direction, so its `XVec` is perpendicular to the line; using that as the sketch
            // plane normal gives a plane that contains the line.
            if (pl == null)
            {
                if (ln is Arc arc)
                {
                    pl = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(arc.Normal, ln.GetEndPoint(0)));
                }
                else
                {
                    var pn = Plane.CreateByNormalAndOrigin(ln.Direction(), ln.GetEndPoint(0));
                    pl = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(pn.XVec, ln.GetEndPoint(0)));
                }
            }

            var modelLine = doc.IsFamilyDocument ?
                                doc.FamilyCreate.NewModelCurve(ln, pl) :
                                doc.Create.NewModelCurve(ln, pl);
            return modelLine;
        }

        /// <summary>
        /// Falls back to `RevitContext.GetDocument()`, not the configured `_doc`.
        /// </summary>
        public static ModelCurve CreateModelLine(this XYZ p1, XYZ p2, Document doc = null, SketchPlane pl = null)
        {
            if (doc == null)
            {
                doc = RevitContext.GetDocument();
            }

            var newLine = Line.CreateBound(p1, p2).CreateModelLine(doc, pl);
            return newLine;
        }

        /// <summary>
        /// Symbolic curves exist only in families, so a project document (passed or configured)
        /// returns null.
        /// </summary>
        public static SymbolicCurve CreateSymbolicLine(this Curve ln, Document doc = null, SketchPlane pl = null)
        {
            if (!(doc ?? _doc).IsFamilyDocument)
            {
                return null;
            }

            if (doc == null)
            {
                doc = _doc;
            }

            // Arcs always get a new plane from their normal, even when a plane is passed; lines
            // use the passed plane if there is one.
            if (ln is Arc a)
            {
                pl = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(a.Normal, ln.GetEndPoint(0)));
            }
            else
            {
                if (pl == null)
                {
                    var pn = Plane.CreateByNormalAndOrigin(ln.Direction(), ln.GetEndPoint(0));
                    pl = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(pn.XVec, ln.GetEndPoint(0)));
                }
            }

            var symLine = doc.FamilyCreate.NewSymbolicCurve(ln, pl);
            return symLine;
        }
    }
}
