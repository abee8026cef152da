/*
 * Shows alignment elements in Revit as DirectShape elements and highlights selected ones by
 * changing their projection line color. It builds control points, vertex points, split and
 * smoothed curve geometry and guide lines. Every method that changes the model starts its own
 * Transaction only when the document is not already modifiable, and commits only a transaction it
 * started, so calls can nest inside a caller's transaction. SetNewSelection relies on this to run
 * UnhighlightElements and then HighlightElements together. Highlight state is kept on each
 * HighlightElement: the create methods set DefaultColor, and the highlight methods use it together
 * with IsHighlighted to switch colors. Most steps catch and ignore exceptions, so a failure can
 * leave a shape partly built instead of stopping the caller.
 */
using PointCloudAnalyzer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Modes.EditMode;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Geometry;
using AlignmentCreator.Extensions;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.Common.Data.Enums;


namespace AlignmentCreator.Common.Modes.Core
{
    /// <summary>
    /// Класс для стилизации элементов выравнивания
    /// </summary>
    public class AlignmentStyler
    {
        #region settings

        /// <summary>
        /// Вертекс базово размер.
        /// </summary>
        public static int BaseVertexSize = 9;
        /// <summary>
        /// Вертекс польз. размер.
        /// </summary>
        public static int UseVertexSize = 9;

        /// <summary>
        /// Размер контрольной точки.
        /// </summary>
        public static int ControlPointSize = 11;

        /// <summary>
        /// Категория создаваемых элементов DirectShape.
        /// </summary>
        private const BuiltInCategory ShapeCategory = (BuiltInCategory)(-2001012);

        /// <summary>
        /// Linear pattern element for the line
        /// </summary>
        public LinePatternElement GuideLinesPatternElement;

        private Document _document;
        private UIDocument _uiDoc;
        /// <summary>
        /// May be null. It is used only in CreateControlPoint, to send the new point position to
        /// its OverlayController when both exist.
        /// </summary>
        private EditMode.Management.EditMode _editModeManager;
        private Color _defaultColor = new Color(byte.MinValue, byte.MinValue, byte.MinValue);
        public double _segmentOffsetFactor = 0.05; // 5% от длины участка

        /// <summary>
        /// Список элементов для удаления.
        /// </summary>
        public List<DirectShape> ElementsForRemoving = new List<DirectShape>();


        #endregion settings


        #region MainFunctions


        /// <summary>
        /// The UIDocument is built here from doc and never reassigned, so _uiDoc is not null after
        /// construction and the later ?. calls always run.
        /// </summary>
        public AlignmentStyler(Document doc, EditMode.Management.EditMode editMode)
        {
            _document = doc;
            _uiDoc = new UIDocument(doc);
            _editModeManager = editMode;
        }

        /// <summary>
        /// Установка выделения выбранных элементов.
        /// </summary>
        /// <param name="alignmentElements">Список элементов для выделения.</param>
        /// <param name="envAlignment">НК.</param>
        public void SetNewSelection(IEnumerable<IAlignmentElement> alignmentElements, EnvAlignment envAlignment)
        {
            // With no alignment nothing is cleared or highlighted and no transaction is opened.
            if (envAlignment == null) return;

            // The transaction starts only when no other transaction is open. Inside a caller's
            // transaction, HasStarted stays false and the commit is left to that caller.
            var t = new Transaction(_document);
            if (!_document.IsModifiable)
            {
                t.Start("Выделение элементов НК при кликах по элементам");
            }

            // Collects every highlighted element in the whole structure, not just the new ones, so
            // the previous selection is cleared. Each element must be a HighlightElement, or the
            // cast throws InvalidCastException.
            var highlightElems =
                envAlignment.Structure.GetAllElements().Where(x => ((HighlightElement)x).IsHighlighted).ToList();

            // Unhighlighting runs first. An element that is in both sets ends up blue with
            // IsHighlighted true: its default color is restored, then it is highlighted again.
            UnhighlightElements(highlightElems);
            HighlightElements(alignmentElements);

            if (t.HasStarted()) t.Commit();
        }

