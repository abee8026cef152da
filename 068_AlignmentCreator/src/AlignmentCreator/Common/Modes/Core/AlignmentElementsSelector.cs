using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Extensions;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using MultiLan;
using WizardPickObjects.MultiPickObject;
using WizardPickObjects.MultiPickObject.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Group = Autodesk.Revit.DB.Group;
using Point = Autodesk.Revit.DB.Point;
using View = Autodesk.Revit.DB.View;

namespace AlignmentCreator.Common.Modes.Core
{
    public class AlignmentElementsSelector
    {
        #region Поля

        /// <summary>
        /// Document the selection is made in; picked ids are resolved against it.
        /// </summary>
        private Document doc;
        private UIDocument uidoc;
        /// <summary>
        /// When null, GetSelectedElements returns an empty list at once and every Is* check returns
        /// false.
        /// </summary>
        private AlignmentCreator.Common.Modes.EditMode.Management.EditMode editMode;

        private List<Element> selectedElements = new List<Element>();

        /// <summary>
        /// GizmoArrow на случай, когда он выбирается
        /// </summary>
        public DirectShape GizmoArrow;

        /// <summary>
        /// Узел на случай, когда он выбирается
        /// </summary>
        public DirectShape VertexHandle;

        /// <summary>
        /// Ctrl нажат при выборе
        /// </summary>
        public bool IsCtrlPressed = false;

        /// <summary>
        /// Shift нажат при выборе
        /// </summary>
        public bool IsShiftPressed = false;

        /// <summary>
        /// Тип последнего выбора
        /// </summary>
        public PostAction LastSelectionType = PostAction.PickObjectSelection;

        #endregion

        #region Конструктор

