/*
 * Turns each valid reference geometry into a new Revit topography element inside one transaction
 * group named by Data.GetMainTransactionName(), which Assimilate merges into a single undo step.
 * Finalise first stores the UI application and document, drops invalid geometries, records those
 * without points, and runs each geometry's data calculation and change check. Then, for each
 * geometry, it saves and strips extensible data from the original element, creates the final
 * element in its own nested group, and in a per-element transaction substitutes data, deletes the
 * original and saves properties. Afterwards it saves settings, posts no-points warnings and nudges
 * each new element so updaters react. CheckReferenceGeometriesForExtrapolation is a separate check
 * that asks the user how to treat sketch points outside the reference surface and returns false on
 * cancel.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementCreationFinaliserNS
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Events;
    using Autodesk.Revit.DB.ExtensibleStorage;
    using Autodesk.Revit.UI;
    using System.Collections.Generic;
    using System.Linq;
    using UltimateTopographyEditTool.Common;
    using UltimateTopographyEditTool.Common.EnumsNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorFactoryNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreationFailedMessageNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NoPointsInReferenceSurfaceMessageNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
    using UltimateTopographyEditTool.Entities.DataCopierNS;
    using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
    using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
    using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
    using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
    using UltimateTopographyEditTool.IoC;

    /// <summary>
    /// Every collaborator arrives through the constructor and is kept read-only; only _doc and
    /// _uiApp change, and both public methods reset them through Initialise first, so a helper run
    /// before Initialise would see null or the document of an earlier call.
    /// </summary>
    internal class TopoElementCreationFinaliser : ITopoElementCreationFinaliser
    {
        #region Private fields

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
        /// Document of the active UI document from the last public call; every transaction,
        /// GetElement and Delete here works on it.
        /// </summary>
        private Document _doc;
        private UIApplication _uiApp;

        #endregion Private fields

        /// <summary>
        /// Stores each dependency as given, with no null checks, so a missing one surfaces only as
        /// a NullReferenceException when that member is first used.
        /// </summary>
        public TopoElementCreationFinaliser(
            IDataSubstitutorManager dataSubstitutorManager,
            IMainViewModelManager mainViewModelManager,
            IViewModelManager viewModelManager,
            IInitialSettingsManager initialSettingsManager,
            IPropertiesManager propertiesManager,
            INoPointsInReferenceSurfaceMessage noPointsInReferenceSurfaceMessage,
            IUndoRedoManager undoRedoManager,
            IFailureProcessorFactory failureProcessorFactory,
            ICreationFailedMessage creationFailedMessage,
            IFinishTopoCreatorFactory finishTopoCreatorFactory,
            ICurrentState currentState,
            IExtrapolatePointsMessage extrapolatePointsMessage)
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
        /// The outer group is created only after validation and calculation, so those steps run
        /// outside it; if anything throws inside the try, the group is disposed without Assimilate
        /// and is not merged into one undo step.
        /// </summary>
        public void Finalise(UIApplication uiApp, IList<ReferenceGeometry> referenceGeometries)
        {
            Initialise(uiApp);

            // All is true for an empty list too, so an empty or fully invalid input erases the
            // redo entries for the main transaction name, shows the localized
            // SelectionNotPerformed dialog and creates nothing.
            if (referenceGeometries.All(x => !x.IsValid()))
            {
                _undoRedoManager.EraseRedo(_doc, Data.GetMainTransactionName());

                string resultMessage = IoCContainer
                    .ResolveMain<IMultiLangManager>()
                    .GetValue(MultiLangKey.SelectionNotPerformed);
                new TaskDialog(TestsResult.Info) { MainInstruction = resultMessage, Id = "454321"}.Show();
                return;
            }

            // From here on only valid geometries are used; invalid ones are dropped without any
            // message as long as at least one is valid.
            IList<ReferenceGeometry> validGeometries = referenceGeometries.Where(x => x.IsValid()).ToList();

            // validations
            IList<TopoElemType> typesForMessagePosting = CheckReferenceGeometryIsThereAnyPoints(validGeometries);

            // Calculation and then the change check run over every valid geometry, in this order,
            // before the outer group starts.
            CalculateData(validGeometries);

            CheckWereRefPointsWereChanged(validGeometries);

            var transGroup = new TransactionGroup(_doc);

            try
            {
                // Forced modal failure handling is switched off before Start, since the property
                // is set on the group ahead of any inner transaction.
                SetModalForceToFalse(transGroup);

                transGroup.Start(Data.GetMainTransactionName());
                var newIds = new List<ElementId>();

                // Order per geometry matters: entities are saved and removed from the original
                // before the new element is created, and the original is deleted only in
                // PostFinalActions after its data has been substituted onto the new element.
                foreach (ReferenceGeometry referenceGeometry in validGeometries)
                {
                    SaveEntitiesAndDeleteThemFromElement(referenceGeometry.InitialElementId);

                    // In match-reference mode the properties are read from the original element,
                    // in their own transaction, before the new element is created.
                    if (IsInMatchReferenceMode()) SetProperties(referenceGeometry);

                    // A failed creation yields InvalidElementId; that geometry still goes through
                    // PostFinalActions, whose helpers then skip substitution and deletion, so the
                    // original element stays in the document.
                    ElementId newElementId = GetFinalElementId(referenceGeometry);

                    if (!newElementId.Equals(ElementId.InvalidElementId)) newIds.Add(newElementId);

                    PostFinalActions(newElementId, referenceGeometry.InitialElementId,
                    referenceGeometry.TopoElemType);
                }

                // Settings are saved once, after the loop, not per element.
                CommonFinalActions();

                // Warnings are posted after all elements exist, one per recorded type, so a type
                // is posted more than once when several geometries had no points.
                if (typesForMessagePosting.Any()) PostNoPointsMessageMulti(typesForMessagePosting);

                // The nudges run last inside the outer group, so Assimilate folds them into the
                // same undo step as the creation.
                TriggerUpdaters(newIds);
                transGroup.Assimilate();
            }
            finally
            {
                transGroup?.Dispose();
            }
        }

        /// <summary>
        /// Returns true when no geometry has sketch points outside its reference surface, or when
        /// the user picks any answer except Cancel; only geometries with a valid original element
        /// id are passed to the dialog, together with the current start mode.
        /// </summary>
        public bool CheckReferenceGeometriesForExtrapolation(UIApplication uiApp, IList<ReferenceGeometry> referenceGeometries)
        {
            Initialise(uiApp);

            // reference geometry reference surface point cloud does not cover sketch
            IList<(ReferenceGeometry ReferenceGeometry, IList<XYZ> Points)> referenceGeometryOutOfReferencePointsSets =
                referenceGeometries
                    .Select(x => (x, x.CheckAreAnySketchPointsOutsideTheReference()))
                    .Where(x => x.Item2.Any())
                    .ToList();

            if (!referenceGeometryOutOfReferencePointsSets.Any()) return true;

            NotCoverResult answer = _extrapolatePointsMessage.Show(
                _currentState.StartMode,
                _doc,
                referenceGeometryOutOfReferencePointsSets.Select(s => s.ReferenceGeometry.InitialElementId).Where(x => !x.Equals(ElementId.InvalidElementId)).ToList());

            // abort creation
            if (answer.Equals(NotCoverResult.Cancel)) return false;

            foreach (var data in referenceGeometryOutOfReferencePointsSets)
            {
                // Each affected geometry receives the user's answer together with its own outside
                // points.
                data.ReferenceGeometry.CheckDoReferencePointsCoverSketch(answer, data.Points);
            }

            return true;
        }

        private void SetProperties(ReferenceGeometry referenceGeometry)
        {
            // The braces after the using declaration only form a block; the transaction is
            // disposed at the end of the method, and the same pattern recurs in the helpers below.
            using var transaction = new Transaction(_doc);
            {
                transaction.Start("get topo parameters to datamanager");
                // Runs in its own committed transaction inside the outer group.
                _propertiesManager.SetInitialProperties(referenceGeometry.InitialElementId);
                transaction.Commit();
            }
        }

        private bool IsInMatchReferenceMode()
        {
            return _currentState.StartMode.Equals(StartMode.MatchReference);
        }

        /// <summary>
        /// One transaction covers all new ids, under the failure processor the factory returns for
        /// ToposolidLink, whatever the element types are.
        /// </summary>
        private void TriggerUpdaters(List<ElementId> newIds)
        {
            using var trans = new Transaction(_doc);
            {
                _failureProcessorFactory.Get(TopoElemType.ToposolidLink).Set(trans);
                trans.Start("Triggering updates");

                foreach (ElementId newId in newIds)
                {
                    FakeMoveOfElement(newId);
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// The settings are saved in this transaction, one committed step inside the group.
        /// </summary>
        private void CommonFinalActions()
        {
            using var trans = new Transaction(_doc);
            {
                trans.Start("all other final actions");
                SaveInitialSettings();
                trans.Commit();
            }
        }

        /// <summary>
        /// Each geometry computes and keeps its own result; nothing is returned here.
        /// </summary>
        private void CheckWereRefPointsWereChanged(IList<ReferenceGeometry> referenceGeometries)
        {
            foreach (ReferenceGeometry referenceGeometry in referenceGeometries)
            {
                referenceGeometry.CalculateWereReferenceSurfacePointsWereChanged();
            }
        }

        /// <summary>
        /// Erases the redo entries for the main transaction name, then posts the messages in their
        /// own transaction. The failure options are read before Start with forced modal handling
        /// turned off, and are applied just before Commit, so whatever the messages post is handled
        /// at commit with those options.
        /// </summary>
        private void PostNoPointsMessageMulti(IList<TopoElemType> typesForMessagePosting)
        {
            _undoRedoManager.EraseRedo(_doc, Data.GetMainTransactionName());

            using var trans = new Transaction(_doc);
            {
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                failOpt.SetForcedModalHandling(false);
                trans.Start("!No points in reference surface! Message");

                foreach (TopoElemType type in typesForMessagePosting)
                {
                    _noPointsInReferenceSurfaceMessage.Post(_doc, type);
                }

                trans.SetFailureHandlingOptions(failOpt);
                trans.Commit();
            }
        }

        private void CalculateData(IList<ReferenceGeometry> referenceGeometries)
        {
            foreach (ReferenceGeometry referenceGeometry in referenceGeometries)
            {
                referenceGeometry.CalculateData();
            }
        }

        /// <summary>
        /// Creation runs in a nested group: when the returned id is null or invalid the group is
        /// rolled back, undoing any partial changes from the creator, and outside match-reference
        /// mode a creation-failed message is posted first; on success the group is assimilated into
        /// the outer group.
        /// </summary>
        private ElementId GetFinalElementId(ReferenceGeometry referenceGeometry)
        {
            using var transGroup = new TransactionGroup(_doc);
            {
                transGroup.Start("Creating a topo");
                ElementId newId = FinishTopoCreation(referenceGeometry);

                if (!IsElemValid(newId))
                {
                    if (!_currentState.StartMode.Equals(StartMode.MatchReference))
                        _creationFailedMessage.Post();

                    transGroup.RollBack();

                    return ElementId.InvalidElementId;
                }

                transGroup.Assimilate();

                return newId;
            }
        }

        /// <summary>
        /// The creator is chosen from the factory by the geometry's TopoElemType; an invalid
        /// geometry returns InvalidElementId without any creator being called.
        /// </summary>
        private ElementId FinishTopoCreation(ReferenceGeometry referenceGeometry)
        {
            if (!referenceGeometry.IsValid()) return ElementId.InvalidElementId;

            FinishTopoCreatorNS.IFinishTopoCreator topoCreator = _finishTopoCreatorFactory.Get(referenceGeometry.TopoElemType);
            return topoCreator.Create(_uiApp, referenceGeometry);
        }

        /// <summary>
        /// A null id counts as failure, the same as InvalidElementId.
        /// </summary>
        private bool IsElemValid(ElementId elemId)
        {
            return elemId != null && !elemId.Equals(ElementId.InvalidElementId);
        }

        private void SetModalForceToFalse(TransactionGroup transGroup)
        {
            transGroup.IsFailureHandlingForcedModal = false;
        }

        private bool IsNeedToPostTopographySurfaceMessage(bool isMessagePostingNeeded, TopoElemType elementType)
        {
            return isMessagePostingNeeded &&
                   elementType.Equals(TopoElemType.TopographySurface);
        }

        private void PostNoPointsMessage(TopoElemType topoElemType)
        {
        }

        /// <summary>
        /// Keeps duplicates: two TopographySurface geometries with empty AllPoints give two
        /// entries, and each leads to its own posted message.
        /// </summary>
        private IList<TopoElemType> CheckReferenceGeometryIsThereAnyPoints(IList<ReferenceGeometry> referenceGeometries)
        {
            return
                referenceGeometries
                    .Where(x => !x.AllPoints.Any())
                    .Select(s => s.TopoElemType)
                    .ToList();
        }

        private TopoElemType GetElementType(ReferenceGeometry referenceGeometry)
        {
            return referenceGeometry.TopoElemType;
        }

        #region DataWindow

        /// <summary>
        /// Must run before any helper that touches _doc or _uiApp; the document is taken from the
        /// active UI document.
        /// </summary>
        private void Initialise(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _doc = uiApp.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Does nothing for geometries without an original element. Here the copy settings are
        /// always those for TopographySurface, while SubstituteData picks its settings from the
        /// final element's type.
        /// </summary>
        private void SaveEntitiesAndDeleteThemFromElement(ElementId initialElementId)
        {
            if (initialElementId.Equals(ElementId.InvalidElementId))
            {
                return;
            }

            using var trans = new Transaction(_doc);
            {
                trans.Start("remove entities of topos");

                _dataSubstitutorManager.SaveEntitiesAndDeleteFromElement(
                    _doc.GetElement(initialElementId),
                    CopySettings.GetDefaultTopoToolsCopySettings(TopoElemType.TopographySurface));

                trans.Commit();
            }
        }

        private void PostFinalActions(
            ElementId finalElemId,
            ElementId initialElementId,
            TopoElemType topoElemType)
        {
            // The deletion of the reference surface type, the data substitution, the deletion of
            // the old element and the saved properties run in this transaction, under the
            // type-specific failure processor.
            using var postFinalActionsTrans = new Transaction(_doc);
            {
                SetFailureProcessor(postFinalActionsTrans, topoElemType);
                postFinalActionsTrans.Start("postFinalActionsTrans");

                DeleteReferenceSurfaceType();

                SubstituteData(initialElementId, finalElemId);
                DeleteInitialElement(finalElemId, initialElementId);
                SaveToposolidProperties(initialElementId);
                postFinalActionsTrans.Commit();
            }
        }

        /// <summary>
        /// The processor is attached to the transaction before Start in both places this is used.
        /// </summary>
        private void SetFailureProcessor(
            Transaction trans,
            TopoElemType type)
        {
            _failureProcessorFactory.Get(type).Set(trans);
        }

        /// <summary>
        /// Skipped when either id is invalid. The copy settings follow the type of the new element,
        /// and the host version number is passed on, or null when it does not parse as an integer.
        /// </summary>
        private void SubstituteData(ElementId initialElementId, ElementId finalElementId)
        {
            if (initialElementId.Equals(ElementId.InvalidElementId)
                || finalElementId.Equals(ElementId.InvalidElementId))
                return;

            int? version = GetVersion();

            TopoElemType elementType = GetTopoElemType(finalElementId);

            _dataSubstitutorManager.Substitute(
                _doc.GetElement(initialElementId),
                _doc.GetElement(finalElementId),
                CopySettings.GetDefaultTopoToolsCopySettings(elementType),
                version);
        }

        /// <summary>
        /// Toposolid maps to ToposolidLink; TopographySurface and every other element, including
        /// null when the id is not found (a type pattern never matches null), fall back to
        /// TopographySurface.
        /// </summary>
        private TopoElemType GetTopoElemType(ElementId elementId)
        {
            Element element = _doc.GetElement(elementId);

            switch (element)
            {
                case TopographySurface _:
                    return TopoElemType.TopographySurface;
                case Toposolid _:
                    return TopoElemType.ToposolidLink;
                default:
                    return TopoElemType.TopographySurface;
            }
        }

        /// <summary>
        /// VersionNumber is a string; any non-numeric value gives null instead of throwing.
        /// </summary>
        private int? GetVersion()
        {
            if (!int.TryParse(_uiApp.Application.VersionNumber, out int versionRevit))
                return null;

            return versionRevit;
        }

        /// <summary>
        /// Deletes the original only when both ids are valid and differ; equal ids mean the creator
        /// returned the original element, and deleting it would remove the result.
        /// </summary>
        private void DeleteInitialElement(ElementId finalElemId, ElementId initialElementId)
        {
            if (initialElementId.Equals(ElementId.InvalidElementId))
                return;

            if (initialElementId.Equals(finalElemId))
                return;

            if (finalElemId.Equals(ElementId.InvalidElementId)) return;

            _doc.Delete(initialElementId);
        }

        /// <summary>
        /// The settings come from the view model manager and are stored in the document, inside the
        /// transaction opened by CommonFinalActions.
        /// </summary>
        private void SaveInitialSettings()
        {
            InitialSettings initialSettings = _viewModelManager.GetInitialSettings();
            _initialSettingsManager.SaveInitialSettings(_doc, initialSettings);
        }

        /// <summary>
        /// Skipped for geometries without an original and in match-reference mode, where properties
        /// were instead read from the original by SetProperties.
        /// </summary>
        private void SaveToposolidProperties(ElementId initialElementId)
        {
            if (initialElementId.Equals(ElementId.InvalidElementId))
            {
                return;
            }

            if (_currentState.StartMode.Equals(StartMode.MatchReference))
            {
                return;
            }

            _propertiesManager.SavePropertiesToDocument();
        }

        /// <summary>
        /// Runs once per geometry from PostFinalActions, including geometries whose creation
        /// failed.
        /// </summary>
        private void DeleteReferenceSurfaceType()
        {
            _propertiesManager.DeleteReferenceSurfaceType();
        }

        /// <summary>
        /// Pinned elements are unpinned for the nudge and pinned again afterwards, so their pin
        /// state ends as it began; elements that are neither Toposolid nor TopographySurface are
        /// left unchanged.
        /// </summary>
        private void FakeMoveOfElement(ElementId finalElemId)
        {
            if (finalElemId.Equals(ElementId.InvalidElementId))
            {
                return;
            }

            Element finalElement = _doc.GetElement(finalElemId);
            bool wasPinned = finalElement.Pinned;

            if (wasPinned)
            {
                finalElement.Pinned = false;
            }

            switch (finalElement)
            {
                case Toposolid _:
                    TriggerToposolid(finalElement);
                    break;
                case TopographySurface _:
                    TriggerTopographySurface(finalElemId);
                    break;
            }

            if (wasPinned)
            {
                finalElement.Pinned = true;
            }
        }

        /// <summary>
        /// Sets the top elevation down by GeneralConsts.Epsilon and back. The net value is unchanged, but
        /// the parameter is written twice, which counts as a change for updaters. With no top
        /// elevation parameter it does nothing.
        /// </summary>
        private void TriggerToposolid(Element element)
        {
            // The parameter is looked up three times; a missing parameter gives no value and the
            // method returns before any Set.
            Parameter d = element
                .get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP);

            double? newHeight = d == null
                ? default(double?)
                : d.AsDouble();

            if (!newHeight.HasValue)
            {
                return;
            }

            element
                .get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP)
                .Set(newHeight.Value - GeneralConsts.Epsilon);

            element
                .get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP)
                .Set(newHeight.Value);
        }

        /// <summary>
        /// Moves the element up one internal unit (a foot) along Z and back down again, so the net
        /// position is unchanged but the element is written twice, which counts as a change for
        /// updaters.
        /// </summary>
        private void TriggerTopographySurface(ElementId finalElemId)
        {
            ElementTransformUtils.MoveElement(_doc, finalElemId, XYZ.BasisZ);
            ElementTransformUtils.MoveElement(_doc, finalElemId, XYZ.BasisZ.Negate());
        }

        #endregion DataWindow
    }
}