        /// <summary>
        /// Подсвечивает элементы.
        /// </summary>
        /// <param name="alignmentElements">Список элементов.</param>
        public void HighlightElements(IEnumerable<IAlignmentElement> alignmentElements)
        {
            // Only elements that have a DefaultColor are highlighted. The filter is lazy and is
            // evaluated again by Any, Select and foreach, so the flag must not change the result
            // while the loop runs.
            alignmentElements = alignmentElements.Where(x => ((HighlightElement)x).DefaultColor != null);
            // An empty or fully filtered input returns before any transaction is started.
            if (!alignmentElements.Any()) return;
            
            var t = new Transaction(_document);
            if (!_document.IsModifiable)
            {
                t.Start("Выделение нескольких элементов НК при кликах по элементам");
            }

            // One override with the blue line color is applied to all elements in a single call on
            // the open views.
            var graphicStyle = new OverrideGraphicSettings();
            graphicStyle.SetProjectionLineColor(AlignmentSetup.BlueColor);

            _uiDoc?.SetOverrideGraphicsOnOpenedViews(alignmentElements.Select(x => x.GetElement()), graphicStyle);

            foreach (var alignmentElement in alignmentElements)
            {
                ((HighlightElement)alignmentElement).IsHighlighted = true;
            }

            if (t.HasStarted()) t.Commit();
        }

        /// <summary>
        /// Убирает подсвеченность у элементов.
        /// </summary>
        /// <param name="alignmentElements">Список элементов.</param>
        public void UnhighlightElements(IEnumerable<IAlignmentElement> alignmentElements)
        {
            // Only elements flagged as highlighted need their color restored; if none are flagged,
            // no transaction is started.
            alignmentElements = alignmentElements.Where(x => ((HighlightElement)x).IsHighlighted);
            if (!alignmentElements.Any())
                return;
            
            var t = new Transaction(_document);
            if (!_document.IsModifiable)
            {
                t.Start("Выделение нескольких элементов НК при кликах по элементам");
            }

            var graphicStyle = new OverrideGraphicSettings();

            // Each element gets its own DefaultColor back as its projection line color.
            foreach (var element in alignmentElements)
            {
                if (((HighlightElement)element).DefaultColor != null)
                    graphicStyle.SetProjectionLineColor(((HighlightElement)element).DefaultColor);

                _uiDoc?.SetOverrideGraphicsOnOpenedViews(element.GetElement(), graphicStyle);
            }

            if (t.HasStarted()) t.Commit();


            // Flags are cleared only after the commit. The lazy filter runs again here and yields
            // the same elements, because no flag changed before this loop and each element is
            // tested before its own flag is cleared.
            foreach (var element in alignmentElements)
            {
                ((HighlightElement)element).IsHighlighted = false;
            }
        }

        #region CreatingScene

