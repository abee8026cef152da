/*
 * Builds DirectShape elements in the Lines category from geometry. Other geometry passes through
 * unchanged, bound curves are kept as they are, and unbound curves are tessellated and rebuilt as
 * two Hermite splines. Init must supply the document before Create is called, and Create must run
 * inside an open transaction because it adds an element.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public class DirectShapeCreator
    {
        private Document Doc;
        private readonly ElementId GenericModel = ElementId.Parse("373202");
        public DirectShapeCreator()
        {
        }

        public void Init(Document doc)
        {
            Doc = doc;
        }

        /// <summary>
        /// Creates a single element whose shape is all of the processed geometry, and returns its
        /// id.
        /// </summary>
        public ElementId Create(IList<GeometryObject> geomObjects)
        {
            var directShape = DirectShape.CreateElement
                (Doc, new ElementId(BuiltInCategory.OST_Lines));
            var curves = ProcessGeometryObjects(geomObjects);
            directShape.SetShape(curves);
            return directShape.Id;
        }

        public ElementId Create(GeometryObject geomObject)
        {
            return Create(new List<GeometryObject>() {geomObject});
        }

        private IList<GeometryObject> ProcessGeometryObjects(IList<GeometryObject> objects)
        {
            var result = objects
                .SelectMany(ProcessGeometryObject)
                .ToList();
            return result;
        }

        private IEnumerable<GeometryObject> ProcessGeometryObject(GeometryObject obj)
        {
            var curve = obj as Curve;
            if (curve == null)
            {
                return new List<GeometryObject>() {obj};
            }

            if (!curve.IsBound)
            {
                return ProcessCurve(curve);
            }
            return new List<Curve>() {curve};
        }

        /// <summary>
        /// A curve with fewer than 3 tessellated points is dropped, since the result is empty.
        /// Otherwise the points are split at the middle, and both halves keep the middle point so
        /// the two splines meet. Example: 7 points gives split = 3, so the first half is points 0
        /// to 3 and the second half is points 3 to 6.
        /// </summary>
        private static List<Curve> ProcessCurve(Curve curve)
        {
            var points = curve.Tessellate().ToList();
            if (points.Count < 3)
            {
                return new List<Curve>();
            }
            var split = (int)Math.Truncate((points.Count / 2.0));
            var pointsf = points.GetRange(0, split + 1);
            var points2 = points.GetRange(split, points.Count - 1 - split + 1);
            var curves = new List<Curve>();

            var firstPart = HermiteSpline.Create(pointsf, false);
            var secondPart = HermiteSpline.Create(points2, false);

            curves.Add(firstPart);
            curves.Add(secondPart);
            // A spline that comes out cyclic is made unbound.
            curves.ForEach(i => { if (i.IsCyclic) i.MakeUnbound (); });
            return curves;
        }
    }
}
