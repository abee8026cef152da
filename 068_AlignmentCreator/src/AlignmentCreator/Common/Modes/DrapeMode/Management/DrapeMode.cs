/*
 * Runs an interactive drape session: the user picks topography elements, and each one is
 * highlighted through view graphic overrides. Picking an element again unselects it and restores
 * its saved overrides. When the pick is cancelled programmatically, the current Operation decides
 * what happens: the originals are shown again, a drape preview is built from the topography
 * meshes, or the drape is applied and control returns to EditMode. All model changes run inside
 * one transaction group that is rolled back at the end, and the view state is saved before the
 * rollback and restored after it. A failure-processing handler stays subscribed for the whole
 * session.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.MVVM.Views.UserControls.Panels;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.ViewsProcessing;
using AlignmentCreator.Extensions;

namespace AlignmentCreator.Common.Modes.DrapeMode.Management
{
    /// <summary>
    /// Implements IAlignmentMode without gizmo arrows, vertex handles or an alignment of its own,
    /// and delegates the drape geometry to DrapePreview.
    /// </summary>
    public class DrapeMode : IAlignmentMode
    {
        #region Private Fields

        private Document
            doc;

        private UIDocument uiDocument;

        private DrapePreview helpLine;

        private DrapeModePanel drapeModePanel;

        private DrapeModeSelectedPanel drapeModeSelectedPanel;

        private EditMode.Management.EditMode editMode;

        /// <summary>
        /// Both values are passed unchanged to DrapePreview when a preview or the final help line
        /// is built; value backs SimplifyValue and starts at 1.0.
        /// </summary>
        private double
            heightOffset = 0.0,
            value = 1.0;

        #endregion

        #region Public Fields


        /// <summary>
        /// Checked after a programmatic cancel to choose the action. Start sets it to None whenever
        /// a selection exists and back to Selection after the originals are restored.
        /// </summary>
        public DrapeModeOperation Operation = DrapeModeOperation.Selection;

        public bool ThereAreChanges = false;
        #endregion

        #region Constructors

        /// <summary>
        /// The UIDocument, both panels and the DrapePreview are all built on the same document, and
        /// DrapePreview shares the editMode instance passed here.
        /// </summary>
        public DrapeMode(Document doc, EditMode.Management.EditMode editMode)
        {
            this.doc = doc;
            uiDocument = new UIDocument(doc);
            drapeModePanel = new DrapeModePanel();
            drapeModeSelectedPanel = new DrapeModeSelectedPanel(doc, this);
            this.editMode = editMode;
            helpLine = new DrapePreview(doc, editMode);
        }


        #endregion

        #region IAlignmentMode Implementation

        public GizmoArrows GetGizmoArrows() => null;

        public VertexHandles GetVertexHandles() => null;

        public EnvAlignment GetEnvAlignment() => null;

        public UIAlignmentModes GetUIModeDefinition()
        {
            return UIAlignmentModes.DrapeMode;
        }

        public void SetUIPanel()
        {
            UIControlHandler.ViewModel.SetModePanel(drapeModePanel, false);
        }

        public void SetUIPanel(UserControl userControl)
        {
            UIControlHandler.ViewModel.SetModePanel(userControl, false);
        }

        #endregion

        #region Public Properties

        public double HeightOffset
        {
            get => heightOffset;
            set
            {
                heightOffset = value;
            }
        }

        /// <summary>
        /// Exposes the field named value, which is why the setter must write this.value to avoid
        /// assigning the setter's own parameter.
        /// </summary>
        public double SimplifyValue
        {
            get => value;
            set
            {
                this.value = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Выполняет алгоритм накладывания триангуляционной поверхности на поверхности выбранных семейств
        /// </summary>
        public void Start()
    {
        // Clears the flag before the loop, so a flag left over from an earlier session is not read
        // as a programmatic cancel.
        UIControlHandler.EscSentProgrammatically = false;
            // Подписываемся на событие обработки ошибок
            doc.Application.FailuresProcessing += FailureEventHandlers.OnFailuresProcessing;
            try
            {
                // Every transaction made during the session, including highlights and preview
                // shapes, belongs to this group and is undone by the RollBack after the loop.
                using (TransactionGroup trg = new TransactionGroup(this.doc))
                {
                    trg.Start(StringTable.Get(-1649592004));
                    // Обновляем поверхность выравнивания при вызове режима DrapeMode
                    UpdateSketchOfAlignment();

                    // Создаём список
                    List<Element> selectedElements = new List<Element>();
                    while (true)
                    {
                        // Each pass re-applies the highlight to every selected element.
                        // ShowSelectedObject records an original override only once per element,
                        // so repeated passes do not overwrite it.
                        if (selectedElements.Any())
                        {
                            selectedElements.ForEach(ShowSelectedObject);
                            Operation = DrapeModeOperation.None;
                            drapeModeSelectedPanel.previewButton.IsEnabled = true;
                            SetUIPanel(drapeModeSelectedPanel);
                        }
                        else
                            SetUIPanel(drapeModePanel);
                        try
                        {
                            // Выбираем элемент
                            uiDocument?.SetGraphicalView();
                            // PickObject blocks until the user picks an element that passes
                            // TopographyFilter, or throws OperationCanceledException when the pick
                            // is cancelled.
                            Element selectedElement = doc.GetElement(uiDocument.Selection.PickObject(ObjectType.Element, new
                            SelectionFilters.TopographyFilter(), LocalizationHelper.Translate(StringTable.Get(-1649592020))));

                            // The pick toggles membership. For example, picking A, then B, then A
                            // again leaves only B selected, with A's overrides restored and any
                            // preview removed.
                            if (!selectedElements.Any(a => a.Id == selectedElement.Id))
                            {
                                selectedElements.Add(selectedElement);
                                continue;
                            }
                            RemovePreview();
                            ResetSelectedObject(selectedElement);
                            selectedElements = selectedElements.Where(a => a.Id != selectedElement.Id).ToList();
                            continue;
                        }
                        catch (OperationCanceledException)
                        {
                            // While the window is closing, the method returns at once and skips
                            // the view save and restore at the end of the loop.
                            if (UIControlHandler.IsClosing) return;
                            // A cancel that the code did not send itself comes from the user, so
                            // the session ends and EditMode is requested through the external
                            // event.
                            if (!UIControlHandler.EscSentProgrammatically)
                            {
                                UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
                                AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
                                break;
                            }
                            // Обновляем значение для упрощения полигонов
                            drapeModeSelectedPanel?.UpdateSimplifyValue(drapeModeSelectedPanel.heightSlider.Value);

                            // Если кнопка нажата, но при этом ничего не выбрано,
                            // то мы сохраняем полигон выравнивания, что был изменён
                            // и заканчиваем работу функции.
                            if (!selectedElements.Any())
                            {
                                UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
                                AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
                                break;
                            }

                            // Решение о том, какую операцию стоит выполнить вообще
                            // Показ исходных объектов
                            if (Operation.Equals(DrapeModeOperation.None))
                            {
                                RemovePreview();
                                selectedElements.ForEach(ResetSelectedObject);
                                Operation = DrapeModeOperation.Selection;
                                continue;
                            }

                            // Показ накладывания
                            if (Operation.Equals(DrapeModeOperation.ShowPreview))
                            {
                                // The window is disabled while the preview is built, and any
                                // exception is swallowed so the window is always re-enabled. The
                                // loop continues, and its next pass sets Operation back to None
                                // because elements are still selected.
                                var meshes = GeometryHelpers2.GetTopographyMeshes(selectedElements);
                                if (meshes.Any())
                                {
                                    UIControlHandler.Window.IsEnabled = false;
                                    try
                                    {
                                        helpLine?.CreatePreviewHelpLine(meshes, this.heightOffset, this.value);

                                    }
                                    catch { }
                                    UIControlHandler.Window.IsEnabled = true;
                                }
                                continue;
                            }

                            // Подтверждение накладывания и готов к созданию полигона выравнвания
                            if (Operation.Equals(DrapeModeOperation.ApplyDrape))
                            {
                                var meshes = GeometryHelpers2.GetTopographyMeshes(selectedElements);
                                if (meshes.Any())
                                {
                                    UIControlHandler.Window.IsEnabled = false;
                                    try
                                    {
                                        helpLine?.CreateHelpLine(meshes, this.heightOffset, this.value);
                                    }
                                    catch { }
                                    UIControlHandler.Window.IsEnabled = true;
                                }
                                UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
                                AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
                            }
                            // Every other Operation value also ends the loop.
                            break;
                        }
                        finally
                        {
                            // Resets the flag after every pick attempt, so each cancel is judged
                            // independently.
                            UIControlHandler.EscSentProgrammatically = false;
                        }

                    }

                    // The view is saved before the rollback and restored after it, so the user's
                    // view is kept although all group changes are undone.
                    ViewNavigator viewNavigator = new ViewNavigator();
                    viewNavigator.Save(uiDocument);
                    trg.RollBack();
                    viewNavigator.Restore();
                }
            }
            finally
            {
                // Отписываемся
                doc.Application.FailuresProcessing -= FailureEventHandlers.OnFailuresProcessing;
            }
        }

        /// <summary>
        /// Only clears the programmatic-cancel flag; the loop in Start reacts to the next cancel.
        /// </summary>
        public void Stop()
        {
            UIControlHandler.EscSentProgrammatically = false;
        }


        /// <summary>
        /// Удаление предварительного просмотра
        /// </summary>
        public void RemovePreview()
        {
            // Deletes the preview shape in its own transaction only while the shape exists and is
            // still valid, so repeated calls do nothing.
            if (helpLine?.PreviewShape?.IsValidObject == true)
            {
                using (var transaction = new Transaction(doc))
                {
                    transaction.Start(StringTable.Get(-1649592058));
                    doc?.Delete(new List<ElementId> { helpLine.PreviewShape.Id });
                    transaction.Commit();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Обновление выравнивание при вызове Drape Mode. 
        /// Обновляются активные точки и полигон выравнивания
        /// </summary>
        private void UpdateSketchOfAlignment()
        {
            // Rebuilds EditMode's vertex points, synchronizes its alignment with the model and
            // refreshes the preview shapes, so draping starts from the current sketch.
            editMode?.CreateVertexPoints();
            editMode?.SynchronizationModel(editMode?.GetEnvAlignment(), false, false);

            PreviewShapes.Update(doc, editMode?.GetEnvAlignment(), false);
        }

        /// <summary>
        /// Подсвечивает выбранные объекты
        /// </summary>
        private void ShowSelectedObject(Element element)
        {
            // Starts from the element's current override in the active view when that view is
            // valid, otherwise from default settings. Exceptions are swallowed, so a failed
            // highlight leaves the loop running.
            OverrideGraphicSettings elementGraphicSettings = new OverrideGraphicSettings();

            try
            {
                if (uiDocument?.ActiveGraphicalView?.IsValidObject == true)
                    elementGraphicSettings = uiDocument.ActiveGraphicalView.GetElementOverrides(element.Id);

                // Stores a copy of the original override once per element Id, because the same
                // settings object is changed below and applied as the highlight.
                if (!SelectedObjectGraphics.Any(a => a.Item2.Id == element.Id))
                    SelectedObjectGraphics.Add((new OverrideGraphicSettings(elementGraphicSettings), element));

                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start(StringTable.Get(-1649591961));

                    if (AlignmentSetup.DrawingFillPattern?.IsValidObject == true)
                        elementGraphicSettings.SetSurfaceForegroundPatternId(AlignmentSetup.DrawingFillPattern.Id);
                    elementGraphicSettings.SetSurfaceForegroundPatternColor(AlignmentSetup.BlueColor);
                    // Uses a surface transparency of 75, together with the blue pattern colour and
                    // the optional fill pattern.
                    elementGraphicSettings.SetSurfaceTransparency(TransparencyValue);
                    
                    uiDocument.SetOverrideGraphicsOnOpenedViews(element, elementGraphicSettings, false);
                    transaction.Commit();
                }

            }
            catch { }
        }

        /// <summary>
        /// Перезагружает данные выбранных элементов на первоначальное состояние
        /// </summary>
        private void ResetSelectedObject(Element element)
        {
            // Finds the saved entry whose Element compares equal with ==. When none matches, the
            // default tuple holds nulls and the check below skips the restore.
            var value = SelectedObjectGraphics.FirstOrDefault(a => a.Element == element);
            if (value.Graphics != null && value.Element != null)
            {
                // Get the OverrideGraphicSettings for the element and reset them
                try
                {
                    using (Transaction transaction = new Transaction(doc))
                    {
                        transaction.Start(StringTable.Get(-1649591973));
                        uiDocument.SetOverrideGraphicsOnOpenedViews(
                            element,
                            value.Graphics,
                            false);

                        transaction.Commit();
                    }

                }
                catch { }
                // The entry is removed even if applying the override failed, so a later highlight
                // records a fresh original.
                SelectedObjectGraphics.Remove(value);
            }
        }

        private readonly int TransparencyValue = 75;
        /// <summary>
        /// Holds the override each selected element had before it was highlighted, used by
        /// ResetSelectedObject to restore it.
        /// </summary>
        private readonly List<(OverrideGraphicSettings Graphics, Element Element)> SelectedObjectGraphics = new List<(OverrideGraphicSettings Graphics, Element Element)>();

        #endregion
    }
}