        public AlignmentElementsSelector(Document doc, AlignmentCreator.Common.Modes.EditMode.Management.EditMode editMode)
        {
            this.doc = doc;
            // The UIDocument is built from the same document so the active view and open views can
            // be queried for the cursor position.
            this.uidoc = new UIDocument(doc);
            this.editMode = editMode;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Получить выбранные элементы
        /// </summary>
        public List<IAlignmentElement> GetSelectedElements(
            out XYZ cursorPosition,
            ISelectionFilter pickObjectSelectionFilter,
            ISelectionFilter rectangleSelectionFilter)
        {
            // Stays null when the active view or its UIView is unavailable; callers must handle a
            // null position.
            cursorPosition = null;

            // Вернуть ничего, так как работа с выбором ДО работы с редактором
            if (editMode == null) return new List<IAlignmentElement>();

            // Параметры выбора, для UI выполняемого до запуска основного редактора
            var pickProcessorOptions = new PickProcessorOptions
            {
                PromptPickObject = LocalizationHelper.GetText("AC_pick_message_object"),
                PromptPickRectangle = LocalizationHelper.GetText("AC_pick_message_rectangle"),
                PickObjectSelectionFilter = pickObjectSelectionFilter, // Фильтр выбора одного объекта кликом
                RectangleSelectionFilter = rectangleSelectionFilter, // Фильтр выбора области
                ObjectType = Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, // Тип искомых элементов
                UseLinks = false, // Подключив эту опцию вы будете и иметь доступ к элементам из связей документа Revit. По умолчанию это не возможно и работает механизм прозрачности
                CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                IteratingOverElementsByTab = false, // Итерировать вложенные объекты по клавише Tab
                UsePickObjectToRectangleSwitch = true, // Переключение на рамочное выделение кликом Shift
                RollbackChangesAfterSelection = false // Откатить внесенные изменения
            };

            // Период 1. Пытаемся выбирать как обычно
            WizardPickObjectOptions.SwitchToRectangleSelection = true;
            // The pick processor keeps running across selections (StayActive), so Start returns
            // only when the user ends the picking session.
            var pickProcessor = new PickProcessor(doc, pickProcessorOptions, WizardPickObjects.MultiPickObject.Entities.SelectionMode.Replace);
            pickProcessor.SelectionChanged += PickProcessor_SelectionChanged;
            pickProcessor.Start();
            // The rectangle switch is a static option, reset right after Start returns so that
            // later pickers do not inherit it.
            WizardPickObjectOptions.SwitchToRectangleSelection = false;

            // Сохраняем последний тип выделения
            LastSelectionType = pickProcessor.LastSelectionType;

            // Запоминаем нажатые кнопки
            IsCtrlPressed = InputState.IsControlPressed();
            // Modifier keys are sampled after picking ends, so they reflect the keys held at that
            // moment, not during each click.
            IsShiftPressed = InputState.IsShiftPressed();

            // Выбранные элементы
            selectedElements = pickProcessor.GetSelectedElements().Select(a => doc.GetElement(a)).ToList();

            // Курсор, при условии что вид активен, чтобы работал перевод в координаты C#
            if (uidoc?.ActiveGraphicalView?.IsValidObject ?? false)
            {
                // The screen-to-model conversion needs the UIView of the active graphical view,
                // found by matching its ViewId among the open views.
                UIView activeView = uidoc?.GetOpenUIViews()?.FirstOrDefault(a => a.ViewId.Equals(uidoc.ActiveGraphicalView.Id));
                if (activeView?.IsValidObject ?? false)
                {
                    // Cursor.Position is read after the picker has closed, so the point is where
                    // the cursor is now, not necessarily where the last click happened.
                    cursorPosition = PointCloudAnalyzer.Model.CoordinationUtils.TransformToRevitPoint(doc, activeView, Cursor.Position.ToPoint());
                }
            }

            // Логика для выбора кликом
            if (
                // При условии выбора кликом
                selectedElements.Count.Equals(1) &&
                // Элемент является элементом GizmoArrow или Handle
                IsGizmoArrowOrVertexHandle(selectedElements.First())
            )
            {
                // Gizmo стрелочка
                if (IsGizmoArrow(selectedElements.First()))
                {
                    // A single picked gizmo arrow or handle is stored apart and the selection
                    // cleared, so the caller receives an empty list and acts on GizmoArrow or
                    // VertexHandle instead.
                    GizmoArrow = (DirectShape)selectedElements.First();
                    VertexHandle = null;
                    selectedElements = new List<Element>();
                }
                // Узел
                else if (IsVertexHandle(selectedElements.First()))
                {
                    VertexHandle = (DirectShape)selectedElements.First();
                    GizmoArrow = null;
                    selectedElements = new List<Element>();
                }
            }
            // Иначе сброс, так как работа с пересборными элементами выбора
            else
            {
                // With zero or several picked elements, or a single ordinary one, both handle
                // fields are cleared so stale handles from an earlier call are not reused.
                GizmoArrow = null;
                VertexHandle = null;
            }

            var currentEnvAlignment = editMode?.GetEnvAlignment();
            var removedGizmoArrowOrVertexHandleElements = new List<IAlignmentElement>();
            foreach (var selectedElement in selectedElements)
            {
                // Если не gizmo стрелка или узел
                if (!IsGizmoArrowOrVertexHandle(selectedElement))
                {
                    // Control points are tried first, then profile vertex points; matching is by
                    // element id, and entries without an element are skipped.
                    IAlignmentElement envAlignmentElement =
                        // Попытаться вернуть управляющую точку
                        (IAlignmentElement)currentEnvAlignment?.Structure?.ControlPoints
                            .Where(a => a.Element != null)
                            .FirstOrDefault(a => a.Element.Id.Equals(selectedElement.Id)) ??
                        // Попытаться вернуть точку вертикального алиемента
                        currentEnvAlignment?.Structure?.GetAllVertexPoints()
                            .Where(a => a.Element != null)
                            .FirstOrDefault(a => a.Element.Id.Equals(selectedElement.Id));

                    // Проверка является ли элемент альбом сегментом
                    if (envAlignmentElement == null)
                    {
                        // Проверка, находится ли часть сегмента альбома Линии по его группам
                        List<Guid> idGuidList = selectedElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsValueString()
                            ?.Split(';').Select(s => Guid.TryParse(s, out Guid g) ? (Guid?)g : null)
                            .Where(g => g.HasValue).Select(g => g.Value).ToList();
                        // Empty when the element has no comments value or the value cannot be
                        // parsed; a non-Guid entry is skipped.
                        if (idGuidList?.Any() ?? false)
                        {
                            // A segment matches when its element UniqueId is among the Guids
                            // stored in the picked element's comments; this can still be null and
                            // is added anyway.
                            envAlignmentElement = currentEnvAlignment?.Structure?.Segments
                                .Where(a => a.Element != null)
                                .FirstOrDefault(a => idGuidList.Any(guid => guid.ToString().Equals(a.Element.UniqueId)));
                            removedGizmoArrowOrVertexHandleElements.Add(envAlignmentElement);
                        }
                    }
                    else
                    {
                        removedGizmoArrowOrVertexHandleElements.Add(envAlignmentElement);
                    }
                }
            }

            // Nulls from unmatched segment lookups are dropped here, so the result only holds
            // resolved alignment elements.
            return removedGizmoArrowOrVertexHandleElements.Where(a => a != null).ToList();
        }

        /// <summary>
        /// Обновить данные выбранных элементов при изменении выбора
        /// </summary>
        private void PickProcessor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs on every selection change while the picker is open, so overlay data follows the
            // selection live.
            editMode?.OverlayController?.UpdateSelectedElementsData(); 
        }

