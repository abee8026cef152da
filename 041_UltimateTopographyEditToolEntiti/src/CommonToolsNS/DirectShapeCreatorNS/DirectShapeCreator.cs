/*
 * Creates Revit DirectShape elements from geometry, first turning unbound curves into two bound
 * halves and then dropping any object the new shape rejects. Every Create overload funnels into
 * the list-and-category overload, which uses the document stored by Init and one of three
 * categories: the default one, one given by the caller, or the topo point category set through
 * SetTopoPointCategoryId. When onTop is requested, the shape is set for default and plan views. On
 * Revit 2022 and later, a non-public PresentationType option is also set by reflection. Init must
 * run before any Create, and SetTopoPointCategoryId must run before CreateTopoPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS
{
    /// <summary>
    /// Иструмент, создающий в модели DirectShape с заданными параметрами
    /// </summary>
    internal class DirectShapeCreator : IDirectShapeCreator 
    {
        #region  Fields 

        /// <summary>
        /// Id категории DirectShape по умолчанию
        /// </summary>
        private ElementId _catId = new ElementId(BuiltInCategory.OST_SWallRectOpening);

        /// <summary>
        /// Индивидуальный документ
        /// </summary>
        private Document _doc;

        /// <summary>
        /// Id категории точек TopoSolid
        /// </summary>
        private ElementId _topoElemCategoryId;

        #endregion

        #region Methods

        /// <summary>
        /// Инициализатор
        /// </summary>
        /// <param name="doc">Документ ревит</param>
        public void Init(Document doc)
        {
            // Every later Create writes into this document, so it must be set first.
            _doc = doc;
        }

        /// <summary>
        /// Uses the default category and never requests on-top display.
        /// </summary>
        public ElementId Create(IList<GeometryObject> geomObjects)
        {
            return Create(geomObjects, _catId, false);
        }

        /// <inheritdoc />
        public ElementId Create(IList<GeometryObject> geomObjects, ElementId catId, bool onTop = false)
        {
            //заменить объекты, непригодные для создания ДС
            var finObjects = ValidateObjects(geomObjects);

            // The element is created before filtering, so it exists in the document even if every
            // object is rejected afterwards.
            var directShape = DirectShape.CreateElement(_doc, catId);
            
            // Each object is checked on its own with IsValidShape, so one unsuitable object is
            // dropped without rejecting the whole list.
            finObjects = finObjects.Where(x => IsSuitableForDirectShape(directShape, x)).ToList();

            if (onTop)
            {
                SetShapeForAbsoluteVisibility(directShape, finObjects);
                SetPresentationType(directShape, true);
            }
            else
            {
                directShape.SetShape(finObjects);
            }

            return directShape.Id;
        }

        /// <summary>
        /// Before 2019 only the single-argument SetShape is used; later versions set the same
        /// geometry for both Default and Plan target views.
        /// </summary>
        public void SetShapeForAbsoluteVisibility(DirectShape directShape, IList<GeometryObject> finObjects)
        {
            // VersionNumber is parsed as an integer, so the year comparison works only on a plain
            // numeric version string.
            if (int.Parse(directShape.Document.Application.VersionNumber) < 2019)
            {
                directShape.SetShape(finObjects);
                return;
            }
            directShape.SetShape(finObjects, DirectShapeTargetViewType.Default);
            directShape.SetShape(finObjects, DirectShapeTargetViewType.Plan);
        }

        /// <summary>
        /// Writes 1 or 0 into the non-public PresentationType property via Convert.ToInt32 of the
        /// flag, then pushes the options back to the shape.
        /// </summary>
        public void SetPresentationType(DirectShape directShape, bool onTopOfModelElements)
        {
            if (int.Parse(directShape.Document.Application.VersionNumber) < 2022)
            {
                return;
            }

            var directShapeOptions = directShape.GetOptions();
            // Without options there is nothing to modify, so the method leaves the shape as it is.
            if (directShapeOptions == null)
            {
                return;
            }

            var propertyInfo =
                typeof(DirectShapeOptions).GetProperty("PresentationType",
                    BindingFlags.NonPublic | BindingFlags.Instance);

            // Any exception from the reflective set or from SetOptions is swallowed, leaving the
            // shape with its previous options.
            try
            {
                propertyInfo?.SetValue(directShapeOptions, Convert.ToInt32(onTopOfModelElements));
                directShape?.SetOptions(directShapeOptions);
            }
            catch (Exception)
            {
                // нет метода SetPresentationType в данной версии Revit 2022
            }
        }

        /// <inheritdoc />
        public ElementId Create(GeometryObject geomObject, bool onTop = false)
        {
            return Create(geomObject, _catId, onTop);
        }

        /// <inheritdoc />
        public ElementId CreateTopoPoint(GeometryObject geomObject)
        {
            // Relies on SetTopoPointCategoryId having run; onTop stays false.
            return Create(new List<GeometryObject> { geomObject }, _topoElemCategoryId);
        }

        /// <inheritdoc />
        public ElementId Create(GeometryObject geomObject, ElementId catId, bool onTop = false)
        {
            return Create(new List<GeometryObject> { geomObject }, catId, onTop);
        }

        /// <inheritdoc />
        public IList<GeometryObject> ValidateObjects(IList<GeometryObject> geomObjects)
        {
            // SelectMany flattens the output, so one unbound curve in the input becomes two
            // entries in the result.
            return geomObjects.SelectMany(ValidateObject).ToList();
        }

        private bool IsSuitableForDirectShape(DirectShape directShape, GeometryObject geometryObject)
        {
            return directShape.IsValidShape(new List<GeometryObject> { geometryObject });
        }

        /// <summary>
        /// Objects that are not curves, and curves that are already bound, pass through unchanged;
        /// only unbound curves are split.
        /// </summary>
        private IEnumerable<GeometryObject> ValidateObject(GeometryObject arg)
        {
            if (!(arg is Curve curve))
            {
                return new List<GeometryObject> { arg };
            }

            if (!curve.IsBound) // кривые, пригодные для удаления границ, для создания ДС непригодны
            {
                return SplitCurveOnTwo(curve);
            }

            return new List<Curve>() { curve };
        }

        /// <summary>
        /// Разъед кривой на две
        /// </summary>
        /// <param name="curve">Кривая</param>
        /// <returns>Список из разъеденных кривых</returns>
        private static List<Curve> SplitCurveOnTwo(Curve curve)
        {
            // Dispatches on the runtime curve type; anything that is neither an arc nor an ellipse
            // is rebuilt from tessellation points.
            switch (curve)
            {
                case Arc arc:
                    return SplitArcOnTwo(arc);
                case Ellipse ellipse:
                    return SplitEllipseOnTwo(ellipse);
                default:
                    return SplitDefaultCurveOnTwo(curve);
            }
        }

        /// <summary>
        /// Разъед эллипса на два
        /// </summary>
        /// <param name="ellipse">Эллипс</param>
        /// <returns>Список из разъеденных эллипсов</returns>
        private static List<Curve> SplitEllipseOnTwo(Ellipse ellipse)
        {
            var firstCurve = ((Curve)ellipse).Clone();
            var secondCurve = ((Curve)ellipse).Clone();

            // The halves cover the parameter ranges 0 to π and π to 2π, so together they trace the
            // full ellipse.
            firstCurve.MakeBound(0, Math.PI);
            secondCurve.MakeBound(Math.PI, Math.PI * 2);

            // Clones are given the source graphics style explicitly so the halves keep the
            // original line appearance.
            firstCurve.SetGraphicsStyleId(ellipse.GraphicsStyleId);
            secondCurve.SetGraphicsStyleId(ellipse.GraphicsStyleId);

            return new List<Curve>() { firstCurve, secondCurve };
        }

        /// <summary>
        /// Разъед кривой не ленейного типа на две 
        /// </summary>
        /// <param name="curve">Кривая</param>
        /// <returns>Список из разъеденных кривых</returns>
        private static List<Curve> SplitDefaultCurveOnTwo(Curve curve)
        {
            var tessellateCurve = curve;

            var pointsList = tessellateCurve.Tessellate().ToList();
            // With fewer than two points no spline can be built, so an empty list is returned and
            // the curve disappears from the output.
            if (pointsList.Count < 2)
            {
                return new List<Curve>();
            }

            // For 5 points, middleIndex is 2; the first range takes indices 0–2 and the second
            // takes GetRange(2, 3), which is indices 2–4, so both halves share the middle point
            // and meet without a gap.
            var middleIndex = (int)Math.Truncate(pointsList.Count / 2F);
            var firstPointsList = pointsList.GetRange(0, middleIndex + 1);
            var secondPointsList = pointsList.GetRange(middleIndex, pointsList.Count - 1 - middleIndex + 1);

            var resultList = new List<Curve>() { HermiteSpline.Create(firstPointsList, false), 
                HermiteSpline.Create(secondPointsList, false) };
            resultList.ForEach(x => x.SetGraphicsStyleId(curve.GraphicsStyleId));

            return resultList;
        }

        /// <summary>
        /// Разъед дуги на две
        /// </summary>
        /// <param name="arc">Дуга</param>
        /// <returns>Список из разъеденных дуг</returns>
        private static List<Curve> SplitArcOnTwo(Arc arc)
        {
            // Fewer than three points cannot define an arc, so that case falls back to the spline
            // split.
            var pointsList = ((Curve)arc).Tessellate();
            if (pointsList.Count < 3)
            {
                return SplitDefaultCurveOnTwo(arc);
            }
            // For 9 points, middleIndex is 4 and firstArcMiddle is 2. secondArcMiddle is trunc((2
            // + 8) / 2) = 5. The first arc runs from point 0 to point 4 through point 2, and the
            // second from point 4 to point 8 through point 5.
            var middleIndex = (int)Math.Truncate(pointsList.Count / 2F);
            var firstArcMiddle = (int)Math.Truncate(middleIndex / 2F);
            var secondArcMiddle = (int)Math.Truncate(((firstArcMiddle + pointsList.Count - 1) / 2F));

            try
            {
                // Arc.Create takes the two end points first and an interior point third.
                var firstArc = Arc.Create(pointsList[0], pointsList[middleIndex], pointsList[firstArcMiddle]);
                var secondArc = Arc.Create(pointsList[middleIndex], pointsList[pointsList.Count - 1], pointsList[secondArcMiddle]);

                var result = new List<Curve> { firstArc, secondArc };
                foreach (var curve in result)
                {
                    curve.SetGraphicsStyleId(arc.GraphicsStyleId);
                }

                return result;
            }
            catch
            {
                //запасной вариант мало ли еще Arc не создастся
                return SplitDefaultCurveOnTwo(arc);
            }
        }

        /// <summary>
        /// Must be called before CreateTopoPoint, which passes this id as the category.
        /// </summary>
        public void SetTopoPointCategoryId(ElementId elementId)
        {
            _topoElemCategoryId = elementId;
        }

        /// <summary>
        /// Returns the document set by Init, or null if Init has not run.
        /// </summary>
        public Document GetDoc()
        {
            return _doc;
        }

        #endregion
    }
}
