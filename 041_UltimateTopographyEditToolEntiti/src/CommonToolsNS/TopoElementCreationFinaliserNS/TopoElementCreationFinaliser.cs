/*
 * Finishes a topography edit in Revit by turning prepared reference geometries into final
 * topography surface or toposolid elements. Finalise drops invalid geometries and computes their
 * data. It then runs several inner transactions inside one transaction group: it saves and strips
 * entities from each initial element, applies properties, creates the final element, copies data
 * across and deletes the original. It then saves settings, posts no-points messages and nudges the
 * new elements, and assimilates the group into a single undo step.
 * CheckReferenceGeometriesForExtrapolation is a separate pre-check that asks the user how to treat
 * sketch points lying outside the reference. Both public methods call Initialise first, which sets
 * the application and document that every helper reads.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreationFailedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NoPointsInReferenceSurfaceMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;

#endregion

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementCreationFinaliserNS
{
    internal class TopoElementCreationFinaliser : ITopoElementCreationFinaliser
    {
        private readonly IDataSubstitutorManager _dataSubstitutorManager;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly IViewModelManager _viewModelManager;
        private readonly IInitialSettingsManager _initialSettingsManager;
        private readonly IPropertiesManager _propertiesManager;
        private readonly INoPointsInReferenceSurfaceMessage _noPointsInReferenceSurfaceMessage;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly IFailureProcessorFactory _failureProcessorFactory;
        private readonly ICreationFailedMessage _creationFailedMessage;
        private readonly IFinishTopoCreatorFactory _finishTopoCreatorFactory;
        private readonly ICurrentState _currentState;
        private readonly IExtrapolatePointsMessage _extrapolatePointsMessage;

        /// <summary>
        /// Null until Initialise runs; each public call overwrites both, so helpers always work on
        /// the active document of the latest call.
        /// </summary>
        private Document _doc;
        private UIApplication _uiApp;

        public TopoElementCreationFinaliser(IDataSubstitutorManager dataSubstitutorManager,
            IMainViewModelManager mainViewModelManager, IViewModelManager viewModelManager,
            IInitialSettingsManager initialSettingsManager, IPropertiesManager propertiesManager,
            INoPointsInReferenceSurfaceMessage noPointsInReferenceSurfaceMessage, 
            IUndoRedoManager undoRedoManager, IFailureProcessorFactory failureProcessorFactory, 
            ICreationFailedMessage creationFailedMessage, IFinishTopoCreatorFactory finishTopoCreatorFactory,
            ICurrentState currentState, IExtrapolatePointsMessage extrapolatePointsMessage)
        {
            _dataSubstitutorManager = dataSubstitutorManager;
            _mainViewModelManager = mainViewModelManager;
            _viewModelManager = viewModelManager;
            _initialSettingsManager = initialSettingsManager;
            _propertiesManager = propertiesManager;
            _noPointsInReferenceSurfaceMessage = noPointsInReferenceSurfaceMessage;
            _undoRedoManager = undoRedoManager;
            _failureProcessorFactory = failureProcessorFactory;
            _creationFailedMessage = creationFailedMessage;
            _finishTopoCreatorFactory = finishTopoCreatorFactory;
            _currentState = currentState;
            _extrapolatePointsMessage = extrapolatePointsMessage;
        }

        /// <summary>
        /// Runs every step inside one outer transaction group; if an exception escapes before
        /// Assimilate, disposing the group rolls back all inner transactions.
        /// </summary>
        public void Finalise(UIApplication uiApp, IList<ReferenceGeometry> referenceGeometries)
        {
            Initialise(uiApp);
            // All is also true for an empty list, so an empty input takes this warning path too:
            // the redo stack for the main transaction name is erased, a localised dialog is shown
            // and nothing is created.
            if (referenceGeometries.All(x => x.IsValid() != true))
            {
                _undoRedoManager.EraseRedo(_doc, Common.Data.GetMainTransactionName());
                var message = IoCContainer.ResolveMain<IMultiLangManager>()
                    .GetValue(MultiLangKey.InvalidReferenceGeometries);
                new TaskDialog("Warning") { MainInstruction = message, Id = "InvalidReferenceGeometries" }.Show();
                return;
            }

            // Data is computed, geometries with an empty AllPoints are collected and point-change
            // flags are set, all before any transaction opens.
            var validReferenceGeometries = referenceGeometries.Where(x => x.IsValid()).ToList();
            CalculateData(validReferenceGeometries);
            var typesForMessagePosting = CheckReferenceGeometryIsThereAnyPoints(validReferenceGeometries);
            CheckWereRefPointsWereChanged(validReferenceGeometries);

            // Forced-modal failure handling is switched off before Start, because the group's
            // failure options cannot be changed once it has started.
            using var transGroup = new TransactionGroup(_doc);
            SetModalForceToFalse(transGroup);
            transGroup.Start(Common.Data.GetMainTransactionName());
            var newIds = new List<ElementId>();
            foreach (var referenceGeometry in validReferenceGeometries)
            {
                // Entities are removed from the initial element before the new element is built;
                // in match-reference mode initial properties are not applied.
                SaveEntitiesAndDeleteThemFromElement(referenceGeometry.InitialElementId);
                if (!IsInMatchReferenceMode()) SetProperties(referenceGeometry);
                var finalElemId = GetFinalElementId(referenceGeometry);
                // A failed creation is left out of newIds, but PostFinalActions still runs; its
                // guards skip substitution and deletion, while the reference surface type is still
                // deleted.
                if (!finalElemId.Equals(ElementId.InvalidElementId)) newIds.Add(finalElemId);
                PostFinalActions(finalElemId, referenceGeometry.InitialElementId, referenceGeometry.TopoElemType);
            }

            CommonFinalActions();
            // Posted after all elements are processed, with one post per geometry that had no
            // points.
            if (typesForMessagePosting.Any()) PostNoPointsMessageMulti(typesForMessagePosting);
            // Runs after every creation so each new element is nudged once, inside the same outer
            // group.
            TriggerUpdaters(newIds);
            transGroup.Assimilate();
        }

        /// <summary>
        /// Returns false only when the user picks NotCoverResult.Nothing. It returns true when no
        /// geometry has sketch points outside its reference, or after each affected geometry has
        /// applied the chosen result.
        /// </summary>
        public bool CheckReferenceGeometriesForExtrapolation(UIApplication uiApp,
            IList<ReferenceGeometry> referenceGeometries)
        {
            Initialise(uiApp);
            var dependencies = referenceGeometries
                .Select(x => (reference: x, points: x.CheckAreAnySketchPointsOutsideTheReference()))
                .Where(x => x.points.Any())
                .ToList();
            if (!dependencies.Any()) return true;
            // Only affected geometries with an existing initial element are passed to the dialog;
            // new geometries with InvalidElementId are filtered out of the id list.
            var res = _extrapolatePointsMessage.Show(_currentState.StartMode, _doc, dependencies.Select(x => x.reference.InitialElementId).Where(x => x != ElementId.InvalidElementId).ToList());
            if (res.Equals(NotCoverResult.Nothing)) return false;
            // Each geometry receives the same user choice together with its own outside points.
            foreach (var (reference, points) in dependencies) reference.CheckDoReferencePointsCoverSketch(res, points);
            return true;
        }

        /// <summary>
        /// Writes initial properties to the existing element in its own transaction, before
        /// creation reads it.
        /// </summary>
        private void SetProperties(ReferenceGeometry referenceGeometry)
        {
            using var transaction = new Transaction(_doc);
            transaction.Start("Set Properties");
            _propertiesManager.SetInitialProperties(referenceGeometry.InitialElementId);
            transaction.Commit();
        }

        private bool IsInMatchReferenceMode()
        {
            return _currentState.StartMode.Equals(StartMode.CreateMatchReferenceTopoSurface);
        }

        /// <summary>
        /// The toposolid failure processor is attached for every element, whatever its type.
        /// </summary>
        private void TriggerUpdaters(List<ElementId> newIds)
        {
            using var transaction = new Transaction(_doc);
            _failureProcessorFactory.Get(TopoElemType.Toposolid).Set(transaction);
            transaction.Start("Elevate Polylines");
            foreach (var newId in newIds) FakeMoveOfElement(newId);
            transaction.Commit();
        }

        private void CommonFinalActions()
        {
            using var transaction = new Transaction(_doc);
            transaction.Start("Common Final Actions");
            SaveInitialSettings();
            transaction.Commit();
        }

        private void CheckWereRefPointsWereChanged(IList<ReferenceGeometry> referenceGeometries)
        {
            foreach (var referenceGeometry in referenceGeometries)
                referenceGeometry.CalculateWereReferenceSurfacePointsWereChanged();
        }   
        
        /// <summary>
        /// Erases the redo stack for the main transaction name, then posts messages in a
        /// transaction whose failures are not forced modal. Two geometries of the same type yield
        /// two posts.
        /// </summary>
        private void PostNoPointsMessageMulti(IList<TopoElemType> typesForMessagePosting)
        {
            _undoRedoManager.EraseRedo(_doc, Common.Data.GetMainTransactionName());
            using var transaction = new Transaction(_doc);
            var failOpt = transaction.GetFailureHandlingOptions();
            failOpt.SetForcedModalHandling(false);
            transaction.SetFailureHandlingOptions(failOpt);
            transaction.Start("Post no points message restore");
            foreach (var type in typesForMessagePosting) _noPointsInReferenceSurfaceMessage.Post(_doc, type);
            transaction.Commit();
        }

        private void CalculateData(IList<ReferenceGeometry> referenceGeometries)
        {
            foreach (var referenceGeometry in referenceGeometries) referenceGeometry.CalculateData();
        }

        /// <summary>
        /// Creation runs in a nested group so a failed attempt can be rolled back without touching
        /// the earlier per-geometry transactions. The failure message is suppressed in
        /// match-reference mode.
        /// </summary>
        private ElementId GetFinalElementId(ReferenceGeometry referenceGeometry)
        {
            using var transGroup = new TransactionGroup(_doc);
            transGroup.Start("Get Final Element Id");
            var finalElemId = FinishTopoCreation(referenceGeometry);
            if (!IsElemValid(finalElemId))
            {
                if (!_currentState.StartMode.Equals(StartMode.CreateMatchReferenceTopoSurface))
                    _creationFailedMessage.Post();
                transGroup.RollBack();
                return ElementId.InvalidElementId;
            }

            transGroup.Assimilate();
            return finalElemId;
        }

        /// <summary>
        /// The creator is chosen per TopoElemType; an invalid geometry yields InvalidElementId
        /// without calling the factory.
        /// </summary>
        private ElementId FinishTopoCreation(ReferenceGeometry referenceGeometry)
        {
            return referenceGeometry.IsValid() != true
                ? ElementId.InvalidElementId
                : _finishTopoCreatorFactory
                    .Get(referenceGeometry.TopoElemType)
                    .Create(_uiApp, referenceGeometry);
        }

        /// <summary>
        /// Treats both null and InvalidElementId as failure.
        /// </summary>
        private bool IsElemValid(ElementId elemId)
        {
            return (elemId == null) ? false : (elemId.Equals(ElementId.InvalidElementId)) ? false : true;
        }

        private void SetModalForceToFalse(TransactionGroup transGroup)
        {
            transGroup.IsFailureHandlingForcedModal = false;
        }

        /// <summary>
        /// True only when posting is requested and the type is TopographySurface.
        /// </summary>
        private bool IsNeedToPostTopographySurfaceMessage(bool isMessagePostingNeeded, TopoElemType elementType)
        {
            return isMessagePostingNeeded == false
                   ? false
                   : elementType.Equals(TopoElemType.TopographySurface);
        }

        private void PostNoPointsMessage(TopoElemType topoElemType)
        {
        }

        /// <summary>
        /// Yields one type per geometry whose AllPoints is empty and keeps duplicates, e.g. two
        /// empty toposolid geometries give [Toposolid, Toposolid].
        /// </summary>
        private IList<TopoElemType> CheckReferenceGeometryIsThereAnyPoints(
            IList<ReferenceGeometry> referenceGeometries)
        {
            return referenceGeometries
                .Where(x => x.AllPoints.Any() == false)
                .Select(s => s.TopoElemType)
                .ToList();
        }

        private TopoElemType GetElementType(ReferenceGeometry referenceGeometry)
        {
            return referenceGeometry.TopoElemType;
        }

        private void Initialise(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _doc = uiApp.ActiveUIDocument.Document;
        }

        /// <summary>
        /// New geometries have no initial element, so there is nothing to save. Fit copy settings
        /// are used regardless of the element's type.
        /// </summary>
        private void SaveEntitiesAndDeleteThemFromElement(ElementId initialElementId)
        {
            if (initialElementId.Equals(ElementId.InvalidElementId))
            {
                return;
            }

            using var transaction = new Transaction(_doc);
            transaction.Start("Save Entities And Delete Them From Element");
            _dataSubstitutorManager.SaveEntitiesAndDeleteFromElement(_doc.GetElement(initialElementId),
                CopySettings.GetDefaultTopoToolsCopySettings(TopoElemType.Fit));
            transaction.Commit();
        }

        /// <summary>
        /// Data is substituted before the initial element is deleted, because the substitutor reads
        /// it from the initial element.
        /// </summary>
        private void PostFinalActions(ElementId finalElemId, ElementId initialElementId, TopoElemType topoElemType)
        {
            using var transaction = new Transaction(_doc);
            SetFailureProcessor(transaction, topoElemType);
            transaction.Start("Post Final Actions");
            SubstituteData(initialElementId, finalElemId);
            DeleteInitialElement(finalElemId, initialElementId);
            SaveToposolidProperties(initialElementId);
            DeleteReferenceSurfaceType();
            transaction.Commit();
        }

        private void SetFailureProcessor(Transaction trans, TopoElemType type)
        {
            _failureProcessorFactory.Get(type).Set(trans);
        }

        /// <summary>
        /// Needs both elements; copy settings follow the type of the final element, not the initial
        /// one.
        /// </summary>
        private void SubstituteData(ElementId initialElementId, ElementId finalElementId)
        {
            if (initialElementId.Equals(ElementId.InvalidElementId) ||
                finalElementId.Equals(ElementId.InvalidElementId)) return;
            var version = GetVersion();
            var topoType = GetTopoElemType(finalElementId);
            _dataSubstitutorManager.Substitute(_doc.GetElement(initialElementId),
                _doc.GetElement(finalElementId),
                CopySettings.GetDefaultTopoToolsCopySettings(topoType), version);
        }

        /// <summary>
        /// Anything that is neither a TopographySurface nor a Toposolid maps to Fit.
        /// </summary>
        private TopoElemType GetTopoElemType(ElementId elementId)
        {
            var element = _doc.GetElement(elementId);
            return element is TopographySurface
                ? TopoElemType.TopographySurface
                : element is Toposolid
                    ? TopoElemType.Toposolid
                    : TopoElemType.Fit;
        }

        /// <summary>
        /// Parses the host version string, e.g. "2024" gives 2024; a non-numeric string gives null.
        /// </summary>
        private int? GetVersion()
        {
            return int.TryParse(_uiApp.Application.VersionNumber, out var version) ? version : null;
        }

        /// <summary>
        /// Deletes only when both ids are valid and differ, so an element that creation reused
        /// under the same id is kept.
        /// </summary>
        private void DeleteInitialElement(ElementId finalElemId, ElementId initialElementId)
        {
            if (initialElementId.Equals(ElementId.InvalidElementId)) return;
            if (initialElementId.Equals(finalElemId)) return;
            if (finalElemId.Equals(ElementId.InvalidElementId)) return;
            _doc.Delete(initialElementId);
        }

        private void SaveInitialSettings()
        {
            var initialSettings = _viewModelManager.GetInitialSettings();
            _initialSettingsManager.SaveInitialSettings(_doc, initialSettings);
        }

        /// <summary>
        /// Proceeds only when the initial id is invalid, i.e. the element was newly created rather
        /// than edited, and the mode is not match-reference. An edited element with a valid id
        /// returns at the first check.
        /// </summary>
        private void SaveToposolidProperties(ElementId initialElementId)
        {
            if (!initialElementId.Equals(ElementId.InvalidElementId)) return;
            if (_currentState.StartMode.Equals(StartMode.CreateMatchReferenceTopoSurface)) return;
            _propertiesManager.SavePropertiesToDocument();
        }

        private void DeleteReferenceSurfaceType()
        {
            _propertiesManager.DeleteReferenceSurfaceType();
        }

        /// <summary>
        /// A pinned element is unpinned for the nudge and re-pinned afterwards, so its pinned state
        /// ends as it began. Elements of other types are left untouched.
        /// </summary>
        private void FakeMoveOfElement(ElementId finalElemId)
        {
            if (finalElemId.Equals(ElementId.InvalidElementId)) return;
            var element = _doc.GetElement(finalElemId);
            var isPinned = element.Pinned;
            if (isPinned) element.Pinned = false;
            if (element is Toposolid) TriggerToposolid(element);
            else if (element is TopographySurface) TriggerTopographySurface(finalElemId);
            if (isPinned) element.Pinned = true;
        }
        
        /// <summary>
        /// Sets the pad height to the stored value minus 0.75 and then back: 10.0 becomes 9.25 and
        /// then 10.0 again. The net change is zero, but the element is modified twice. A missing
        /// parameter skips the nudge.
        /// </summary>
        private void TriggerToposolid(Element element)
        {
            var height = element.get_Parameter(BuiltInParameter.TOPOSOLID_PAD_HEIGHT)?.AsDouble();
            if (height == null) return;
            element.get_Parameter(BuiltInParameter.TOPOSOLID_PAD_HEIGHT).Set(height.Value - 0.75);
            element.get_Parameter(BuiltInParameter.TOPOSOLID_PAD_HEIGHT).Set(height.Value);
        }

        /// <summary>
        /// Moves the surface one unit up along Z and straight back, leaving its position unchanged
        /// but marking it as modified.
        /// </summary>
        private void TriggerTopographySurface(ElementId finalElemId)
        {
            ElementTransformUtils.MoveElement(_doc, finalElemId, XYZ.BasisZ);
            ElementTransformUtils.MoveElement(_doc, finalElemId, XYZ.BasisZ.Negate());
        }
    }
}