        /// <summary>
        /// IsSegment
        /// </summary>
        public bool IsSegment(Element element)
        {
            // Name comparison is exact and case-sensitive, unlike the gizmo and handle checks
            // below.
            return element?.Name.Equals(AlignmentSetup.StatusTextSecondary) ?? false;
        }

        /// <summary>
        /// IsGizmoArrowOrVertexHandle
        /// </summary>
        public bool IsGizmoArrowOrVertexHandle(Element element)
        {
            return IsGizmoArrow(element) || IsVertexHandle(element);
        }

        /// <summary>
        /// IsGizmoArrow
        /// </summary>
        public bool IsGizmoArrow(Element element)
        {
            var gizmoArrows = editMode?.GetGizmoArrows();
            if (gizmoArrows == null) return false;
            // Returns false whenever the edit mode has no gizmo arrows, regardless of the element.
            return IsTopGizmoArrow(element) || IsFrontGizmoArrow(element) || IsRightGizmoArrow(element);
        }

        /// <summary>
        /// TopGizmoArrow
        /// </summary>
        public bool IsTopGizmoArrow(Element element)
        {
            var gizmoArrows = editMode?.GetGizmoArrows();
            if (gizmoArrows == null) return false;
            // Name comparison ignores case; element must not be null because Name is read
            // directly.
            return element.Name.ToLower().Equals(gizmoArrows.GizmoTopArrowName.ToLower());
        }

        /// <summary>
        /// FrontGizmoArrow
        /// </summary>
        public bool IsFrontGizmoArrow(Element element)
        {
            var gizmoArrows = editMode?.GetGizmoArrows();
            if (gizmoArrows == null) return false;
            return element.Name.ToLower().Equals(gizmoArrows.GizmoFrontArrowName.ToLower());
        }

        /// <summary>
        /// RightGizmoArrow
        /// </summary>
        public bool IsRightGizmoArrow(Element element)
        {
            var gizmoArrows = editMode?.GetGizmoArrows();
            if (gizmoArrows == null) return false;
            return element.Name.ToLower().Equals(gizmoArrows.GizmoRightArrowName.ToLower());
        }

        /// <summary>
        /// VertexHandle
        /// </summary>
        public bool IsVertexHandle(Element element)
        {
            var vertexHandles = editMode?.GetVertexHandles();
            if (vertexHandles == null) return false;
            // Handles are recognised only by name, so any element sharing VertexPointHandleName
            // counts as a handle.
            return element.Name.ToLower().Equals(vertexHandles.VertexPointHandleName.ToLower());
        }

        #endregion
    }
}