        /// <summary>
        /// Создает контрольную точку.
        /// </summary>
        /// <param name="controlPoint">Контрольная точка.</param>
        /// <param name="position">Позиция.</param>
        /// <param name="addGraphicControl">Для интерактивного редактирования (перемещения мышью).</param>
        public void CreateControlPoint(ControlPoint controlPoint, XYZ position, bool addGraphicControl = true)
        {
            // The position and the overlay update are set outside the try, so they take effect
            // even if the shape cannot be created.
            controlPoint.Position = position;
            _editModeManager?.OverlayController?.UpdatePointPosition(controlPoint.Guid, position);

            var t = new Transaction(_document);
            if (!_document.IsModifiable)
            {
                t.Start("Создание контрольной точки элемента НК");
            }

            try
            {
                // This color is what UnhighlightElements restores when the point stops being
                // highlighted.
                controlPoint.DefaultColor = AlignmentSetup.SpareBlackColor;
                controlPoint.Element = DirectShape.CreateElement(_document, new ElementId(ShapeCategory));
                controlPoint.Element?.SetPresentationType(true);

                // Naming has its own try so that a naming failure does not skip building the
                // geometry.
                try
                {
                    controlPoint.Element.SetName(LocalizationHelper.Translate("Управляющая контрольная точка (Control Point)"));
                }
                catch
                {
                    // ignored
                }

                // Uses the lime line style when it is still valid, otherwise InvalidElementId. The
                // point is drawn at ControlPointSize, which is 11 by default.
                var point = position.CreatePoint(AlignmentSetup.LimeLineStyle.Item2?.IsValidObject == true ? AlignmentSetup.LimeLineStyle.Item2.Id : ElementId.InvalidElementId, ControlPointSize);
                TriangleMeshCache.SetShape(controlPoint.Element, new List<GeometryObject> { point });
            }
            catch
            {
                // ignored
            }

            // The commit runs even after a caught failure, keeping whatever was created before
            // that failure.
            if (t.HasStarted()) t.Commit();
        }

        /// <summary>
        /// Создает базовый <see cref="VertexPoint"/>.
        /// </summary>
        /// <param name="baseVertexPoint">Базовый <paramref name="VertexPoint"/>.</param>
        public void CreateBaseVertexPoint(VertexPoint baseVertexPoint)
        {
            var t = new Transaction(_document);
            if (!_document.IsModifiable)
            {
                t.Start("Создание базовой вершины в НК");
            }

            try
            {
                baseVertexPoint.DefaultColor = AlignmentSetup.LimeColor;
                baseVertexPoint.Element = DirectShape.CreateElement(_document, new ElementId(ShapeCategory));
                baseVertexPoint.Element?.SetPresentationType(true);
                try
                {
                    baseVertexPoint.Element.SetName(LocalizationHelper.Translate("Вершина профиля (Point)"));
                }
                catch
                {
                    // ignored
                }

                // Unlike CreateControlPoint, this draws at the vertex's existing Position and uses
                // BaseVertexSize.
                var point = baseVertexPoint.Position.CreatePoint(AlignmentSetup.LimeLineStyle.Item2?.IsValidObject == true ? AlignmentSetup.LimeLineStyle.Item2.Id : ElementId.InvalidElementId, BaseVertexSize);
                TriangleMeshCache.SetShape(baseVertexPoint.Element, new List<GeometryObject> { point });
            }
            catch
            {
                // ignored
            }

            if (t.HasStarted()) t.Commit();
        }

        /// <summary>
        /// Создает <see cref="VertexPoint"/> пользовательской вершины.
        /// </summary>
        /// <param name="userVertexPoint"><paramref name="VertexPoint"/> пользовательской вершины.</param>
        public void CreateUserVertexPoint(VertexPoint userVertexPoint)
        {
            var t = new Transaction(_document);
            if (!_document.IsModifiable)
            {
                t.Start("Создание точки в НК");
            }

            try
            {
                userVertexPoint.Element = DirectShape.CreateElement(_document, new ElementId(ShapeCategory));
                userVertexPoint.Element?.SetPresentationType(true);
                try
                {
                    userVertexPoint.Element.SetName(LocalizationHelper.Translate("Вершина профиля (Point)"));
                }
                catch
                {
                    // ignored
                }

                // User vertices use the dark red style, when it is valid, and UseVertexSize.
                var point = userVertexPoint.Position.CreatePoint(AlignmentSetup.DarkRedLineStyle.Item2?.IsValidObject == true ? AlignmentSetup.DarkRedLineStyle.Item2.Id : ElementId.InvalidElementId, UseVertexSize);
                TriangleMeshCache.SetShape(userVertexPoint.Element, new List<GeometryObject> { point });
            }
            catch
            {
                // ignored
            }

            if (t.HasStarted()) t.Commit();
            // DefaultColor is set after the commit and outside the try, so it is assigned even if
            // creating the shape failed.
            userVertexPoint.DefaultColor = AlignmentSetup.DarkRedColor;
        }

