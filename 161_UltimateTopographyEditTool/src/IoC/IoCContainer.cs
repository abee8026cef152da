/*
 * Builds one Unity container for the whole add-in and exposes it through static members, so code
 * outside this class gets its services without building them itself. The private constructor
 * creates the container and then runs SetupContainer, which maps each interface to a concrete
 * class. A ContainerControlledLifetimeManager makes a mapping a singleton for the container, while
 * a bare RegisterType gives a new instance on every resolve. Every static property, ResolveMain
 * and Dispose go through the same Lazy instance, so whichever runs first builds and fills the
 * container and the rest reuse it. Dispose ends the container's life, and with it the IDisposable
 * singletons that Unity built and still tracks.
 */
using Autodesk.Revit.UI;
using Unity;
using Unity.Lifetime;
using System;
using UltimateTopographyEditTool.Entities.AddLinesNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurveTesselatorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurvesCollectorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElementFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.MeshToSolidNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS;
using UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS.PreviewChangerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.BorderEdgeAnalyserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.CadReferenceSorterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.ImportInstanceAnalyserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContourTriangulatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.CurveSplitterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleContourUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreasesExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveIntersectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveLoopsUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveSelfIntersectorCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesComparer;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesEndMergerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.CutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.DimentionAndTagsCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ExcavationCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ExtensibleStorageSubstitutorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.OpeningCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.OverridePropertiesCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ParametersCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.RailingHostReseterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubDivisionCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubstitutionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.PublicAlignerFailureProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.FinishToposolidModifierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateNewToposolidMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidCoordinateSystemAndPointsSaverNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinalPropertiesSetterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinishPreparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS.TopographyCoordinateSystemDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IniViewStateProviderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialTopoCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.ToposolidIniSketchCurveDefiner;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.TopographysurfaceInitialSketchDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.LineMeasureAddingUpdaterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.KeyInterceptionNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.LineComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.LineEqualityComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshCreationUtilsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshSewerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CanNotRebuildOpeningsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreasesWillBeDeletedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreationFailedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageAttemptToModifyToposolidSketchNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageOutsideRevitBoundariesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NoPointsInReferenceSurfaceMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NotValidSketchCurvesMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PreviewChangingFailedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.RebuildSketchMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SlabShapeEditorFailedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ToposolidNewPointsWillBeAddedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ParametersCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.AlignmentPointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.TopographysurfacePointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.ToposolidPointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtrapolatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsFromCurveExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsToCurveElevatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RegeditManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ResourceFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS.ExporterFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ScreenManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchManagerWithOpeningsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS.SketchPreviewMarkStorage;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsNestedManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.ExpandedWorkPlaneMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchTessellationPointElevatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SplitTopoRebuilderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.StateSaverNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.SurfaceFromEdgeMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SynchronisationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.HighlightActionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsMouseHookNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TopoPointsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.ViewWasRenderedManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidBoundariesExtenderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElevationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMissedPointsAdderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchIntersectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoDependentElementsRecreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementCreationFinaliserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.TopographysurfaceTopoElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopographyTopFacesDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSelectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSolidsAlignerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TriangulationColorDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnrepeatableOpeningsCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisibleContoursCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.Entities.EditSketchNS;
using UltimateTopographyEditTool.Entities.EditSketchNS.AfterNewCreationReturnEventNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.DefaultAddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.HostObjectAddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.TopographySurfaceAddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.ConnectFaceSorterNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FacesAdderSelectionProviderNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FacesTransformerNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.MeshTriangleElementSorterNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsLinesIntersectorNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionProviderNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.LoggerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceIniSelectorNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceSurfacePointsInserterNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS;
using UltimateTopographyEditTool.Entities.PointsAdderNS;
using UltimateTopographyEditTool.Entities.PublicAlignerLoggerNS;
using UltimateTopographyEditTool.Entities.PublicAlignerNS;
using UltimateTopographyEditTool.Entities.PointsAdderNS.AddPointsPreviewManagerNS;
using UltimateTopographyEditTool.Entities.PointsAdderNS.ImportListPointsAdderNS;
using UltimateTopographyEditTool.Entities.SimplifyNS;
using UltimateTopographyEditTool.Entities.SlopePathNS;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.SplitLineNS;
using UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorEndByButtonNS;
using UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorNS;
using UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.DistanceAnalyserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.GetConnectedPointsPointsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.LinesCollectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.TopographySplitterNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.MinimalDistanceAnalyserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.PreliminaryPathBuilderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.TabHookNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.AlignPointsFaceCollectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.BoxPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.BoundingBoxIntersectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.ClickSimulatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.Hooks.HooksOrganiserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByMouseProviderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByArrowDirectionDefinerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.PointsAdjusterNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SketchPlaneCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceMouseHookNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionBordersManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPointsGetterNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SplitLinesInterpolatorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ToposolidPropertiesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS.SketchCoordinationSystemDefinerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetCollectorNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetFactoryNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeSelectionProviderNS;
using UltimateTopographyEditTool.Entities.ThinLinesManager;
using UltimateTopographyEditTool.Entities.UpdatersNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewSetterNS;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;
using UltimateTopographyEditTool.Services.MatchReferenceSurfaceFacadeNS;
using UltimateTopographyEditTool.Services.UltimateFacadeNS;
using UltimateTopographyEditTool.Tests.ResultsViewNS;
using UltimateTopographyEditTool.Tests.TestManagerNS;
namespace UltimateTopographyEditTool.IoC
{
    using UltimateTopographyEditTool.Services.UltimateFacadeNS; // here, not above: other parts hold global types of the same names
    using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS.ExporterFactoryNS; // here, not above: other parts hold global types of the same names
    using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS; // here, not above: other parts hold global types of the same names
    using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS; // here, not above: other parts hold global types of the same names
    using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveIntersectorNS; // here, not above: other parts hold global types of the same names
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names
    // The tool's own classes whose simple names other parts' global classes and namespaces hold too.
    using CurveIntersector = UltimateTopographyEditTool.Entities.CommonToolsNS.CurveIntersectorNS.CurveIntersector;
    using ExporterFactory = UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS.ExporterFactoryNS.ExporterFactory;
    using IAddLineInitialSettingsManager = UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine.IAddLineInitialSettingsManager;
    using KeyInterception = UltimateTopographyEditTool.Entities.CommonToolsNS.KeyInterceptionNS.KeyInterception;
    using ReferenceComparer = UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS.ReferenceComparer;
    using RevitApplicationFacade = UltimateTopographyEditTool.Services.UltimateFacadeNS.RevitApplicationFacade;
    using TopoSimplifier = UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS.TopoSimplifier;

