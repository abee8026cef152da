/*
 * Creates Revit detail, model and symbolic curves, including arrows and circles, in family or
 * project documents. ConfigureLineCreator stores a fallback document and an optional line style in
 * static fields, and most methods read them. A call that omits its view or document therefore
 * needs that configuration first. Arrows are a shaft plus two barbs drawn from the end point back
 * beside the shaft. Model and symbolic curves get a new sketch plane whenever none is supplied.
 * Family documents go through FamilyCreate and project documents through Create.
 */
using System;
using Autodesk.Revit.DB;
using PluginLib.Extensions;
using PluginLib.Utils;

namespace PluginLib.Creators
{
    public static class CurveCreator
    {
        /// <summary>
        /// Fallback document for calls given no view or document. It stays null until
        /// ConfigureLineCreator runs.
        /// </summary>
        private static Document _doc;
        /// <summary>
        /// Optional style applied to detail lines and to detail and model circles. When it is null,
        /// the default style is kept.
        /// </summary>
        private static Element _lineType;

        public static void ConfigureLineCreator(Document doc, Element lineType = null)
        {
            _doc = doc;
            _lineType = lineType;
        }

        public static void CreateArrow(this Curve ln, View view = null, Element lineStyle = null)
        {
            CreateArrow(ln.GetEndPoint(0), ln.GetEndPoint(1), view);
        }

        public static void CreateArrow(this XYZ p1, XYZ p2, View view = null)
        {
            // Falls back to the configured document's active view.
            view ??= _doc.ActiveView;

            var line = Line.CreateBound(p1, p2);

            CreateDetailLine(line, view);
            
            // Normalized parameter 0.8 is the point 80% along the shaft. For a 10-unit line, both
            // barbs start at p2 and end 8 units from p1, offset 1 unit (10% of the length) to
            // either side along Direction × ViewDirection.
            var pointOnLine = line.Evaluate(0.8, true);

            // The barb offset is perpendicular to the line within the target view's plane, and its
            // length is 10% of the line length.
            var l2 = Line.CreateBound(line.GetEndPoint(1),
                pointOnLine._MoveXyzByVector(line.Direction.CrossProduct(view.ViewDirection),
                    line.ApproximateLength * 0.1));
            CreateDetailLine(l2, view);
            var l3 = Line.CreateBound(line.GetEndPoint(1), pointOnLine._MoveXyzByVector(
                line.Direction.CrossProduct(view.ViewDirection).Negate(),
                line.ApproximateLength * 0.1));
            CreateDetailLine(l3, view);
        }

        public static void CreateArrowV(this XYZ p1, XYZ dir, double len = 2.0, View view = null,
            Element lineStyle = null)
        {
            var p2 = p1._MoveXyzByVector(dir, len);
        }

        public static DetailCurve CreateDetailCircle(this XYZ pt, double r)
        {
            return CreateDetailCircle(pt, null, r);
        }

        public static DetailCurve CreateDetailCircle(this XYZ pt, View view = null, double r = 1.0)
        {
            // Returns null instead of throwing when no view is available. Any Revit failure is
            // logged and also yields null.
            try
            {
                view ??= _doc.ActiveView;

                if (view is null)
                    return null;

				var vDoc = view.Document;

				// Full circle of radius r centred on pt, lying in the view plane spanned by its
				// right and up directions.
				var arc = Arc.Create(pt, r, 0, 2 * Math.PI, view.RightDirection, view.UpDirection);

                var newLine = view.Document.IsFamilyDocument
                    ? vDoc.FamilyCreate.NewDetailCurve(view,
                        arc)
                    : vDoc.Create.NewDetailCurve(view, arc);

                if (_lineType is not null)
                    newLine.LineStyle = _lineType;

                return newLine;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "");
                return null;
            }
        }

        public static DetailCurve CreateDetailLine(this Curve line, View view = null)
        {
            view ??= _doc.ActiveView;

            if (line.IsBound == false)
                if (line is Arc arc)
                {
                    arc.MakeBoundArc();
                }

            DetailCurve newLine = null;
            try
            {
                if (view.Document.IsFamilyDocument)
                    newLine = view.Document.FamilyCreate.NewDetailCurve(view, line);
                else newLine = view.Document.Create.NewDetailCurve(view, line);
            }
            catch
            {
                var start = line.GetEndPoint(0)
                    .CreateDetailCircle(view);
                var end = line.GetEndPoint(1)
                    .CreateDetailCircle(view);
                if (start is null || end is null)
                    return null;
                try
                {
                    var l1 = (start.GeometryCurve as Arc)?.Center;
                    var l2 = (end.GeometryCurve as Arc)?.Center;

                    if (view.Document.IsFamilyDocument)
                        newLine = view.Document.FamilyCreate.NewDetailCurve(view, Line.CreateBound(l1, l2));
                    else newLine = view.Document.Create.NewDetailCurve(view, Line.CreateBound(l1, l2));
                }
                catch (Exception e)
                {
                    Log.LogError(e, "");
                }

                view.Document.Delete(start.Id);
                view.Document.Delete(end.Id);
            }

            // The style is set only when some line was actually created.
            if (_lineType is not null)
                if (newLine is not null)
                    newLine.LineStyle = _lineType;

            return newLine;
        }

