/*
 * Builds DirectShape elements in the Lines category from arbitrary geometry. Init must supply the
 * target document before Create is called. Create passes each object through PrepareGeometry,
 * which keeps non-curves and bound curves as they are and replaces each unbound curve with two
 * unbound Hermite splines built from its tessellation. It then sets the result as the shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Extensions;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;

namespace AlignmentCreator.ViewsProcessing
{
    public class DirectShapeCreator
    {
        private Document document;

        public DirectShapeCreator()
        {
        }

        public void Init(Document doc)
        {
            this.document = doc;
        }

        public ElementId Create(IList<GeometryObject> geomObjects)
        {
            // The element is created before the geometry is prepared, so it already exists when
            // SetShape runs. Like any model change, this needs an open transaction.
            DirectShape directShape = DirectShape.CreateElement(this.document, new ElementId(BuiltInCategory.OST_Lines));
            IList<GeometryObject> unboundedGeom = this.PrepareGeometry(geomObjects);
            directShape.SetShape(unboundedGeom);
            return directShape.Id;
        }

        public ElementId Create(GeometryObject geomObject)
        {
            ElementId element = this.Create(new List<GeometryObject> { geomObject });
            return element;
        }

        private IList<GeometryObject> PrepareGeometry(IList<GeometryObject> a)
        {
            // The result is flattened because one input curve can yield zero, one or two outputs;
            // the input order is kept.
            IList<GeometryObject> unbBoundable = a.SelectMany(this.PrepareGeometry).ToList();
            return unbBoundable;
        }

        private IEnumerable<GeometryObject> PrepareGeometry(GeometryObject a)
        {
            Curve geomCurve = a as Curve;
            // IsProper is true for every non-curve object, and such objects are passed through
            // unchanged.
            bool IsProper = geomCurve == null;
            var result = default(IEnumerable<GeometryObject>);
            if (IsProper)
            {
                result = new List<GeometryObject> { a };
            }
            else
            {
                // isBound is true when the curve is unbound, and only those curves are split.
                bool isBound = !geomCurve.IsBound;
                if (isBound)
                {
                    result = DirectShapeCreator.SplitUnboundCurve(geomCurve);
                }
                else
                {
                    result = new List<Curve> { geomCurve };
                }
            }
            return result;
        }

        private static List<Curve> SplitUnboundCurve(Curve a)
        {
            List<XYZ> arrayOfXyz = a.Tessellate().ToList();
            // With fewer than 3 tessellated points, two halves of at least two points each cannot
            // be formed, so the curve yields nothing and drops out of the shape.
            bool flag = arrayOfXyz.Count < 3;
            if (flag)
            {
                return new List<Curve>();
            }
            else
            {
                // Example: 7 points give index 3, so the first half takes points 0..3 and the
                // second takes 3..6. Both halves share the middle point, so they meet.
                int index = (int)Math.Truncate(arrayOfXyz.Count / (double)2);
                List<XYZ> xyzs1 = arrayOfXyz.GetRange(0, index + 1);
                List<XYZ> xyzs2 = arrayOfXyz.GetRange(index, arrayOfXyz.Count - 1 - index + 1);
                List<Curve> curveList = new List<Curve>();
                curveList.Add((Curve)HermiteSpline.Create((IList<XYZ>)xyzs1, false));
                curveList.Add((Curve)HermiteSpline.Create((IList<XYZ>)xyzs2, false));
                curveList.ForEach((Action<Curve>)(b => b.MakeUnbound()));
                return curveList;
            }
        }
    }
}