    /// <summary>
    /// Composition root kept inside the assembly. It has no public constructor, so the only
    /// instance is the one the Lazy field creates. Callers use the static members, never an
    /// instance. Adding a service takes two steps: register the mapping in SetupContainer, and
    /// either add a static property here or call ResolveMain from the caller.
    /// </summary>
    internal class IoCContainer
    {
        /// <summary>
        /// The Lazy uses its default thread-safety mode, so even if two threads read Value for the
        /// first time together, the factory runs once and both get the same IoCContainer. Nothing
        /// builds the container until the first static member reads Value. That is what delays all
        /// registration work until the add-in first asks for a service.
        /// </summary>
        private static readonly Lazy<IoCContainer> InstanceObj = new Lazy<IoCContainer>(() => new IoCContainer());

        /// <summary>
        /// This instance owns the container. It is assigned once in the constructor and never
        /// replaced, so after Dispose the same disposed container stays behind the Lazy value.
        /// </summary>
        private readonly IUnityContainer _container;
        /// <summary>
        /// The container must exist before SetupContainer runs, because every registration writes
        /// into _container. Both steps finish inside the Lazy factory, so no caller can see a
        /// container that is only partly registered.
        /// </summary>
        private IoCContainer()
        {
            // A new UnityContainer has no mappings for the tool's interfaces. Until SetupContainer
            // has run, resolving one of these interfaces would throw instead of returning an
            // object.
            _container = new UnityContainer();
            SetupContainer();
        }

        /// <summary>
        /// IRevitApplicationFacade is registered as a singleton, so this property returns the same
        /// RevitApplicationFacade object on every read, and state kept in that object survives
        /// between calls.
        /// </summary>
        public static IRevitApplicationFacade ApplicationFacade => InstanceObj.Value.Resolve<IRevitApplicationFacade>();

        /// <summary>
        /// MatchReferenceSurfaceFacade is registered with a container-controlled lifetime, so a
        /// second read gives back the object built on the first read.
        /// </summary>
        public static IMatchReferenceSurfaceFacade MatchReferenceSurfaceFacade =>
           InstanceObj.Value.Resolve<IMatchReferenceSurfaceFacade>();

