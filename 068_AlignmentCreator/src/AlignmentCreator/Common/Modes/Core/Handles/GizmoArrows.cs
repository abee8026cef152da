/*
 * Maintains three coloured arrow handles as DirectShape elements in the Revit document, blue along
 * Z, red along X and green along Y, placed above an edited point or the centre of a
 * multi-selection. Update either rebuilds each arrow's geometry with the Create…GizmoArrow
 * builders, recreating any DirectShape that is missing or no longer valid, or, in mouse-move mode,
 * hands off to MoveArrows, which only translates the existing elements. NewPosition holds where
 * the arrows were last drawn or moved to, and each MoveArrows call moves them by the difference
 * from it. Every writing method opens a transaction only when the document is not already
 * modifiable and commits only one it started, so it works inside or outside a caller's
 * transaction.
 */
using PointCloudAnalyzer.Extensions;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Geometry;
using AlignmentCreator.Geometry.GeometryCreation;
using AlignmentCreator.Others.MinimumBoundingBox;
using AlignmentCreator.Extensions;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.Common.Modes.Core.Handles
{
    /// <summary>
    /// Created once per document; the DirectShape fields outlive single Update calls and are reused
    /// until they become invalid.
    /// </summary>
    public class GizmoArrows
    {
        #region Private Fields

        /// <summary>
        /// The UIDocument is needed only to read the active graphical view's direction, which
        /// decides which arrows get geometry.
        /// </summary>
        private Document Doc;
        private UIDocument UIDoc;

        /// <summary>
        /// Handles to the three arrow elements; null until the first full Update, and replaced
        /// there whenever the element is no longer valid.
        /// </summary>
        private DirectShape ArrowBlueDS = null;
        private DirectShape ArrowRedDS = null;
        private DirectShape ArrowGreenDS = null;

        #endregion

        #region Public Properties

        /// <summary>
        /// Refreshed only by a full Update; MoveArrows, IsValid and Delete work from this list, not
        /// from the three fields.
        /// </summary>
        public List<DirectShape> Arrows = [];

        /// <summary>
        /// Last position the arrows were drawn at or moved to; starts at the origin and is the
        /// reference point from which MoveArrows computes its offset.
        /// </summary>
        XYZ NewPosition = new();

        /// <summary>
        /// All four sizes are multiples of the sphere radius, so the whole gizmo scales with it;
        /// segments are lifted by 1 radius instead of 2.5.
        /// </summary>
        double arrowLength = 6;  // Длина прямоугольного параллелепипеда
        double arrowNarrow = 0.1;  // Ширина (10% от радиуса)
        double gizmoHeight = 2.5;
        double gizmoSegmentHeight = 1;

        #endregion

        #region Gizmo Names

        /// <summary>
        /// Names written onto the DirectShape elements when they are created, taken from the
        /// element-type enum values.
        /// </summary>
        public string GizmoRightArrowName = RoadAlignmentElementType.GizmoRightArrow.ToString();
        public string GizmoFrontArrowName = RoadAlignmentElementType.GizmoFrontArrow.ToString();
        public string GizmoTopArrowName = RoadAlignmentElementType.GizmoTopArrow.ToString();

        #endregion

        #region Base Colors

        Color ColorBlue = new(0, 0, 255);
        Color ColorRed = new(255, 0, 0);
        Color ColorGreen = new(0, 255, 0);

        #endregion


        /// <summary>
        /// Builds no geometry; nothing appears in the model until Update runs.
        /// </summary>
        public GizmoArrows(Document doc)
        {
            Doc = doc;
            UIDoc = new UIDocument(doc);
        }

        // Создаём гизмо для Z

        public List<GeometryObject> CreateTopGizmoArrow(XYZ point, double sphereRadius, bool isSegment)
        {
            // Example with sphereRadius 0.4 and isSegment false: the base is lifted by 0.4 × 2.5 =
            // 1.0 in Z, the shaft is 0.4 × 6 = 2.4 long and 0.4 × 0.1 = 0.04 wide.
            double gizmoHeightToBaseUse = isSegment ? gizmoSegmentHeight : gizmoHeight;

            // Поднимаем гизмо в воздух
            point = point.Flat(point.Z + (sphereRadius * gizmoHeightToBaseUse));

            // Исходные параметры
            double arrowLengthOrigin = sphereRadius * arrowLength;
            // The width is clamped to ShortCurveTolerance so a very small radius cannot give a
            // shaft too thin for Revit to build.
            double arrowNarrowOrigin = sphereRadius * arrowNarrow;

            // Минимизируем толщину гизмо
            arrowNarrowOrigin = arrowNarrowOrigin < GeometrySettings.ShortCurveTolerance ? GeometrySettings.ShortCurveTolerance : arrowNarrowOrigin;

            // Создаём два обелиска
            Solid arrow1 = ShapeCreator.CreateExtrusion(point, arrowNarrowOrigin, arrowLengthOrigin, ColorBlue);
            // The cone starts at the top of the shaft, with size arguments of four radii and one
            // radius; a builder that returns null is dropped from the result by the filter below.
            Solid arrow2 = ShapeCreator.CreateConus(point + arrowLengthOrigin * XYZ.BasisZ, sphereRadius * 4,
                sphereRadius, ColorBlue);

            // Объединяем
            var allGeometry = new List<GeometryObject>() { (GeometryObject)arrow1, (GeometryObject)arrow2 }.Where(x => x != null).ToList();

            // Выводим
            return allGeometry;
        }

        /// <summary>
        /// Builds the red arrow from the same shaft-and-cone geometry as the top arrow, turned to X
        /// and at the same lift and size.
        /// </summary>
        public List<GeometryObject> CreateRightGizmoArrow(XYZ point, double sphereRadius, bool isSegment)
        {
            // The geometry is first built pointing up Z, exactly as in the top arrow, and only
            // then rotated.
            double gizmoHeightToBaseUse = isSegment ? gizmoSegmentHeight : gizmoHeight;

            // Поднимаем гизмо в воздух
            point = point.Flat(point.Z + (sphereRadius * gizmoHeightToBaseUse));

            // Исходные параметры
            double arrowLengthOrigin = sphereRadius * arrowLength;
            double arrowNarrowOrigin = sphereRadius * arrowNarrow;

            // Минимизируем толщину гизмо
            arrowNarrowOrigin = arrowNarrowOrigin < GeometrySettings.ShortCurveTolerance ? GeometrySettings.ShortCurveTolerance : arrowNarrowOrigin;

            // Создаём два обелиска
            Solid arrow1 = ShapeCreator.CreateExtrusion(point, arrowNarrowOrigin, arrowLengthOrigin, ColorRed);
            // Rotating +90° about Y at the lifted base point turns the +Z shaft into +X, keeping
            // the base where it is.
            Solid arrow2 = ShapeCreator.CreateConus(point + arrowLengthOrigin * XYZ.BasisZ, sphereRadius * 4,
                sphereRadius, ColorRed);

            // Объединяем
            var allGeometry = new List<GeometryObject>() { (GeometryObject)arrow1 ,(GeometryObject)arrow2}
            .Select(x => x is Solid s ? SolidUtils.CreateTransformed(s, Transform.CreateRotationAtPoint(XYZ.BasisY, System.Math.PI / 2, point)) : null).Cast<GeometryObject>().ToList();

            // Выводим
            return allGeometry;
        }

        /// <summary>
        /// Builds the green arrow from the same shaft-and-cone geometry as the top arrow, turned to Y
        /// and at the same lift and size.
        /// </summary>
        public List<GeometryObject> CreateFrontGizmoArrow(XYZ point, double sphereRadius, bool isSegment)
        {
            // Same lift, shaft and cone as the top arrow, built along Z before the rotation below.
            double gizmoHeightToBaseUse = isSegment ? gizmoSegmentHeight : gizmoHeight;

            // Поднимаем гизмо в воздух
            point = point.Flat(point.Z + (sphereRadius * gizmoHeightToBaseUse));

            // Исходные параметры
            double arrowLengthOrigin = sphereRadius * arrowLength;
            double arrowNarrowOrigin = sphereRadius * arrowNarrow;

            // Минимизируем толщину гизмо
            arrowNarrowOrigin = arrowNarrowOrigin < GeometrySettings.ShortCurveTolerance ? GeometrySettings.ShortCurveTolerance : arrowNarrowOrigin;

            // Создаём два обелиска
            Solid arrow1 = ShapeCreator.CreateExtrusion(point, arrowNarrowOrigin, arrowLengthOrigin, ColorGreen);
            // Rotating −90° about X at the lifted base point turns the +Z shaft into +Y.
            Solid arrow2 = ShapeCreator.CreateConus(point + arrowLengthOrigin * XYZ.BasisZ, sphereRadius * 4,
                sphereRadius, ColorGreen);

            // Объединяем
            var allGeometry = new List<GeometryObject>() { (GeometryObject)arrow1, (GeometryObject)arrow2 }
            .Select(x => x is Solid s ? SolidUtils.CreateTransformed(s, Transform.CreateRotationAtPoint(XYZ.BasisX, -System.Math.PI / 2, point)) : null).Cast<GeometryObject>().ToList();

            // Выводим
            return allGeometry;
        }

        /// <summary>
        /// Translates the existing arrow elements without rebuilding their shapes, so the cost
        /// stays small during pixel-by-pixel mouse moves.
        /// </summary>
        public void MoveArrows(XYZ newPosition)
        {
            // Проверяем наличие новой позиции
            if (newPosition is null)
            {
                // A null position leaves both the arrows and NewPosition untouched.
                return;
            }

            // Проверяем наличие стрелок
            var allArrows = Arrows.Where(x => x != null);
            // With no arrow elements yet, nothing moves, but NewPosition is still updated below.
            bool hasValidArrows = allArrows.Any();

            if (hasValidArrows)
            {
                // Начинаем транзакцию
                var transaction = new Transaction(Doc);

                // Проверяем транзакционность
                if (!Doc.IsModifiable)
                {
                    // Started only when no transaction is already open; otherwise the move joins
                    // the caller's transaction.
                    transaction.Start(TitleResources.MoveArrows);
                }

                // Высчитываем перемещение
                var delta = newPosition.Subtract(NewPosition);

                // Есть что двигать? Двигаем.
                if (!delta.IsAlmostEqualTo(XYZ.Zero))
                {
                    // Example: last position (1, 2, 0) and new position (1.5, 2, 0) give a delta
                    // of (0.5, 0, 0) applied to every arrow; an almost-zero delta skips the call.
                    ElementTransformUtils.MoveElements(Doc, allArrows.Select(a => a.Id).ToList(), delta);
                }

                // Проверяем, запущена ли транзакция, и завершаем её
                if (transaction.HasStarted())
                {
                    // Committed only when this method started the transaction, leaving a caller's
                    // transaction for the caller to close.
                    transaction.Commit();
                }
            }

            // Обновляем NewPosition
            NewPosition = newPosition;
        }

        /// <summary>
        /// Either hides, moves or fully redraws the arrows, depending on the current sphere radius
        /// and isMouseMove.
        /// </summary>
        public void Update(XYZ position, EditModeController controller,
            List<IAlignmentElement> currentSelectedElements, bool isSegment = false, bool isMouseMove = false)
        {
            // Транзакция для проверки обновления DirectShape
            var transaction = new Transaction(Doc);

            // Скрываем стрелки, если во время перемещения сфера схлопывается
            if (EditMode.Management.EditMode.CurrentRadius < GeometrySettings.ShortCurveTolerance)
            {
                // Проверяем транзакционность
                if (!Doc.IsModifiable)
                {
                    transaction.Start(TitleResources.UpdateGizmoArrows);
                }

                // Arrows are hidden by giving them empty geometry rather than deleting them, so
                // the same elements can be filled again later.
                ArrowBlueDS?.SetShape([]);
                ArrowRedDS?.SetShape([]);
                ArrowGreenDS?.SetShape([]);

                // Проверяем, запущена ли транзакция, и завершаем её
                if (transaction.HasStarted())
                {
                    transaction.Commit();
                }
            }
            else
            {
                bool startedHere = true;

                // For two or more selected elements of one type, the gizmo moves to the centre of
                // the whole multi-selection, whose points come from the controller rather than
                // from the list passed in.
                if (currentSelectedElements.Count > 1 && !currentSelectedElements.IsDifferentTypes())
                {

                    // Height is the midpoint of the lowest and highest Z, for example 3 and 7 give
                    // 5; the midpoint of returned points 0 and 2 of the minimal box becomes the
                    // position; if the calculation throws, the position passed in is kept.
                    try
                    {
                        // Получаем все вершины
                        var allPoints = controller.MultiSelectedElements.Select(e => e.GetPosition()).Where(e => e != null).ToList();

                        // Высчитываем высоту
                        var height = (allPoints.Min(e => e.Z) + allPoints.Max(e => e.Z)) / 2;

                        // Высчитываем минимальную рамку с высотой
                        var boundingBox = MinimalBoundingBox.Calculate(allPoints, height);

                        // Высчитываем центр и присваиваем его гизмо
                        position = boundingBox[0].Add(boundingBox[2]).Multiply(0.5);
                    }
                    catch
                    {
                        // В случае если точки слишком близко -- не возможно вычислить мин. рамку
                    }
                }

                // Обновляем стрелки только если указана новая позиция
                if (position is not null)
                {
                    // Если мышиный режим (попиксельное перемещение), то просто перемещаем стрелки
                    if(isMouseMove)
                    {
                        // MoveArrows runs its own transaction check; the transaction created above
                        // stays unused on this path.
                        MoveArrows(position);
                    }
                    else  // Перерисовываем стрелки целиком
                    {
                        // Проверяем транзакционность
                        if (!Doc.IsModifiable)
                        {
                            // A single transaction covers the rebuild of all three arrows.
                            transaction.Start(TitleResources.UpdateGizmoArrows);
                        }

                        // Each arrow has its own try block, so a failure on one leaves it
                        // unchanged while the others are still rebuilt.
                        try
                        {
                            List<GeometryObject> Arrows3D = [];

                            // When the view looks straight along ±Z, the list stays empty and the
                            // blue arrow gets empty geometry, so it is hidden in that view.
                            bool zMode = !UIDoc.ActiveGraphicalView.ViewDirection.IsAlmostEqualTo(XYZ.BasisZ)
                            & !UIDoc.ActiveGraphicalView.ViewDirection.IsAlmostEqualTo(-XYZ.BasisZ) & startedHere;

                            if (zMode) // в планах или красивых видах
                            {
                                Arrows3D = CreateTopGizmoArrow(position, EditMode.Management.EditMode.CurrentRadius, isSegment);
                            }

                            // Also false while the field is null, so the first full Update creates
                            // the element here.
                            bool isTopDSValid = ((Element)ArrowBlueDS)?.IsValidObject ?? false;

                            // Если был удален, создаём заново по id
                            if (!isTopDSValid)
                            {
                                // The element is created in the built-in category given by this
                                // value, named, and set with SetPresentationType(true) before its
                                // shape is assigned.
                                ArrowBlueDS = DirectShape.CreateElement(Doc, new ElementId((Autodesk.Revit.DB.BuiltInCategory)(-2001012)));
                                ArrowBlueDS.Name = GizmoTopArrowName;
                                ArrowBlueDS?.SetPresentationType(true);
                            }

                            ArrowBlueDS?.SetShape(Arrows3D);
                        }
                        catch
                        {
                        }

                        // Стрелки Y и других ракурсов

                        try
                        {
                            List<GeometryObject> Arrows3D = [];

                            // The red arrow is hidden the same way when the view looks along ±X.
                            bool xMode = !UIDoc.ActiveGraphicalView.ViewDirection.IsAlmostEqualTo(XYZ.BasisX)
                            & !UIDoc.ActiveGraphicalView.ViewDirection.IsAlmostEqualTo(-XYZ.BasisX);

                            if (xMode) // в планах или красивых видах
                            {
                                Arrows3D = CreateRightGizmoArrow(position, EditMode.Management.EditMode.CurrentRadius, isSegment);
                            }

                            bool isTopDSValid = ((Element)ArrowRedDS)?.IsValidObject ?? false;

                            // Если был удален, создаём заново по id
                            if (!isTopDSValid)
                            {
                                // Recreated the same way as the blue arrow, under the right-arrow
                                // name.
                                ArrowRedDS = DirectShape.CreateElement(Doc, new ElementId((Autodesk.Revit.DB.BuiltInCategory)(-2001012)));
                                ArrowRedDS.Name = GizmoRightArrowName;
                                ArrowRedDS?.SetPresentationType(true);
                            }

                            ArrowRedDS?.SetShape(Arrows3D);
                        }
                        catch
                        {
                        }

                        try
                        {
                            List<GeometryObject> Arrows3D = [];

                            // The green arrow is hidden when the view looks along ±Y.
                            bool yMode = !UIDoc.ActiveGraphicalView.ViewDirection.IsAlmostEqualTo(XYZ.BasisY)
                            & !UIDoc.ActiveGraphicalView.ViewDirection.IsAlmostEqualTo(-XYZ.BasisY); 

                            if (yMode) // в планах или красивых видах
                            {
                                Arrows3D = CreateFrontGizmoArrow(position, EditMode.Management.EditMode.CurrentRadius, isSegment);
                            }

                            bool isTopDSValid = ((Element)ArrowGreenDS)?.IsValidObject ?? false;

                            // Если был удален, создаём заново по id
                            if (!isTopDSValid)
                            {
                                // Recreated the same way, under the front-arrow name.
                                ArrowGreenDS = DirectShape.CreateElement(Doc, new ElementId((Autodesk.Revit.DB.BuiltInCategory)(-2001012)));
                                ArrowGreenDS.Name = GizmoFrontArrowName;
                                ArrowGreenDS?.SetPresentationType(true);
                            }

                            ArrowGreenDS?.SetShape(Arrows3D);
                        }
                        catch
                        {
                        }
                        // Rebuilt after all three blocks so MoveArrows and Delete act on the
                        // current elements, including any just recreated.
                        Arrows = [ArrowBlueDS, ArrowRedDS, ArrowGreenDS];
                        // Later mouse moves are measured from this redraw position.
                        NewPosition = position;

                        // Проверяем, запущена ли транзакция, и завершаем её
                        if (transaction.HasStarted())
                        {
                            transaction.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts any non-null element and does not check IsValidObject, so it stays true after
        /// Delete, which only empties the shapes.
        /// </summary>
        public bool IsValid()
        {
            return Arrows.Where(dsObject => dsObject != null).Any();
        }

        /// <summary>
        /// Clears the geometry of each still-valid arrow but keeps the elements and the Arrows
        /// list, so a later Update can fill them again.
        /// </summary>
        public void Delete()
        {
            var arrows = Arrows.Where(x => x is not null && x.IsValidObject);

            if (arrows.Any())
            {
                try
                {
                    var transaction = new Transaction(Doc);

                    // Проверяем транзакционность
                    if (!Doc.IsModifiable)
                    {
                        // As elsewhere, a transaction is opened only when the document is not
                        // already in one.
                        transaction.Start(TitleResources.DeleteGizmoArrows);
                    }

                    foreach (var arrow in arrows)
                    {
                        // Any exception here is swallowed, and the arrows are left as they were up
                        // to the failing step.
                        arrow.SetShape(new List<GeometryObject>());
                    }

                    // Проверяем, запущена ли транзакция, и завершаем её
                    if (transaction.HasStarted())
                    {
                        transaction.Commit();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