        /// <summary>
        /// Barb geometry matches CreateArrow, but every piece is a model line. The side vector
        /// comes from the active view of doc or, when doc is null, of the configured document.
        /// </summary>
        public static void CreateModelArrow(this Curve curve, Document doc, Element lineStyle = null)
        {
            CreateModelLine(curve, doc, null);
            var line = curve._ToLine();
            var pointOnLine = line.Evaluate(0.8, true);

            var l2 = Line.CreateBound(line.GetEndPoint(1),
                pointOnLine._MoveXyzByVector(line.Direction.CrossProduct((doc ?? _doc).ActiveView.ViewDirection),
                    line.ApproximateLength * 0.1));
            CreateModelLine(l2, doc, null);
            var l3 = Line.CreateBound(line.GetEndPoint(1), pointOnLine._MoveXyzByVector(
                line.Direction.CrossProduct((doc ?? _doc).ActiveView.ViewDirection).Negate(),
                line.ApproximateLength * 0.1));
            CreateModelLine(l3, doc, null);
        }

        public static ModelCurve CreateModelCircle(this XYZ pt, double r = 1.0, Document document = null,
            SketchPlane pl = null)
        {
            document ??= _doc;

            // Without a given plane, each call creates a new horizontal sketch plane (normal Z)
            // through pt.
            pl ??= SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, pt));
            var pln = pl.GetPlane();
            // Taking the arc axes from the sketch plane keeps the circle inside that plane.
            var xAxis = pln.XVec;
            var yAxis = pln.YVec;

            var arc = Arc.Create(pt, r, 0, 2 * Math.PI, xAxis, yAxis);

            var newLine = document.IsFamilyDocument
                ? document.FamilyCreate.NewModelCurve(arc, pl)
                : document.Create.NewModelCurve(
                    arc, pl);

            if (_lineType is not null)
                newLine.LineStyle = _lineType;

            return newLine;
        }
		


		public static ModelCurve CreateModelLine(this ReferencePlane pn)
        {
            var doc = pn.Document;

            // The line runs from the reference plane's bubble end to its free end, in the
            // reference plane's own document.
            var refLine = Line.CreateBound(pn.BubbleEnd, pn.FreeEnd);
            return CreateModelLine(refLine, doc, null);
        }


        public static ModelCurve CreateModelLine(this Curve ln, Document doc = null, SketchPlane pl = null)
        {
            if (doc is null)
                doc = _doc;

            // Unbound arcs are bounded in place to a full turn, 0 to 2π.
            if (ln.IsBound == false)
                if (ln is Arc)
                    ln.MakeBound(0, 2 * Math.PI);


            switch (pl)
            {
                // Arcs get a sketch plane from their own normal, through their start point.
                case null when ln is Arc l:
                    pl = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(l.Normal, ln.GetEndPoint(0)));
                    break;
                case null:
                {
                    // A temporary plane normal to ln.Direction() supplies XVec, which is
                    // perpendicular to that direction. The sketch plane built with XVec as its
                    // normal, through the start point, is therefore parallel to that direction.
                    var p = Plane.CreateByNormalAndOrigin(ln.Direction(), ln.GetEndPoint(0));
                    pl = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(p.XVec, ln.GetEndPoint(0)));
                    break;
                }
            }

            return doc.IsFamilyDocument
				? doc.FamilyCreate.NewModelCurve(ln, pl) 
                : doc.Create.NewModelCurve(ln, pl);
        }


		public static ModelCurve CreateModelLine(this XYZ p1, XYZ p2, Document doc = null, SketchPlane pl = null)
        {
            if (doc is null)
            {
                // This overload falls back to Glob.Doc rather than the configured document.
                doc = Glob.Doc;
            }

            return Line.CreateBound(p1, p2).CreateModelLine(doc, pl);
        }


        public static SymbolicCurve CreateSymbolicLine(this Curve ln, Document doc = null, SketchPlane pl = null)
        {
            doc ??= _doc;

            // Symbolic curves are only made in family documents; project documents get null.
            if (!doc.IsFamilyDocument)
                return null;

            // Arcs always get a fresh plane from their normal, replacing any pl that was passed
            // in.
            if (ln is Arc arc)
                pl = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(arc.Normal, ln.GetEndPoint(0)));
            else if (pl is null)
            {
                var p = Plane.CreateByNormalAndOrigin(ln.Direction(), ln.GetEndPoint(0));

                pl = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(p.XVec, ln.GetEndPoint(0)));
            }

            var sln = doc.FamilyCreate.NewSymbolicCurve(ln, pl);

            return sln;
        }
    }
}