        /// <summary>
        /// Singleton as well: the InterfaceManager that code prepares through this property is the
        /// same object that any other service injected with IInterfaceManager receives.
        /// </summary>
        public static IInterfaceManager InterfaceManager => InstanceObj.Value.Resolve<IInterfaceManager>();
        /// <summary>
        /// DirectShapeCreator is a singleton, so reads through this property and constructor
        /// injection elsewhere share one instance.
        /// </summary>
        public static IDirectShapeCreator DirectShapeCreator => InstanceObj.Value.Resolve<IDirectShapeCreator>();
        /// <summary>
        /// MarkStorage is a singleton. Marks stored through one read are visible through the next
        /// read and to any service that takes IMarkStorage in its constructor.
        /// </summary>
        public static IMarkStorage MarkStorage => InstanceObj.Value.Resolve<IMarkStorage>();
        /// <summary>
        /// IRectangleCreator has no lifetime manager, so Unity builds a new RectangleCreator on
        /// every read. Two reads give two objects, and state held in fields of one object is not
        /// seen through the other.
        /// </summary>
        public static IRectangleCreator RectangleCreator => InstanceObj.Value.Resolve<IRectangleCreator>();
        /// <summary>
        /// Shared instance, so state stored through one read is seen through any later read.
        /// </summary>
        public static ICurrentState CurrentState => InstanceObj.Value.Resolve<ICurrentState>();
        /// <summary>
        /// Transient: every read creates a new PressKey. Keep the returned object if several calls
        /// must act on the same one.
        /// </summary>
        public static IPressKey PressKey => InstanceObj.Value.Resolve<IPressKey>();
        /// <summary>
        /// UnitsConverter is transient. Each read builds a fresh converter, so nothing cached in
        /// one converter's fields carries over to the next read.
        /// </summary>
        public static IUnitsConverter UnitsConverter => InstanceObj.Value.Resolve<IUnitsConverter>();
        /// <summary>
        /// TopoPointsCollector is transient, so every read starts from a newly constructed
        /// collector rather than one that earlier callers have filled.
        /// </summary>
        public static ITopoPointsCollector TopoPointsCollector => InstanceObj.Value.Resolve<ITopoPointsCollector>();
        /// <summary>
        /// QuickUndoRedoManager is registered as a singleton, so the undo and redo data it keeps is
        /// shared by every reader of this property and by every service injected with
        /// IUndoRedoManager.
        /// </summary>
        public static IUndoRedoManager UndoRedoManager => InstanceObj.Value.Resolve<IUndoRedoManager>();
        /// <summary>
        /// Transient registration: each access builds a new PreliminaryPathBuilder, together with
        /// any transient dependencies of its own.
        /// </summary>
        public static IPreliminaryPathBuilder PreliminaryPathBuilder =>
            InstanceObj.Value.Resolve<IPreliminaryPathBuilder>();
        /// <summary>
        /// ITimer maps to InnerTimer with no lifetime manager, so each read returns a different
        /// timer. A caller that starts a timer through one read and later reads this property again
        /// gets a second, separate timer. Keep the first reference to act on the same one.
        /// </summary>
        public static ITimer Timer => InstanceObj.Value.Resolve<ITimer>();
        /// <summary>
        /// BoxPreviewCreator is a singleton, so preview state created through this property is
        /// shared with other holders of IBoxPreviewCreator.
        /// </summary>
        public static IBoxPreviewCreator BoxPreviewCreator => InstanceObj.Value.Resolve<IBoxPreviewCreator>();
        /// <summary>
        /// ViewSetter is registered as a singleton, so every read returns the same object.
        /// </summary>
        public static IViewSetter ViewSetter => InstanceObj.Value.Resolve<IViewSetter>();
        /// <summary>
        /// ViewModelManager is a container-controlled singleton. Reads through this property and
        /// injected IViewModelManager references all reach one instance.
        /// </summary>
        public static IViewModelManager ViewModelManager =>
            InstanceObj.Value.Resolve<IViewModelManager>();
        /// <summary>
        /// AddPointsPreviewManager is transient, so each read creates a new manager, and preview
        /// state in one instance is not visible through another read.
        /// </summary>
        public static IAddPointsPreviewManager AddPointsPreviewManager =>
            InstanceObj.Value.Resolve<IAddPointsPreviewManager>();
        /// <summary>
        /// PointsAdder is transient: every read builds a new PointsAdder with freshly resolved
        /// dependencies. Any singletons among those dependencies are still shared.
        /// </summary>
        public static  IPointsAdder PointsAdder => InstanceObj.Value.Resolve<IPointsAdder>();
        /// <summary>
        /// TopoManager has no lifetime manager, so each read returns a new TopoManager instance.
        /// </summary>
        public static ITopoManager TopoManager => InstanceObj.Value.Resolve<ITopoManager>();
        /// <summary>
        /// MeshToSolid is a singleton: the first read builds it, and later reads and injections
        /// reuse that object.
        /// </summary>
        public static IMeshToSolid MeshToSolid => InstanceObj.Value.Resolve<IMeshToSolid>();
        /// <summary>
        /// Transient. The alias at the top makes this the tool's ReferenceComparer, and each read
        /// creates a new comparer.
        /// </summary>
        public static IReferenceComparer ReferenceComparer => InstanceObj.Value.Resolve<IReferenceComparer>();
        /// <summary>
        /// CurveTessellator is transient, so each read constructs a new tessellator.
        /// </summary>
        public static ICurveTessellator CurveTessellator => InstanceObj.Value.Resolve<ICurveTessellator>();
        /// <summary>
        /// MeshToSolidCreator is a singleton, shared between this property and any service that
        /// takes IMeshToSolidCreator.
        /// </summary>
        public static IMeshToSolidCreator MeshToSolidCreator 
            =>InstanceObj.Value.Resolve<IMeshToSolidCreator>();
        /// <summary>
        /// TopoSimplifier, through the alias for the tool's own class, is registered as a
        /// singleton, so one instance serves every read.
        /// </summary>
        public static ITopoSimplifier TopoSimplifier
            => InstanceObj.Value.Resolve<ITopoSimplifier>();
        /// <summary>
        /// ILineEqualityComparer resolves to RtreeLineEqualityComparerRemoveOnlyOneFromDuplicates
        /// with no lifetime manager, so each read gets a new comparer object.
        /// </summary>
        public static ILineEqualityComparer LineEqualityComparer
            => InstanceObj.Value.Resolve<ILineEqualityComparer>();
        /// <summary>
        /// RTreeXYZComparer is transient. Every read creates a fresh comparer, and state built up
        /// inside one comparer does not carry over.
        /// </summary>
        public static IRTreeXYZComparer RTreeXYZComparer
            => InstanceObj.Value.Resolve<IRTreeXYZComparer>();
        /// <summary>
        /// SurfaceFromEdgeMarkStorage is registered without a lifetime manager, so each read
        /// returns a new storage object. Data kept in that object's own fields is not seen through
        /// a later read.
        /// </summary>
        public static ISurfaceFromEdgeMarkStorage SurfaceFromEdgeMarkStorage
            => InstanceObj.Value.Resolve<ISurfaceFromEdgeMarkStorage>();
        /// <summary>
        /// FiltersFactory is a singleton, so every read returns the same factory instance.
        /// </summary>
        public static IFiltersFactory FiltersFactory
            => InstanceObj.Value.Resolve<IFiltersFactory>();
        /// <summary>
        /// Lets callers resolve any type the container can build, for services that have no
        /// dedicated property. It reads InstanceObj.Value, so calling it first also builds and
        /// registers the container. If T is an interface with no mapping, Unity throws a
        /// ResolutionFailedException. If T is a concrete class with no registration, Unity builds a
        /// new instance of it.
        /// </summary>
        public static T ResolveMain<T>()
        {
            return InstanceObj.Value.Resolve<T>();
        }

        /// <summary>
        /// Every static member funnels through here, so the lifetime rule set in SetupContainer
        /// alone decides whether a caller gets a shared or a new object.
        /// </summary>
        private T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        /// <summary>
        /// Disposes the container. Unity then disposes the container-controlled singletons it built
        /// that implement IDisposable. The Lazy is not reset, so later reads of any static member
        /// reach this same disposed container rather than a new one. If nothing has touched the
        /// container before this call, reading Value here first builds and registers it, and then
        /// disposes it.
        /// </summary>
        public static void Dispose()
        {
            InstanceObj.Value._container.Dispose();
        }