        /// <summary>
        /// Отображает сегменты линейного элемента.
        /// </summary>
        /// <param name="curves">Список сегментов.</param>
        /// <param name="normalizatedParameter">Нормализованный параметр сегмента.</param>
        /// <returns></returns>
        public List<GeometryObject> RebuildingCurves(IEnumerable<Curve> curves, double normalizatedParameter)
        {
            try
            {
                // Only a single input curve is rebuilt. Any other count is returned unchanged by
                // the final return.
                if (curves.Count().Equals(1))
                {
                    // Splits the curve at the parameter: firstCurves is the head and firstLinePart
                    // is the remaining tail.
                    var firstLinePart = GetSubCurvesFromNativeCurves(curves, normalizatedParameter, out var firstCurves);

                    // Converts the parameter so that the tail is split at the same fraction
                    // measured from its far end. Example: total length 10 and parameter 0.05 give
                    // a head of 0.5 and a tail of 9.5; secondParam = 1 − 9.5·0.05/10 = 0.9525.
                    var secondParam = 1 - firstLinePart.Sum(x => x.Length) * normalizatedParameter / curves.Sum(x => x.Length);
                    // secondCurves becomes the middle piece, 9.5·0.9525 ≈ 9.049 long in the
                    // example, and secondLinePart the last ≈ 0.451.
                    var secondLinePart = GetSubCurvesFromNativeCurves(firstLinePart, secondParam, out var secondCurves);

                    var distinctPoints = secondCurves.SelectMany(c => c.Tessellate()).DistinctByDistance(GeometrySettings.ShortCurveTolerance).ToList();
                    // More than two distinct points means the middle piece is not a single
                    // straight segment.
                    var isTrueSpline = distinctPoints.Count > 2;

                    if (isTrueSpline)
                    {
                        try
                        {
                            // The middle polyline is replaced by one non-periodic Hermite spline
                            // through its points. If creating the spline fails, the polyline
                            // segments are kept.
                            var hermiteSpline = HermiteSpline.Create(distinctPoints, false);
                            secondCurves = new List<Curve> { hermiteSpline };
                        }
                        catch 
                        {
                            // Не получится отобразить линию
                        }
                    }

                    // Head, middle and tail are returned in order along the curve. If a split
                    // failed, the head is empty and the whole input stays in the later parts.
                    return firstCurves.Concat(secondCurves).Concat(secondLinePart).Cast<GeometryObject>().ToList();
                }

                if (curves.Count() >= 3)
                {
                    var curveList = curves.ToList();
                    curveList.RemoveAt(0);
                    curveList.RemoveAt(curveList.Count - 1);
                }
            }
            catch
            {
                // ignore
            }

            // Reached when the input is not a single curve or an exception was caught; the curves
            // are returned as they were.
            return curves.Cast<GeometryObject>().ToList();
        }

