/*
 * Runs a selection step that shows the active alignment temporarily and keeps the user picking
 * elements in the active view until a programmatic Escape ends it. Start shows the mode's panel
 * and opens a transaction group. Inside it, Start hides the alignment element, clears edit-mode
 * geometry, repaints and preselects the alignment, then loops on PickObject with a view filter.
 * Afterwards it rolls the whole group back so those document changes do not persist, and puts the
 * saved view back. The edit mode passed in is shared: its direct shapes are deleted here and its
 * panel's menus are hidden. The gizmo, handle and alignment getters all return null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Base;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.Modes.EditMode.UI;
using AlignmentCreator.Common.Modes.EditMode.UI.Panels;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Extensions;
using Autodesk.Revit.ApplicationServices;
using AlignmentCreator.MVVM.Views.UserControls.Panels;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.ViewsProcessing;

namespace AlignmentCreator.Common.Modes.SelectionMode
{
    public class SelectionMode : IAlignmentMode
    {
        #region Private Properties
        Document doc;
        UIDocument uiDoc;
        SelectionModePanel SelectionModePanel;
        RenderingServer selectionModeFilter;
        /// <summary>
        /// Shared with other modes; its direct-shape fields are what RemoveEditModeEntities
        /// deletes.
        /// </summary>
        EditMode.Management.EditMode editMode;
        #endregion

        #region Constructor
        public SelectionMode
            (
                Document doc,
                EditMode.Management.EditMode editMode
            )
        {
            this.doc = doc;
            this.uiDoc = new UIDocument(doc);
            this.editMode = editMode;
            // The panel is built once here and reused by every later Start.
            this.SelectionModePanel = new SelectionModePanel(this);
        }
        #endregion

        public GizmoArrows GetGizmoArrows()
        {
            return null;
        }

        public VertexHandles GetVertexHandles()
        {
            return null;
        }

        public EnvAlignment GetEnvAlignment()
        {
            return null;
        }

        public UIAlignmentModes GetUIModeDefinition()
        {
            return UIAlignmentModes.SelectionMode;
        }

        public void SetUIPanel(UserControl panel)
        {
            // With no view model yet, the null-conditional call makes this a no-op.
            UIControlHandler.ViewModel?.SetModePanel(panel, false);
        }

        #region Public Methods
        public void Start()
        {
            // Returning before any subscription or transaction means a closing window leaves the
            // document untouched.
            if (UIControlHandler.IsClosing)
                return;

            editMode?._editModePanel?.HideButtonContextMenus();
            SetUIPanel(SelectionModePanel);

            // Subscribed only for the duration of Start; the matching unsubscribe follows the
            // using block.
            doc.Application.FailuresProcessing += FailureHandling.ProcessFailures;

            using (TransactionGroup tGroup = new TransactionGroup(doc))
            {
                tGroup.IsFailureHandlingForcedModal = false;
                tGroup.Start("Select alignment curve");

                AlignmentFlags.ShowEnvAlignment(doc, AlignmentStatesManager.ActiveState?.EnvAlignment, false);

                // When the alignment element still exists it is hidden on the opened views; when
                // it is missing or no longer valid, the panel shows the pending message instead of
                // a name.
                if (AlignmentStatesManager.ActiveState?.EnvAlignment?.Instance is not null && AlignmentFactory.Element(AlignmentStatesManager.ActiveState?.EnvAlignment?.Instance)?.IsValidObject == true)
                {
                    uiDoc?.HideElementsOnOpenedViews(new List<Element>() { AlignmentFactory.Element(AlignmentStatesManager.ActiveState?.EnvAlignment?.Instance) });
                }
                else
                {
                    SelectionModePanel.alignmentNameTextBlock.Text = AlignmentSetup.PendingMessage;
                }
                // The group has no open transaction here, so the document is not modifiable and
                // RemoveEditModeEntities opens and commits its own; the rollback below still
                // undoes it.
                RemoveEditModeEntities();

                //Clear the scene first

                editMode?.RemoveEditModeElements(null);

                //Repaint alignment
                var colored = AlignmentStatesManager.ActiveState?.EnvAlignment?.CreateColoredPresentationCurves(doc);

                // Preselection can throw; any exception is swallowed and the mode continues
                // without a preselected element.
                if (uiDoc?.IsValidObject == true &&
                AlignmentStatesManager.ActiveState?.EnvAlignment?.Instance is not null &&
                AlignmentFactory.Element(AlignmentStatesManager.ActiveState.EnvAlignment.Instance)?.IsValidObject == true)
                {
                    try
                    {
                        uiDoc?.Selection?.SetElementIds(new List<ElementId>() { AlignmentFactory.Element(AlignmentStatesManager.ActiveState.EnvAlignment.Instance).Id});
                    }
                    catch { }
                }
                
                // The ActiveViewFilter wraps this object and, as the selection filter given to
                // PickObject, decides which elements can be picked.
                selectionModeFilter = new RenderingServer(doc, false);

                // Only EscSentProgrammatically becoming true ends the loop; a user Escape makes
                // PickObject throw, a pick makes it return, and in both cases the loop simply
                // prompts again.
                UIControlHandler.EscSentProgrammatically = false;
                while (!UIControlHandler.EscSentProgrammatically)
                {
                    if (UIControlHandler.IsClosing)
                        return;

                    try
                    {
                        uiDoc?.SetGraphicalView();
                        uiDoc.Selection.PickObject(ObjectType.Element, new SelectionFilters.ActiveViewFilter(selectionModeFilter), Localizer.GetLocalizedText("Select the curve"));
                    }
                    catch { }
                }
                UIControlHandler.EscSentProgrammatically = false;

                // The view state is captured before the rollback and restored after it, so the
                // view as it stands when picking ends is put back once the group's changes are
                // undone.
                ViewNavigator viewNavigator = new ViewNavigator();
                viewNavigator.Save(uiDoc);

                // Rolling back undoes every transaction committed inside the group, such as the
                // edit-mode deletions, returning the document to its state before the group
                // started.
                tGroup.RollBack();

                viewNavigator.Restore();
            }
            doc.Application.FailuresProcessing -= FailureHandling.ProcessFailures;
        }

        public void Stop()
        {
            // Only clears the escape flag; Start itself resets the flag before and after its loop.
            UIControlHandler.EscSentProgrammatically = false;
        }

        public void RemoveEditModeEntities()
        {
            // A transaction is opened only when the caller has none; inside a caller's open
            // transaction the deletions join it and committing is left to the caller.
            Transaction transaction = new Transaction(doc);
            if (!doc.IsModifiable)
            {
                transaction.Start("Removing non-existing entities..");
            }

            try
            {
                // Invalid shapes are filtered out before their Id is read; a failure of this batch
                // delete is swallowed so the two single shapes below are still tried.
                doc.Delete(
                    editMode.elementsProcessingDirectShapes.Where(x => x?.IsValidObject == true)
                    .Select(y => y.Id)
                    .ToList()
                    );
            }
            catch { }

            if (editMode?.previousEditModeSelectionDirectShape?.IsValidObject == true)
            {
                doc.Delete(new List<ElementId>() { editMode.previousEditModeSelectionDirectShape.Id });
            }

            if (editMode?.editModeSelectionDirectShape?.IsValidObject == true)
            {
                doc.Delete(new List<ElementId>() { editMode.editModeSelectionDirectShape.Id });
            }

            // Commits only what this method started; HasStarted stays false when the caller's
            // transaction was used.
            if (transaction.HasStarted())
            {
                transaction.Commit();
            }
        }
        #endregion
    }
}
