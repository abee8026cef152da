/*
 * Runs the alignment selection mode. Start swaps in the selection panel and opens a
 * TransactionGroup. Inside it, it refreshes and hides the active alignment, clears edit-mode
 * shapes, draws colored presentation curves and preselects the alignment. It then loops on
 * PickObject until EscSentProgrammatically becomes true. When the loop ends the whole group is
 * rolled back, so the hiding, deletions and curves last only while the mode runs. The Get*
 * accessors all return null. RemoveEditModeEntities deletes the shapes held by the shared EditMode
 * and works both inside and outside an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.Common.Modes.EditMode.Management;
using Application = Autodesk.Revit.ApplicationServices.Application;
using AlignmentCreator.MVVM.Views.UserControls.Panels;
using AlignmentCreator.Others;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Extensions;
using AlignmentCreator.ViewsProcessing;

namespace AlignmentCreator.Common.Modes.SelectionMode
{
    public class SelectionMode : IAlignmentMode
    {
        private readonly Document doc;
        private readonly UIDocument revitUIDoc;
        private readonly SelectionModePanel selectionModePanel;
        /// <summary>
        /// Created anew on each Start and used only by the ViewZoomFilter passed to PickObject.
        /// </summary>
        private DirectContextServer2 directContextServer;
        private readonly EditMode.Management.EditMode editMode;

        /// <summary>
        /// Builds a separate UIDocument over the same document for hiding, selection and picking.
        /// editMode may be null: Start only reaches it through null-conditional calls.
        /// </summary>
        public SelectionMode(Document doc, EditMode.Management.EditMode editMode)
        {
            this.doc = doc;

            revitUIDoc = new UIDocument(doc);

            this.editMode = editMode;

            selectionModePanel = new SelectionModePanel(this);
        }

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

        /// <summary>
        /// Does nothing while no view model exists; false is passed as SetModePanel's second
        /// argument.
        /// </summary>
        public void SetUIPanel(UserControl panel)
        {
            UIControlHandler.ViewModel?.SetModePanel(panel, false);
        }
        public void Start()
        {
            if (UIControlHandler.IsClosing)
                return;

            editMode?._editModePanel?.HideButtonContextMenus();

            SetUIPanel(selectionModePanel);

            Application app = doc.Application;

            // Subscribed for the whole run of Start and removed only after the group has been
            // disposed.
            app.FailuresProcessing += FailureEventHandlers.OnFailuresProcessing;

            TransactionGroup trans = new (doc)
            {
                IsFailureHandlingForcedModal = false
            };

            try
            {
                trans.Start("CC");

                // Refresh current alignment (useful when switching from Edit Mode to Selection Mode)
                PreviewShapes.Update(doc, AlignmentStatesManager.ActiveState?.EnvAlignment, false);

                // True only when the active state has an instance and AlignmentFactory resolves it
                // to a valid element. Otherwise nothing is hidden and the panel shows the pending
                // message.
                bool envAlignment = AlignmentStatesManager.ActiveState?.EnvAlignment?.Instance is object alignmentInstance && AlignmentFactory.Element(alignmentInstance)?.IsValidObject == true;
                if (envAlignment)
                {
                    // Hide current alignment
                    UIDocument uiDoc = revitUIDoc;
                    if (uiDoc != null)
                    {
                        List<Element> activeElements = new()
                        {
                            AlignmentStatesManager.ActiveState?.EnvAlignment?.Instance is object hiddenInstance ? AlignmentFactory.Element(hiddenInstance) : null
                        };

                        // Hidden inside the group, so the rollback at the end of Start shows the
                        // element again.
                        uiDoc.HideElementsOnOpenedViews(activeElements);
                    }
                }
                else
                {
                    selectionModePanel.alignmentNameTextBlock.Text = AlignmentSetup.PendingMessage;
                }

                // Remove edit mode entities
                RemoveEditModeEntities();

                editMode?.RemoveEditModeElements(null);

                // ShowAlignments
                var createdAlignmentsPresentation = (AlignmentStatesManager.ActiveState?.EnvAlignment)?.CreateColoredPresentationCurves(doc);

                // Preselects the alignment only when both the UI document and the element are
                // still valid. A failing SetElementIds call is ignored.
                if (revitUIDoc?.IsValidObject == true && AlignmentStatesManager.ActiveState?.EnvAlignment?.Instance is object selectedInstance && AlignmentFactory.Element(selectedInstance)?.IsValidObject == true)
                {
                    try
                    {
                        revitUIDoc?.Selection.SetElementIds(new List<ElementId>() { AlignmentFactory.Element(AlignmentStatesManager.ActiveState.EnvAlignment.Instance).Id });
                    }
                    catch { }
                } 

                directContextServer = new DirectContextServer2(doc, false);

                // Graphical entity picking
                UIControlHandler.EscSentProgrammatically = false;

                // Picks repeat until EscSentProgrammatically is set to true elsewhere. Every
                // exception from PickObject is swallowed and the prompt is reissued, including the
                // one Revit throws when the user cancels. If IsClosing is true, Start returns at
                // once and the finally block still disposes the group.
                while (!UIControlHandler.EscSentProgrammatically)
                {
                    if (UIControlHandler.IsClosing)
                        return;

                    try
                    {
                        UIDocument uiDoc = revitUIDoc;
                        uiDoc?.SetGraphicalView();

                        revitUIDoc.Selection.PickObject(ObjectType.Element, new SelectionFilters.ViewZoomFilter(directContextServer), LocalizationHelper.Translate("Please select an alignment curve"));
                    }
                    catch { }
                }

                UIControlHandler.EscSentProgrammatically = false;

                // The view is captured before RollBack undoes the hiding, deletions and
                // presentation curves, and is put back right after it.
                ViewNavigator viewNavigator = new ();
                viewNavigator.Save(revitUIDoc);

                trans.RollBack();
                
                viewNavigator.Restore();
            }
            finally
            {
                trans?.Dispose();
            }

            app.FailuresProcessing -= FailureEventHandlers.OnFailuresProcessing;
        }

        public void Stop()
        {
            UIControlHandler.EscSentProgrammatically = false;
        }

        /// <summary>
        /// Deletes every valid segment shape and both guide-line shapes held by EditMode. A
        /// Transaction is started only when the document is not modifiable, as inside Start's
        /// TransactionGroup, and is committed only if it was started here. When called within an
        /// open transaction, the deletions join that transaction instead.
        /// </summary>
        public void RemoveEditModeEntities()
        {
            Transaction trans = new (doc);

            if (!doc.IsModifiable)
                trans.Start("Remove EditMode entitites in Selection Mode");

            try
            {
                // Null and invalid shapes are filtered out before deleting. Any exception from the
                // query or from Delete is swallowed, including the one raised when editMode is
                // null.
                var elements = editMode.SegmentShapes.Where(element => element?.IsValidObject == true).Select(element => element.Id);
                doc.Delete(elements.ToList());
            } 
            catch {}

            if (editMode?.GuideLineFirstShape?.IsValidObject == true)
                doc.Delete(new List<ElementId>() { editMode.GuideLineFirstShape.Id });

            if (editMode?.GuideLineSecondShape?.IsValidObject == true)
                doc.Delete(new List<ElementId>() { editMode.GuideLineSecondShape.Id });

            if (trans.HasStarted())
                trans.Commit();
        }
    }
}
