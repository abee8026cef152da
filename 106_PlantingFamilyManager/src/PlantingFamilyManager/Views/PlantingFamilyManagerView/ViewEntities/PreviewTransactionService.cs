/*
 * Manages the preview of planting families and groups inside a shared Revit transaction, keeping
 * its state in ApplicationSettings: the transaction manager, the temporary views and, per view id,
 * the preview elements and symbol ids last placed. Initialize runs first, starting or continuing
 * the transaction and configuring the views; the update methods then replace the previewed
 * elements in the family or groups view and zoom the preview control. Closing goes through
 * CleanAndRollback or CommitAndReconfigure, both of which remove preview elements and temporary
 * views before ending the transaction. The commit path then starts again with Initialize, while
 * family loading, geometry and temp saving are handed to FamilesBL.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    public class PreviewTransactionService
    {
        private readonly Document _doc;
        private readonly MainViewModel _mainViewModel;

        public PreviewTransactionService(Document doc, MainViewModel mainViewModel)
        {
            _doc = doc;
            _mainViewModel = mainViewModel;
        }

        public void Initialize()
        {
            // The transaction is started or continued before the views are configured;
            // CommitAndReconfigure calls this again after each commit.
            ApplicationSettings.TransactionManager.StartOrContinue(_doc);
            InitializeViews();
        }

        public void InitializeViews()
        {
            // The three results are stored in ApplicationSettings so the update and cleanup
            // methods find them.
            var (tempViews, lastPreviewElements, lastPreviewSymbolIds) = ViewManagementBL.ConfigurePreviewViews(_doc);

            ApplicationSettings.TempViews = tempViews;
            ApplicationSettings.LastPreviewElements = lastPreviewElements;
            ApplicationSettings.LastPreviewSymbolIds = lastPreviewSymbolIds;
        }

        public void UpdateElement(EnvPlantingFamilySymbol element)
        {
            var views3DFamilyId = ApplicationSettings.TempViews.View3DFamilyId;

            // Временно собираем SymbolIds для текущего обновления
            var newSymbolIds = new List<ElementId>();

            if (element != null)
            {
                // Prefers the recovery storage's preview symbol id; a missing storage or id falls
                // back to the element's own id. An invalid id, or a null element, leaves the list
                // empty.
                var symbolIdForPreview = element.RecoveryStorage?.SymbolIdForPreview ?? element.Id;
                if (symbolIdForPreview != ElementId.InvalidElementId)
                {
                    newSymbolIds.Add(symbolIdForPreview);
                }
            }

            // The family view id is passed first and the groups view id second; UpdateElements
            // passes them the other way round.
            var newElements = ViewManagementBL.UpdatePreviewElements(_doc, views3DFamilyId, 
                ApplicationSettings.TempViews.View3DGroupsId, 
                ApplicationSettings.LastPreviewElements, 
                ApplicationSettings.LastPreviewSymbolIds, 
                newSymbolIds);

            // The new elements and ids are kept under the family view's id, to be handed back as
            // the previous state on the next call.
            ApplicationSettings.LastPreviewElements[views3DFamilyId] = newElements;
            ApplicationSettings.LastPreviewSymbolIds[views3DFamilyId] = newSymbolIds;
            _mainViewModel.ZoomPreviewControl();
        }

        public void UpdateElements(IEnumerable<EnvTypeRatio> typesOfGroup)
        {
            var views3DGroupsId = ApplicationSettings.TempViews.View3DGroupsId;
            var views3DFamilyId = ApplicationSettings.TempViews.View3DFamilyId;

            var newTypesOfGroup = new Dictionary<ElementId, List<XYZ>>();

            // Null or empty input gives an empty map; otherwise PlantingPointPlanner maps each
            // symbol id to a list of points.
            if (typesOfGroup != null && typesOfGroup.Any())
            {
                newTypesOfGroup = PlantingPointPlanner.PlanPlantingPoints(typesOfGroup, _doc);
            }

            var newElements = ViewManagementBL.UpdatePreviewElements(_doc, views3DGroupsId, 
                views3DFamilyId, 
                ApplicationSettings.LastPreviewElements, 
                newTypesOfGroup);
            // Only elements are tracked for the groups view; no symbol ids are recorded for it.
            ApplicationSettings.LastPreviewElements[views3DGroupsId] = newElements;
            _mainViewModel.ZoomPreviewControl();
        }

        public void UpdateDisplayStyle(EnvViewDisplayStyle style, bool forGroups)
        {
            ViewManagementBL.UpdateViewDisplayStyle(_doc, style, ApplicationSettings.TempViews, forGroups);
        }
        public void UpdateDetailLevel(EnvViewDetailLevel level, bool forGroups)
        {
            ViewManagementBL.UpdateViewDetailLevel(_doc, level, ApplicationSettings.TempViews, forGroups);
        }

        public void CleanAndRollback()
        {
            // Cleanup runs before the rollback, while the transaction is still open.
            CleanupOnClose();
            ApplicationSettings.TransactionManager.Rollback();
        }

        public void CommitAndReconfigure(Action afterCommitAction = null)
        {
            // Order matters: cleanup, commit, the caller's action, then Initialize starts a
            // transaction and rebuilds the views before the view model is told to refresh its
            // preview container.
            CleanupOnClose();
            ApplicationSettings.TransactionManager.Commit();
            afterCommitAction?.Invoke();
            Initialize();
            _mainViewModel.RaiseUpdatePreviewContainer();
        }

        public void CleanupOnClose()
        {
            // Any exception is swallowed, so a failure part-way leaves the later steps undone
            // without notice; the preview control is disposed before its elements and views are
            // deleted.
            try
            {
                _mainViewModel.DisposePreviewControl();
                // Clean up families
                foreach (var elementId in ApplicationSettings.LastPreviewElements.Keys)
                {
                    ViewManagementBL.DeletePreviewElements(_doc, ApplicationSettings.LastPreviewElements[elementId]);
                }
                ApplicationSettings.LastPreviewElements.Clear();

                ViewManagementBL.DeleteTempViews(_doc, ApplicationSettings.TempViews);
            }
            catch (Exception)
            {
            }
        }

        public void UnloadTemporaryFamily(ElementId familySymbolId)
        {
            // A null or invalid id is ignored; Delete3DGeometryFrom2D uses the same guard.
            if (familySymbolId != null && familySymbolId != ElementId.InvalidElementId)
            {
                FamilesBL.UnloadFamilyFromDocument(_doc, familySymbolId);
            }
        }

        public void ReplaceFamilyGeometryFromPreview(EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            if (selectedFamilySymbol != null)
            {
                FamilesBL.ReplaceFamilyGeometryFromPreview(_doc, selectedFamilySymbol);
            }
        }

        public void Delete3DGeometryFrom2D(ElementId id, List<EnvAddedGraphics> addedGraphicsFamilies)
        {
            if (id != null && id != ElementId.InvalidElementId)
            {
                FamilesBL.Delete3DGeometryFrom2DFamilyIfExists(_doc, id, addedGraphicsFamilies);
            }
        }
        public void CreateTemporaryPreviewCopyOfSelectedFamily(EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            if (selectedFamilySymbol != null)
            {
                // Unlike the other FamilesBL calls here, this one is given no document.
                FamilesBL.CreateTemporaryPreviewCopyOfSelectedFamily(selectedFamilySymbol);
            }
        }
        public void SavePreviewToTemp(EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            // Nothing is saved when the symbol or its recovery storage is null.
            if (selectedFamilySymbol?.RecoveryStorage != null)
            {
                FamilesBL.SavePreviewFamilyToTemp(_doc, selectedFamilySymbol);
            }
        }
    }
}
