/*
 * Builds Revit DirectShape elements from geometry objects in the document stored by Init, which
 * must run before any Create call. Each Create overload funnels into the list-and-category
 * version. That version creates the element, replaces each unbound curve with two bound pieces and
 * drops any object the element rejects on its own. It then assigns the remaining geometry,
 * optionally with version-dependent view targets and presentation settings. The default category
 * is generic models, and topo points use the category given to SetTopoPointCategoryId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS
{
    internal class DirectShapeCreator : IDirectShapeCreator
    {
        private ElementId _catId = new ElementId(BuiltInCategory.OST_GenericModel);

        private Document _doc;
        /// <summary>
        /// Stays null until SetTopoPointCategoryId is called, so CreateTopoPoint passes a null
        /// category before then.
        /// </summary>
        private ElementId _topoElemCategoryId;

        public void Init(Document doc)
        {
            _doc = doc;
        }

        public ElementId Create(IList<GeometryObject> geomObjects)
        {
            return Create(geomObjects, _catId);
        }

        public ElementId Create(IList<GeometryObject> geomObjects, ElementId catId, bool onTop = false)
        {
            // The element is created first because IsSuitableForDirectShape asks this element
            // whether each object is valid; it is created even when every object is filtered out.
            var directShape = DirectShape.CreateElement(_doc, catId);

            var finObjects = ValidateObjects(geomObjects);

            // Each object is tested alone, so one unusable object removes only itself instead of
            // making the whole SetShape call fail.
            finObjects = finObjects.Where(x => IsSuitableForDirectShape(directShape, x)).ToList();

            if (onTop)
            {
                SetShapeForAbsoluteVisibility(directShape, finObjects);
                SetPresentationType(directShape, true);
            }
            else directShape.SetShape(finObjects);

            return directShape.Id;
        }

        public void SetShapeForAbsoluteVisibility(DirectShape directShape, IList<GeometryObject> finObjects)
        {
            // VersionNumber is parsed as an integer year; below 2024 the shape is set once,
            // otherwise it is set for the plan target view type and then again for the default
            // one.
            var revitVersion = int.Parse(directShape.Document.Application.VersionNumber);
            if (revitVersion < 2024)
            {
                directShape.SetShape(finObjects);
            }
            else
            {
                directShape.SetShape(finObjects, DirectShapeTargetViewType.Plan);
                directShape.SetShape(finObjects, DirectShapeTargetViewType.Default);
            }
        }

        public void SetPresentationType(DirectShape directShape, bool onTopOfModelElements)
        {
            var revitVersion = int.Parse(directShape.Document.Application.VersionNumber);
            if (revitVersion < 2023) return;

            var options = directShape.GetOptions();
            if (options is null) return;

            // The property is found by name at runtime; if it doesn't exist, propertyInfo is null,
            // no value is set and SetOptions runs with the options unchanged.
            PropertyInfo propertyInfo = typeof(DirectShapeOptions).GetProperty("PresentationType", BindingFlags.Instance | BindingFlags.Public);
            try
            {
                // true is written as 1 and false as 0; any exception from setting or applying the
                // value is swallowed and the shape keeps its earlier options.
                propertyInfo?.SetValue(options, Convert.ToInt32(onTopOfModelElements));
                directShape?.SetOptions(options);
            }
            catch (Exception)
            {
            }
        }

        public ElementId Create(GeometryObject geomObject, bool onTop = false)
        {
            return Create(geomObject, _catId, onTop);
        }

        public ElementId CreateTopoPoint(GeometryObject geomObject)
        {
            // Uses the category stored by SetTopoPointCategoryId and never applies the on-top
            // settings.
            return Create(new List<GeometryObject> { geomObject }, _topoElemCategoryId);
        }
        
        public ElementId Create(GeometryObject geomObject, ElementId catId, bool onTop = false)
        {
            return Create(new List<GeometryObject> { geomObject }, catId, onTop);
        }

        public IList<GeometryObject> ValidateObjects(IList<GeometryObject> geomObjects)
        {
            // Flattened because an unbound curve becomes two pieces, or none when it tessellates
            // too coarsely; all other objects pass through unchanged.
            return geomObjects.SelectMany(ValidateObject).ToList();
        }

        //Эта функция нужна, чтобы не возникала ошибка из-за слишком маленьких дуг и других кривых.
        //для уменьшения ошибки ArgumentOutOfRangeException: index was out of range: невозможно построить объект
        //из слишком маленьких дуг и кривых
        private bool IsSuitableForDirectShape(DirectShape directShape, GeometryObject geometryObject)
        {
            return directShape.IsValidShape(new List<GeometryObject> { geometryObject });
        }

        private IEnumerable<GeometryObject> ValidateObject(GeometryObject arg)
        {
            if (arg is Curve curve)
            {
                if (!curve.IsBound)
                {
                    return SplitCurveOnTwo(curve);
                }
                return new[] { curve };
            }
            return new[] { arg };
        }

        private static List<Curve> SplitCurveOnTwo(Curve curve)
        {
            switch (curve)
            {
                case Arc arc:
                    return SplitArcOnTwo(arc);
                case Ellipse ellipse:
                {
                    return SplitEllipseOnTwo(ellipse);
                }
                default:
                {
                    return SplitDefaultCurveOnTwo(curve);
                }
            }
        }

        private static List<Curve> SplitEllipseOnTwo(Ellipse ellipse)
        {
            Curve curveClone1 = ellipse.Clone();
            Curve curveClone2 = ellipse.Clone();
            // Parameters 0 to π and π to 2π together cover the whole ellipse; both halves get the
            // source graphics style.
            curveClone1.MakeBound(0, Math.PI);
            curveClone2.MakeBound(Math.PI, 2 * Math.PI);
            curveClone2.SetGraphicsStyleId(ellipse.GraphicsStyleId);
            curveClone1.SetGraphicsStyleId(ellipse.GraphicsStyleId);

            return new List<Curve>
            {
                curveClone1,
                curveClone2
            };
        }

        private static List<Curve> SplitDefaultCurveOnTwo(Curve curve)
        {
            var pointList = curve.Tessellate().ToList();
            // With fewer than 5 tessellation points, the curve yields an empty list and disappears
            // from the shape.
            if (pointList.Count < 5) return new List<Curve>();

            // Example: 7 points give middle 3; the first half takes points 0 to 3 and the second
            // GetRange(3, 4), points 3 to 6, so the two splines share point 3 and meet.
            var middle = (int)Math.Truncate((double)pointList.Count / 2);

            var pointListOne = pointList.GetRange(0, middle + 1);
            var pointListTwo =
                pointList.GetRange(middle, pointList.Count - 1 - middle + 1);

            var returnList = new List<Curve>
            {
                HermiteSpline.Create(pointListOne, false),
                HermiteSpline.Create(pointListTwo, false)
            };

            returnList.ForEach(x => x.SetGraphicsStyleId(curve.GraphicsStyleId));
            return returnList;
        }

        private static List<Curve> SplitArcOnTwo(Arc arc)
        {
            var pointList = arc.Tessellate();
            // Arcs that tessellate into fewer than 15 points go straight to the spline split.
            if (pointList.Count < 15) return SplitDefaultCurveOnTwo(arc);

            try
            {
                // Example with 20 points: middle 10, middleOfHalf 5, middleOfEndHalf (5 + 19) / 2
                // = 12; the first arc runs from point 0 to 10 through 5, the second from 10 to 19
                // through 12, and they share point 10.
                var middle = (int)Math.Truncate((double)pointList.Count / 2);

                var middleOfHalf = (int)Math.Truncate((double)middle / 2);

                var middleOfEndHalf = (int)Math.Truncate(
                    (double)(middleOfHalf +
                             pointList.Count - 1) / 2);

                var newArc = Arc.Create(pointList[middle], pointList[pointList.Count - 1], pointList[middleOfEndHalf]);
                var oldArc = Arc.Create(pointList[0], pointList[middle], pointList[middleOfHalf]);

                var returnList = new List<Curve> { oldArc, newArc };
                returnList.ForEach(
                    x => x.SetGraphicsStyleId(arc.GraphicsStyleId)
                    );

                return returnList;
            }
            catch
            {
                // If Arc.Create throws for the chosen points, the spline split is used instead.
                return SplitDefaultCurveOnTwo(arc);
            }
        }

        public void SetTopoPointCategoryId(ElementId elementId)
        {
            _topoElemCategoryId = elementId;
        }

        public Document GetDoc()
        {
            return _doc;
        }
    }
}