        /// <summary>
        /// Registration only records mappings. No object is built until something resolves an
        /// interface, so for different interfaces the order of these calls does not matter. Unity
        /// resolves constructor parameters through these same mappings, so a class that asks for an
        /// interface with no mapping fails when it is first resolved. For the same interface, a
        /// later default registration replaces an earlier one, so the last mapping listed for an
        /// interface is the one that applies. Lines with a ContainerControlledLifetimeManager
        /// create singletons, and lines without one create a new object per resolve.
        /// </summary>
        private void SetupContainer()
        {
            // The facade is registered first, but that order has no effect, because Unity builds
            // it only when it is first resolved, by which point every mapping in this method is in
            // place.
            _container.RegisterType<IRevitApplicationFacade, RevitApplicationFacade>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IExpandedWorkPlaneMarkStorage, ExpandedWorkPlaneMarkStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITriangulationColorDefiner, TriangulationColorDefiner>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IZoomToFitManager, ZoomToFitManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICommonBoundingBoxCalculator, CommonBoundingBoxCalculator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IJournalListener, JournalListener>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IVisualisationManager, VisualisationManager>(new ContainerControlledLifetimeManager());
            // Binds IScreenManager to ScreenManagerAccordingToScales. Every consumer of
            // IScreenManager receives this class, so replacing the implementation here changes it
            // for all of them at once.
            _container.RegisterType<IScreenManager, ScreenManagerAccordingToScales>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMoveByMouseProvider, MoveByMouseProvider>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IImportListPointsAdder, ImportListPointsAdder>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IIsogypsManager, IsogypsManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDirectContextVisualisator, DirectContextVisualisator>(new ContainerControlledLifetimeManager());
            // These temporary-graphics services are all singletons. Each consumer injected with,
            // for example, ITemporaryPointsStorage or ITopoPointsStorage gets the same object as
            // every other consumer of that interface.
            _container.RegisterType<IHighlightActionManager, HighlightActionManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITemporaryPointsSelectionManager, TemporaryPointsSelectionManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITemporaryPointsMouseHook, TemporaryPointsMouseHook>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IViewOrientationChangedManager, ViewOrientationChangedManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITemporaryPointsStorage, TemporaryPointsStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITopoPointsStorage, TopoPointsStorage>(new ContainerControlledLifetimeManager());
            // ITopoPointsDeleter resolves to TemporaryGraphicTopoPointsDeleter, and that instance
            // is shared.
            _container.RegisterType<ITopoPointsDeleter, TemporaryGraphicTopoPointsDeleter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITemporaryGraphicImagesManager, TemporaryGraphicImagesManager>(new ContainerControlledLifetimeManager());
            // ITopoPointsFactory resolves to TemporaryGraphicTopoPointsFactory as a singleton.
            _container.RegisterType<ITopoPointsFactory, TemporaryGraphicTopoPointsFactory>( new ContainerControlledLifetimeManager());
            _container.RegisterType<IMultiLangManager, MultiLangManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICurveDrawerEditSketch, CurveDrawerEditSketch>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IImportInstanceAnalyser, ImportInstanceAnalyser>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICadElementsManager, CadElementsManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICadElementFactory, CadElementFactory>(new ContainerControlledLifetimeManager());
            // ExporterFactory here is the alias for the class in ExporterFactoryNS, so this
            // mapping names the tool's own exporter factory.
            _container.RegisterType<IExporterFactory, ExporterFactory>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICadVisibilityDefiner, CadVisibilityDefiner>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidMissedPointsAdder, ToposolidMissedPointsAdder>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPublicAlignerFailureProcessor, PublicAlignerFailureProcessor>(new ContainerControlledLifetimeManager());
            // PublicAligner and PublicAlignerLogger are transient, so each resolve builds a new
            // aligner and logger. The failure processor above and the message below are
            // singletons, so every new aligner that takes them in its constructor shares those two
            // objects.
            _container.RegisterType<IPublicAligner, PublicAligner>();
            _container.RegisterType<IPublicAlignerLogger, PublicAlignerLogger>();
            _container.RegisterType<IPublicPointsAlignerMessage, PublicPointsAlignerMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IExcavationCopier, ExcavationCopier>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IAlignmentPointsExtractor, AlignmentPointsExtractor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IInPlaceCutManager, InPlaceCutManager>(new ContainerControlledLifetimeManager());
            // ICadSelector maps to CadElementCadSelector, whose class name differs from the
            // interface's. Callers see only the interface.
            _container.RegisterType<ICadSelector, CadElementCadSelector>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICadFakeElementStorage, CadFakeElementStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IInsertCadLayersWindow, InsertCadLayersWindow>(new ContainerControlledLifetimeManager());
            _container.RegisterType<INotValidSketchCurvesMessage, NotValidSketchCurvesMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICurveLoopsUniter, CurveLoopsUniter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISplitLineInitialSettingsManager, SplitLineInitialSettingsManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IVersionChecker, VersionChecker>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITopoElemCoordinateSystemCreator, TopoElemCoordinateSystemCreator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITopoElemCoordinateSystemExtractor, TopoElemCoordinateSystemExtractor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDataCopier, DataCopier>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMatchReferenceSurfacePointsInserter, MatchReferenceSurfacePointsInserter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMatchReferenceWindow, MatchReferenceWindow>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMatchReferenceIniSelector, MatchReferenceIniSelector>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMatchReferenceSurfaceFacade, MatchReferenceSurfaceFacade>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidPropertiesStorage, ToposolidPropertiesStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISplitLinesInterpolator, SplitLinesInterpolator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISplitLinePreviewManager, SplitLinePreviewManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISplitLinePreviewCreatorEndByButton, SplitLinePreviewCreatorEndByButton>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IFilterWindow, FilterWindow>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISimplifyProvider, SimplifyProvider>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ILineComparer, LineComparer>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICreasesWillBeDeletedMessage, CreasesWillBeDeletedMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICreasesExtractor, CreasesExtractor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICreaseInTopoElemStorage, CreaseInTopoElemStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICurveSelfIntersectorChecker, CurveSelfIntersectorChecker>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPointsFromCurveExtractor, PointsFromCurveExtractor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IEnvCreaseMarkStorage, EnvCreaseMarkStorage>(new ContainerControlledLifetimeManager());
            // This message has no lifetime manager, so each resolve creates a new
            // SplitLineIntersectionMessageViaTaskDialog.
            _container.RegisterType<ISpltLinesIntersectMessage, SplitLineIntersectionMessageViaTaskDialog>();
            _container.RegisterType<ISplitLinePreviewCreator, SplitLinePreviewCreator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICreaseManager, CreaseManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISplitLineSelectionProvider, SplitLineSelectionProvider>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRegeditManager, RegeditManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IFacesTransformer, FacesTransformer>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITopographySurfaceAddFaceAreaAnalyser, TopographySurfaceAddFaceAreaAnalyser>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IHostObjectAddFaceAreaAnalyser, HostObjectAddFaceAreaAnalyser>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDefaultAddFaceAreaAnalyser, DefaultAddFaceAreaAnalyser>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IAddFaceElementFactory, AddFaceElementFactory>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IAddFaceMarkStorage, AddFaceMarkStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IStateSaver, StateSaver>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidElementCreator, ToposolidElementCreator>(new ContainerControlledLifetimeManager());
            // Logger is a singleton, so every service injected with ILogger shares one logger
            // instance.
            _container.RegisterType<ILogger, Logger>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICreationFailedMessage, CreationFailedMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICurvesEndMerger, CurvesEndMerger>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICanNotRebuildOpeningsMessage, CanNotRebuildOpeningsMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IUnrepeatableOpeningsChecker, UnrepeatableOpeningsChecker>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISketchManagerWithOpenings, SketchManagerWithOpenings>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRebuildSketchMessage, RebuildSketchMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICutManager, CutManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISlabShapeEditorFailedMessage, SlabShapeEditorFailedMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidElevationManager, ToposolidElevationManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDialogBoxesSupressor, DialogBoxesSupressor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidNewPointsWillBeAddedMessage, ToposolidNewPointsWillBeAddedMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPreviewChangingFailedMessage, PreviewChangingFailedMessage>(new ContainerControlledLifetimeManager());
            // FailureProcessorFactory is a singleton, and so is each object it receives through
            // constructor injection at the time it is built.
            _container.RegisterType<IFailureProcessorFactory, FailureProcessorFactory>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISketchTessellationPointElevator, SketchTessellationPointElevator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<INoPointsInReferenceSurfaceMessage, NoPointsInReferenceSurfaceMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMeshSewer, MeshSewer>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITopoElementCreationFinaliser, TopoElementCreationFinaliser>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidFinalPropertiesSetter, ToposolidFinalPropertiesSetter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidCoordinateSystemAndPointsSaver, ToposolidCoordinateSystemAndPointsSaver>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IFinishToposolidModifier, FinishToposolidModifier>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IModifyOrCreateChecker, ModifyOrCreateChecker>(new ContainerControlledLifetimeManager());
            // CurveIntersector refers to the alias declared above, which picks the tool's own
            // class.
            _container.RegisterType<ICurveIntersector, CurveIntersector>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPointsExtrapolator, PointsExtrapolator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMeshCreationUtils, MeshCreationUtils>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPointsToCurveElevator, PointsToCurveElevator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IContourTriangulator, ContourTriangulator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IOpeningCopier, OpeningCopier>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IExtrapolatePointsMessage, ExtrapolatePointsMessage>(new ContainerControlledLifetimeManager());
            // IPointsExtractor is mapped again further down with the same class and lifetime. The
            // later call replaces this one, and the effective mapping is the same.
            _container.RegisterType<IPointsExtractor, PointsExtractor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IModifyOrCreateNewToposolidMessage, ModifyOrCreateNewToposolidMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISynchronisationManager, SynchronisationManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidPointsExtractor, ToposolidPointsExtractor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITopographysurfacePointsExtractor, TopographysurfacePointsExtractor>(new ContainerControlledLifetimeManager());
            // Same mapping as the earlier IPointsExtractor registration. Unity keeps this later
            // one, so resolves still give one shared PointsExtractor.
            _container.RegisterType<IPointsExtractor, PointsExtractor>(new ContainerControlledLifetimeManager());
            // SubstituteManager is a singleton. The copiers just below it are partly singletons
            // and partly transient.
            _container.RegisterType<ISubstituteManager, SubstituteManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISubDivisionCopier, SubDivisionCopier>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRailingHostReSetter, RailingHostReSetter>(new ContainerControlledLifetimeManager());
            // These four copiers have no lifetime manager, so each resolve builds a new one. A
            // singleton that takes one of them in its constructor keeps the instance it got when
            // it was built, for as long as the singleton lives.
            _container.RegisterType<IParametersCopierWithShared, ParametersCopierWithShared>();
            _container.RegisterType<IOverridePropertiesCopier, OverridePropertiesCopier>();
            _container.RegisterType<IExtensibleStorageSubstitutor, ExtensibleStorageSubstitutor>();
            _container.RegisterType<IDimensionAndTagsCopier, DimensionAndTagsCopier>();
            // DataSubstitutorManager is a singleton, so any transient dependency injected into its
            // constructor is created only once, when the manager is first resolved.
            _container.RegisterType<IDataSubstitutorManager, DataSubstitutorManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IChangeTopoElementTypeProvider, ChangeTopoElementTypeProvider>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPreviewChanger, PreviewChanger>(new ContainerControlledLifetimeManager());
            // From here through TopographyCoordinateSystemStorage, most mappings are transient, so
            // each consumer gets its own instance.
            _container.RegisterType<ITopographyCoordinateSystemDefiner, TopographyCoordinateSystemDefiner>();
            _container.RegisterType<ITopographyBySketchCutter, TopographyBySketchCutter>();
            _container.RegisterType<IMeshUniter, MeshUniter>();
            _container.RegisterType<IInitialSketchCurvesDefines, InitialSketchCurvesDefines>();
            _container.RegisterType<IToposolidIniSketchCurveDefiner, ToposolidIniSketchCurveDefiner>();
            _container.RegisterType<ITopographysurfaceInitialSketchDefiner, TopographysurfaceInitialSketchDefiner>();
            _container.RegisterType<IAfterNewCreationReturnEvent, AfterNewCreationSketchEventHandler>();
            _container.RegisterType<ITopographysurfaceTopoElementFactory, TopographysurfaceTopoElementFactory>();
            _container.RegisterType<IToposolidElementFactory, ToposolidElementFactory>();
            // TopographyCoordinateSystemStorage is transient, so two consumers get two separate
            // storage objects. The storage mappings around it, such as CurvesStorage, are
            // singletons.
            _container.RegisterType<ITopographyCoordinateSystemStorage, TopographyCoordinateSystemStorage>();
            // CurvesStorage is a singleton among the transient registrations around it, so every
            // consumer of ICurvesStorage shares one store.
            _container.RegisterType<ICurvesStorage,CurvesStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITopographyTopFacesDefiner, TopographyTopFacesDefiner>();
            // The fully qualified class name selects the ShortcutManager in ShortcutManagerNS. If
            // it is shortened, the short name must still resolve to that class and not to another
            // ShortcutManager.
            _container.RegisterType<IShortcutManager, UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS.ShortcutManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IEditTypePostMaster, EditTypePostMaster>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidFinishPreparer, ToposolidFinishPreparer>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMainPropertiesProvider, MainPropertiesProvider>(new ContainerControlledLifetimeManager());
            // IToposolidPropertiesView is bound to ToposolidPropertiesViewWrap as a singleton, so
            // all consumers share one view object.
            _container.RegisterType<IToposolidPropertiesView, ToposolidPropertiesViewWrap>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPropertiesManager, PropertiesManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMatchReferenceSurfaceProvider, MatchReferenceSurfaceProvider>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IReferenceSurfaceManager, ReferenceSurfaceManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IIsPointInsideDefiner, IsPointInsideDefiner>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMessageAttemptToModifyToposolidSketch, MessageAttemptToModifyToposolidSketch>(new ContainerControlledLifetimeManager());
            // UpdatersManager is a singleton, so one instance serves every consumer of
            // IUpdatersManager.
            _container.RegisterType<IUpdatersManager, UpdatersManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IExternalPointsStorage, ExternalPointsStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidCoordinateSystemStorage, ToposolidCoordinateSystemStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISketchCoordinationSystemDefiner, SketchCoordinationSystemDefiner>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IToposolidMarkStorage, ToposolidMarkStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICurvesComparer, CurvesComparer>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISketchPreviewMarkStorage, SketchPreviewMarkStorage>(new ContainerControlledLifetimeManager());
            // The edit-sketch events are transient, so each resolve gives a new event object.
            _container.RegisterType<IEditSketchReturnEvent, EditSketchReturnEvent>();
            _container.RegisterType<IEditSketchEvent, EditSketchEvent>();
            _container.RegisterType<IBorderEdgeAnalyser, BorderEdgeAnalyser>();
            // IConvexHullCreator resolves to ConvexHullCreatorCreator, and each resolve builds a
            // new one.
            _container.RegisterType<IConvexHullCreator, ConvexHullCreatorCreator>();
            _container.RegisterType<IToposolidFailurePreProcessor, ToposolidFailurePreProcessor>();
            _container.RegisterType<IToposolidSketchIntersector, ToposolidSketchIntersector>();
            _container.RegisterType<ITopoSolidsAligner, TopoSolidsAligner>();
            _container.RegisterType<IReferenceToposolidCreator, ReferenceToposolidCreator>();
            _container.RegisterType<ISketchPreviewCreator, SketchPreviewCreator>();
            _container.RegisterType<ITopoElementMainFactory, TopoElementMainFactory>();
            // Test types are registered in the same container, so ResolveMain can build a
            // ResultsView or TestsManager with their dependencies injected.
            _container.RegisterType<IResultsView, ResultsView>();
            _container.RegisterType<ITestManager, TestsManager>();
            // The two finish creators, the not-editable creator and FinishTopoCreatorFactory are
            // all transient, so each resolve builds new objects.
            _container.RegisterType<IToposolidFinishTopoCreator, TopoSolidFinishCreator>();
            _container.RegisterType<ITopographyFinishTopoCreator, RecreateTopographySurfaceFinishCreator>();
            // There is no using directive for NotEditableTopographyCreatorNS. The name starts with
            // Entities, which C# resolves through the enclosing UltimateTopographyEditTool
            // namespace.
            _container.RegisterType<Entities.CommonToolsNS.NotEditableTopographyCreatorNS.INotEditableTopographyCreator, Entities.CommonToolsNS.NotEditableTopographyCreatorNS.NotEditableTopographyCreator>();
            _container.RegisterType<IFinishTopoCreatorFactory, FinishTopoCreatorFactory>();
            _container.RegisterType<IPointsComparer, PointsComparer>();
            _container.RegisterType<ICurveSplitter, CurveSplitter>();
            _container.RegisterType<IVisibleContourUniter, VisibleContourUniter>();
            _container.RegisterType<IVisibleContoursDefiner, VisibleContoursDefiner>();
            _container.RegisterType<IVisiblePointsDefiner, VisiblePointsDefiner>();
            // IToposolidBoundariesExtender resolves to SketchToposolidBoundaryExtender, with a new
            // instance per resolve.
            _container.RegisterType<IToposolidBoundariesExtender, SketchToposolidBoundaryExtender>();
            _container.RegisterType<IToposolidSketchManager, ToposolidSketchManager>();
            _container.RegisterType<ISketchLoopsCollector, SketchLoopsCollector>();
            _container.RegisterType<ISketchLoopsNestedManager, SketchLoopsNestedManager>();
            _container.RegisterType<ISketchManager, SketchManager>();
            _container.RegisterType<IFromFaceInitialSettingsManager, FromFaceInitialSettingsManager>();
            _container.RegisterType<IFromEdgeInitialSettingsManager, FromEdgeInitialSettingsManager>();
            // IAddLineInitialSettingsManager here is the alias declared above, which fixes it to
            // the AddLine namespace.
            _container.RegisterType<IAddLineInitialSettingsManager, AddLineInitialSettingsManager>();
            _container.RegisterType<IPointsSelectionInitialSettingsManager, PointsSelectionInitialSettingsManager>();
            _container.RegisterType<IAddPointsInitialSettingsManager, AddPointsInitialSettingsManager>();
            _container.RegisterType<IElevationTypeElementsManager, ElevationTypeElementsManager>();
            _container.RegisterType<ISlopePathInitialSettingsManager, SlopePathInitialSettingsManager>();
            // InitialSettingsManager is a singleton, while the per-mode settings managers
            // registered just above are transient. A per-mode manager passed into the singleton's
            // constructor is built once and then kept for the singleton's lifetime.
            _container.RegisterType<IInitialSettingsManager, InitialSettingsManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IViewChangeManager, ViewChangeManager>();
            _container.RegisterType<IInsertMidPointsSelectionPreviewCreator, InsertMidPointsSelectionPreviewCreator>();
            _container.RegisterType<IInitialTopoChecker, InitialTopoChecker>();
            _container.RegisterType<IMessageOutsideRevitBoundaries, MessageOutsideRevitBoundaries>();
            _container.RegisterType<ISketchPlaneManager, SketchPlaneManager>();
            _container.RegisterType<IPointsAligner, PointsAligner>();
            _container.RegisterType<IAlignPointsFaceCollector, AlignPointsFaceCollector>();
            _container.RegisterType<IPointsAlignManager, PointsAlignManager>();
            // KeyInterception is the alias for the tool's class. It is transient, so each resolve
            // builds a new interceptor.
            _container.RegisterType<IKeyInterception, KeyInterception>();
            _container.RegisterType<ISpecifySurfaceMouseHook, SpecifySurfaceMouseHook>();
            _container.RegisterType<ISketchPlaneCreator, SketchPlaneCreator>();
            _container.RegisterType<ISpecifySurfaceRegionPreviewCreator, SpecifySurfaceRegionPreviewCreator>();
            _container.RegisterType<ISpecifySurfaceRegionPointsGetter, SpecifySurfaceRegionPointsGetter>();
            _container.RegisterType<ISpecifySurfaceRegionBordersManager, SpecifySurfaceRegionBordersManager>();
            _container.RegisterType<ISpecifySurfaceRegionManager, SpecifySurfaceRegionManager>();
            _container.RegisterType<IConnectFaceSorter, ConnectFaceSorter>();
            // IFacesAdderSelectionProvider maps to NewFacesAdderSelectionProvider, created anew on
            // every resolve.
            _container.RegisterType<IFacesAdderSelectionProvider, NewFacesAdderSelectionProvider>();
            _container.RegisterType<IFaceCollector, FaceCollector>();
            _container.RegisterType<IMeshTriangleElementSorter, MeshTriangleElementSorter>();
            _container.RegisterType<IFaceSubAreaAnalyser, FaceSubAreaAnalyser>();
            _container.RegisterType<IFinishWithoutInsertMessage, FinishWithoutInsertMessage>();
            _container.RegisterType<IThinLinesManager, ThinLinesManager>();
            // This transient mapping is the one the static SurfaceFromEdgeMarkStorage property
            // resolves.
            _container.RegisterType<ISurfaceFromEdgeMarkStorage, SurfaceFromEdgeMarkStorage>();
            _container.RegisterType<IIniViewStateProvider, IniViewStateProvider>();
            // ITopoBordersAnalyser resolves to TopoBordersThroughIndexes, with a new instance per
            // resolve.
            _container.RegisterType<ITopoBordersAnalyser, TopoBordersThroughIndexes>();
            _container.RegisterType<IMeshToSolidCreator, MeshToSolidCreator>(new ContainerControlledLifetimeManager());
            // TopoSimplifier is the alias for the tool's class, shared as a singleton.
            _container.RegisterType<ITopoSimplifier, TopoSimplifier>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IWindowLocationProvider, WindowLocationProvider>();
            // The full name picks the ViewNavigator in ViewNavigatorNS. It is registered as a
            // singleton.
            _container.RegisterType<IViewNavigator, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.ViewNavigator>(new ContainerControlledLifetimeManager());
            // IUndoRedoManager maps to QuickUndoRedoManager as a singleton, so undo data lives in
            // one object for the container's lifetime.
            _container.RegisterType<IUndoRedoManager, QuickUndoRedoManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IOverrideSettingsManager, OverrideSettingsManager>();
            _container.RegisterType<ITopoDependentElementsRecreator, TopoDependentElementsRecreator>();
            _container.RegisterType<IParametersCopier, ParametersCopier>();
            _container.RegisterType<ISplitTopoRebuilder, SplitTopoRebuilder>();
            // IPointsOutsideTheBoundaryMessage maps to PointNotInTopoBoundary, with a new instance
            // per resolve.
            _container.RegisterType<IPointsOutsideTheBoundaryMessage, PointNotInTopoBoundary>();
            _container.RegisterType<ITopoFailurePreProccesors, TopoFailurePreProccesors>();
            // CurveTessellator is transient. The static CurveTessellator property therefore builds
            // a new one on every read.
            _container.RegisterType<ICurveTessellator, CurveTessellator>();
            _container.RegisterType<ISelectionManager, SelectionManager>();
            _container.RegisterType<IPreselectionSetManager, PreselectionSetManager>();
            _container.RegisterType<IHighlightElementFactory, HighlightElementFactory>();
            _container.RegisterType<ICurvesCollector, CurvesCollector>();
            _container.RegisterType<IConnectedElementFactoriesFactory, ConnectedElementFactoriesFactory>();
            _container.RegisterType<IConnectedElementFactory, ConnectedElementFactory>();
            // IBoundingBoxIntersector is registered again further down without a lifetime manager.
            // That later call replaces this singleton mapping.
            _container.RegisterType<IBoundingBoxIntersector, BoundingBoxIntersector>(new ContainerControlledLifetimeManager());
            // ReferenceComparer is the alias declared above. The mapping is transient.
            _container.RegisterType<IReferenceComparer, ReferenceComparer>();
            _container.RegisterType<IMeshToSolid, MeshToSolid>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IAddLinesSelectionProvider, AddLinesSelectionProvider>();
            _container.RegisterType<ISurfaceFromEdgeCollector, SurfaceFromEdgeCollector>();
            _container.RegisterType<ISurfaceFromEdgeCurveSetFactory, SurfaceFromEdgeCurveSetFactory>();
            _container.RegisterType<ISurfaceFromEdgeCurveSetCollector, SurfaceFromEdgeCurveSetCollector>();
            // ILineEqualityComparer resolves to
            // RtreeLineEqualityComparerRemoveOnlyOneFromDuplicates, with a new instance per
            // resolve.
            _container.RegisterType<ILineEqualityComparer, RtreeLineEqualityComparerRemoveOnlyOneFromDuplicates>();
            _container.RegisterType<ISurfaceFromEdgeSelectionProvider, SurfaceFromEdgeSelectionProvider>();
            _container.RegisterType<IInsertMidPointsPreviewCreator, InsertMidPointsPreviewCreator>();
            _container.RegisterType<IInsertMidPointsLinesIntersector, InsertMidPointsLinesIntersector>();
            _container.RegisterType<IInsertMidPointsSelectionProvider, InsertMidPointsSelectionProvider>();
            // ResourceFactory is a singleton, so one instance serves every consumer.
            _container.RegisterType<IResourceFactory, ResourceFactory>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISlopePathPreviewCreator, SlopePathPreviewCreator>();
            _container.RegisterType<ISlopePathLineIntersector, SlopePathLineIntersector>();
            // IFamilyInserter resolves to InsertMidPointsPointsBySelection, created anew on every
            // resolve.
            _container.RegisterType<IFamilyInserter, InsertMidPointsPointsBySelection>();
            _container.RegisterType<ILineMeasureAddingUpdater, LineMeasureAddingUpdater>();
            _container.RegisterType<ISlopePathFromPointProvider, SlopePathFromPointProvider>();
            _container.RegisterType<IRTreeXYZComparer, RTreeXYZComparer>();
            _container.RegisterType<IFacesAdder, FacesAdder>();
            _container.RegisterType<IAddPointsPreviewManager, AddPointsPreviewManager>();
            _container.RegisterType<IPointsAdder, PointsAdder>();
            _container.RegisterType<ITopographySplitter, TopographySplitter>();
            // ILinesCollector maps to TwoEndsLineCollector, with a new instance per resolve.
            _container.RegisterType<ILinesCollector,TwoEndsLineCollector>();
            _container.RegisterType<IGetConnectedPointsPointsManager, GetConnectedPointsPointsManager>();
            _container.RegisterType<IDistanceAnalyser, DistanceAnalyser>();
            _container.RegisterType<IGetConnectedPointSelectionProvider, GetConnectedPointSelectionProvider>();
            _container.RegisterType<IPointMovePlaneManager, PointMovePlaneManager>();
            _container.RegisterType<IBoxPreviewCreator, BoxPreviewCreator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPointsMover, PointsMover>();
            _container.RegisterType<ITabHook, TabHook>();
            // ITimer maps to InnerTimer without a lifetime manager. This is why the static Timer
            // property gives a different timer on each read.
            _container.RegisterType<ITimer, InnerTimer>();
            _container.RegisterType<IPreliminaryPathBuilder, PreliminaryPathBuilder>();
            _container.RegisterType<IMinimalDistanceAnalyser, MinimalDistanceAnalyser>();
            _container.RegisterType<IPathAnalyser, PathAnalyser>();
            _container.RegisterType<IHighlightedTopoElementsManager, HighlightedTopoElementsManager>();
            _container.RegisterType<ITopoPointsCollector, TopoPointsCollector>();
            _container.RegisterType<IMoveByArrowDirectionDefiner, MoveByArrowDirectionDefiner>();
            _container.RegisterType<IHooksOrganiser, HooksOrganiser>();
            _container.RegisterType<IPointsAdjuster, PointsAdjuster>();
            // Unity keeps the later default mapping for an interface, so this transient mapping is
            // the one that resolves of IBoundingBoxIntersector use, and each resolve builds a new
            // BoundingBoxIntersector.
            _container.RegisterType<IBoundingBoxIntersector, BoundingBoxIntersector>();
            _container.RegisterType<IMessagePoster, MessagePoster>();
            _container.RegisterType<IUnitsConverter, UnitsConverter>();
            // ViewModelManager and MainViewModelManager below are both singletons, so each
            // consumer of either interface shares that one instance.
            _container.RegisterType<IViewModelManager, ViewModelManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICoordinateTransformer, CoordinateTransformer>();
            _container.RegisterType<IClickSimulator, ClickSimulator>();
            _container.RegisterType<ISoundsManager, SoundsManager>();
            _container.RegisterType<IRegistryManager, RegistryManager>();
            // PressKey is transient. This matches the static PressKey property building a new
            // object on each read.
            _container.RegisterType<IPressKey, PressKey>();
            _container.RegisterType<IPointsSelector, PointsSelector>();
            // ViewSetter is a singleton, shared between the static property and injection.
            _container.RegisterType<IViewSetter, ViewSetter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMainViewModelManager, MainViewModelManager>(new ContainerControlledLifetimeManager());
            // Shared. Every resolve, including the static CurrentState property, gets the same
            // state.
            _container.RegisterType<ICurrentState, CurrentState>(new ContainerControlledLifetimeManager());
            // TopoManager, ProjectTolerance and RectangleCreator are transient, so each resolve
            // builds a new instance.
            _container.RegisterType<ITopoManager, TopoManager>();
            _container.RegisterType<IProjectTolerance, ProjectTolerance>();
            _container.RegisterType<IRectangleCreator, RectangleCreator>();
            // MarkStorage and DirectShapeCreator are singletons, so the static properties and
            // injected references share them.
            _container.RegisterType<IMarkStorage, MarkStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDirectShapeCreator, DirectShapeCreator>(new ContainerControlledLifetimeManager());
            // Shared. This backs the static InterfaceManager property, which its Init prepares.
            _container.RegisterType<IInterfaceManager, InterfaceManager>(new ContainerControlledLifetimeManager());
            // MainSelectionProvider, RevitWindow and TopoSelector are transient, so every resolve
            // gives a new instance.
            _container.RegisterType<IMainSelectionProvider, MainSelectionProvider>();
            _container.RegisterType<IRevitWindow, RevitWindow>();
            _container.RegisterType<ITopoSelector, TopoSelector>();
            // FiltersFactory is the last registration. It is a singleton, which the static
            // FiltersFactory property returns.
            _container.RegisterType<IFiltersFactory, FiltersFactory>(new ContainerControlledLifetimeManager());
        }       
    }
}