        /// <summary>
        /// Делит нативную геометрию на искомую часть и на оставшуюся
        /// </summary>
        /// <param name="curves">Нативные кривые</param>
        /// <param name="normalizatedParameter">Нормализованный параметр</param>
        /// <param name="nativeCurves">Оставшаяся часть</param>
        /// <returns>Искомая часть нативной геометрии</returns>
        private List<Curve> GetSubCurvesFromNativeCurves(IEnumerable<Curve> curves, double normalizatedParameter, out List<Curve> nativeCurves)
        {
            // The out list is assigned on every path. It stays empty whenever no split happens.
            nativeCurves = new List<Curve>();
            try
            {
                // Tessellates all curves into one point list and thins points at the short-curve
                // tolerance, so consecutive points are not nearly the same.
                var newCurvesPoint = curves.SelectMany(c => c.Tessellate()).DistinctByDistance(GeometrySettings.ShortCurveTolerance).ToList();
                // With fewer than two points no segment can be built, so nothing is split.
                if (newCurvesPoint.Count < 2) return curves.ToList();
                // n points give n−1 lines. Each line ends where the next one begins, so they form
                // a continuous chain for CurveLoop.Create.
                List<Curve> newCurves = Enumerable.Range(0, newCurvesPoint.Count - 1).Select(i => Line.CreateBound(newCurvesPoint[i], newCurvesPoint[i + 1])).Cast<Curve>().ToList();

                var curvesLength = newCurves.Sum(x => x.Length);

                var curveLoop = CurveLoop.Create(newCurves);
                // Gives a point at the parameter and, in number, the index of the segment that is
                // then cut at that point.
                var linearPointTransform = curveLoop.EvaluateLinear(normalizatedParameter, out var number);
                try
                {
                    // Both pieces are clones of that segment, bounded from its start to the
                    // projected point and from the projected point to its end.
                    var firstSplit = newCurves[number].Clone();
                    firstSplit.MakeBound(firstSplit.GetEndParameter(0), firstSplit.Project(linearPointTransform).Parameter);

                    var secondSplit = newCurves[number].Clone();
                    secondSplit.MakeBound(secondSplit.Project(linearPointTransform).Parameter, secondSplit.GetEndParameter(1));

                    // Example: 4 segments with number 2 become [0, 1, first, second, 3].
                    // nativeCurves gets indices 0 to 2 and the return value gets indices 3 and 4.
                    newCurves.RemoveAt(number);
                    newCurves.InsertRange(number, new List<Curve>{firstSplit, secondSplit});

                    nativeCurves = newCurves.GetRange(0, number + 1);
                    return newCurves.GetRange(number + 1, newCurves.Count - number - 1);
                }
                catch
                {
                }
            }
            catch
            {
            }

            // On any failure the input is returned as it was and nativeCurves stays empty.
            return curves.ToList();
        }

        #endregion CreatingScene

        #endregion MainFunctions


        #region TestMethods

        /// <summary>
        /// Обновляет направляющие линии.
        /// </summary>
        /// <param name="envAlignment">НК.</param>
        /// <param name="guideLinesControlPointsDS">Прямой форм для отображения 1-го типа направляющих линий.</param>
        /// <param name="guideLinesVerticesDS">Прямой форм для отображения 2-го типа направляющих линий.</param>
        public void UpdateGuideLines(EnvAlignment envAlignment, ref DirectShape guideLinesControlPointsDS, ref DirectShape guideLinesVerticesDS)
        {
            // With no alignment the guide shapes are left as they are and no transaction is
            // started.
            if (envAlignment == null) return;

            var geometryForPointsDS = new List<GeometryObject>();
            var hasScanLine = envAlignment.Structure.ScanLine != null;

            var t = new Transaction(_document);
            if (!_document.IsModifiable)
            {
                t.Start("Обновление направляющих линий");
            }

            try
            {
                // A missing or deleted shape is created again. Because the parameter is passed by
                // ref, the caller's variable points to the new element.
                if (guideLinesControlPointsDS?.IsValidObject != true)
                {
                    guideLinesControlPointsDS = DirectShape.CreateElement(_document, new ElementId(ShapeCategory));
                    guideLinesControlPointsDS?.SetPresentationType(true);
                }

                // Gathers the guide geometry of every control point into one list.
                var cpDS = envAlignment.Structure.ControlPoints
                    .SelectMany(cp => cp.Guides)
                    .Cast<GeometryObject>()
                    .ToList();

                // The shape's geometry is replaced in a single call, so guides that no longer
                // exist disappear.
                if (guideLinesControlPointsDS != null)
                    TriangleMeshCache.SetShape(guideLinesControlPointsDS, cpDS);
            }
            catch (Exception)
            {
                // ignored
            }

            if (t.HasStarted()) t.Commit();
        }


        #endregion TestMethods
    }
}
