/*
 * Looks up strings by key. Init takes no arguments, GetValue maps one MultiLangKey member to a
 * string, and GetIconImageSource returns a WPF ImageSource, which is why System.Windows.Media is
 * imported. The MultiLangKey enum sits in the same file and is public while the interface is
 * internal. Other assemblies can therefore name keys but cannot reach the manager. No enum member
 * has an explicit value.
 */
using System.Windows.Media;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS
{
    internal interface IMultiLangManager
    {
        void Init();

        /// <summary>
        /// The only keys GetValue can be asked for are the MultiLangKey members, so adding a new
        /// string means adding a member to the enum.
        /// </summary>
        string GetValue(MultiLangKey multiLangKey);

        ImageSource GetIconImageSource();
    }

    /// <summary>
    /// Members get implicit ints from 0 in declaration order: TitleMainWindow is 0, BtnPlacePoint
    /// is 1 and BtnFromEdge is 3. Inserting a member before the end renumbers every later one,
    /// which matters wherever a key is stored, cast or compared as a number.
    /// </summary>
    public enum MultiLangKey
    {
        /// <summary>
        /// Several names share a leading prefix such as Btn, Lb, Rb or Chk. The prefix is only part
        /// of the identifier and carries no separate value.
        /// </summary>
        TitleMainWindow, BtnPlacePoint, BtnAddLine, BtnFromEdge, BtnPickFace, 
        BtnInsertMidPoints, BtnSlopePath, BtnCancel, BtnFinish, BtnInsertPoints,
        LbAccuracy, RbWholeFace, RbSpecifyMesh, LbHeightOffset,
        BtnAddLines, LbCadSource, LbSelectCadSource, LbLinesSelected, LbPoints,
        RbSmartPoint, RbCustomSettings, LbDensity, LbArc, LbPointsOnBoundary,
        LbGetConnectedPoints, LbElevation, LbChangeElevation, LbPointsSelected,
        BtnInterpolate, ChkMultiple, LbVerticalAlign, RbElevation,
        RbSlope, LbStart, LbEnd, LbSlope, RbWholeEdge, RbOnePoint, ChkChain,
        ChkContours, BtnCheckAll, BtnCheckNone, BtnInvert, BtnOk,
        
        /// <summary>
        /// The blank line before this block does not affect numbering; the ints run on without a
        /// gap from the previous member.
        /// </summary>
        MsgTopoLessThanThreePoints, MsgOutsideRevitBoundaries, 
        MsgPointNotInTopoBoundary, BtnPointNotInTopoBoundary, TransactionCaption,
        GroupBoundaryPoints, GroupInternalPoints, SlCadImport, TxbThereAreNoCadImport,
        TxbInsertHighlightPoints, SlFirstTopoSurfPoint, SlSecondTopoSurfPoint,
        SlSelectFaceOrTopo, SlClickToAddPoint, SlSecondBorderTopoSurfPoint, 
        SlFirstBorderTopoSurfPoint, SlSelectFace, SlFirstPoint, SlSecondPoint,
        SlTopographySurfPoints, SlSpecifyPoint, DstBetweenPoints,
        DivideLineIntoSegments,  LbApplySelectionRegion, LbDrawSelectionRegion,
        LbVaries, TxbThereAreNoSuitableElementsInsideCad, GroupInternalOrigin,
        GroupProjectBasePoint, GroupRelativeSurface, GroupSurveyPoint,
        BtnMatchReferenceSurface, LbDrawSplitLine, LbSimplify, SwitchToposurface, 
        SwitchToposolid, BtnMainProperties, BtnEditSketch, BtnResetSketch,
        LbCategory, LbCount, BtnApply, LbTotalSelectedItems, LbGetFromCadSymbol,
        ChkInsertAsSplitLines, LbPointElevation, RbReplaceAllPoints, 
        RbCombineWithExistingRefSurface, LbPointsInSelectedRefSurface,
        BtnSimplify, LbInternalPointsDefineTopoElement, LbPointsToKeep,
        LbSimplifiedTopoElementWillUseApproximately, LbInsertSplitLines,
        LbAlongSurface, LbAbsolute, LbOffsetFromSurface, LbElevationBase,
        LbSelectTheToolYouNeed, BtnEditType, LbConstraints, LbLevel,
        LbHeightOffsetFromLevel, LbSlabShapeEdit, LbCurvedEdgeCondition,
        LbIdentityData, LbComments, LbMark, LbPhasing, LbPhaseCreated,
        /// <summary>
        /// Names built from one base word with different prefixes, such as Main, Modify and Create,
        /// or Msg and BtnMsg, are separate members with separate values.
        /// </summary>
        LbPhaseDemolished, MainTransactionName, GroupSplitLines, MainMsgModifyOrCreateNewToposolid,
        ModifyMsgModifyOrCreateNewToposolid, CreateMsgModifyOrCreateNewToposolid,
        TxbInsertPreliminarySplitLines, MsgInPlaceVoidCuts, MsgPublicPointsAligner,
        BtnMsgPublicPointsAligner, MsgCanNotRebuildOpenings, BtnMsgCanNotRebuildOpenings,
        MsgCreasesWillBeDeleted, BtnMsgCreasesWillBeDeleted, MsgCreationFailed,
        MsgMatchReferenceSurfaceExtrapolation, BtnMsgMatchReferenceSurfaceExtrapolation,
        MsgTopoToolsExtrapolatePoints, AutomaticallyChangeTopoToolsExtrapolatePoints,
        ExtrapolateReferenceTopoToolsExtrapolatePoints, ExtrapolateSlopesTopoToolsExtrapolatePoints,
        ContinueEditingTopoToolsExtrapolatePoints, MsgAttemptToModifyToposolidSketch,
        BtnMsgAttemptToModifyToposolidSketch, MsgToposolidNoPointsInReferenceSurface,
        MsgTopographyNoPointsInReferenceSurface, MsgNotValidSketchCurves, 
        BtnMsgNotValidSketchCurves, MsgFailedToConvert, MsgRebuildSketch,
        RebuildMsgRebuildSketch, ExcludeMsgRebuildSketch, MsgSlabShapeEditorFailed,
        MsgTheOperationWasCancelled, MsgCantCreateOverlappingSplitLines,
        MsgToposolidNewPointsWillBeAdded, MsgThereIsNotEnoughDataToCreateElement,
        SlSelectElements, TransNameMatchReferenceSurface, LbMatchRefSurface,
        LbSelectReference, RbCombinePoints, SlSelectReferenceToposolid, 
        TxtConformToCurve, TxtProjectToSide, MsgInvalidOrderOfPhases,
        TxtSeriousErrorOccurred, TxtProgress, BtnAddPointsImportList, CreatePointsFail,
        AlignToposolid,
        /// <summary>
        /// Keys of the tool's messages, prompts and panels.
        /// </summary>
        AddLinesCADSelectorMessage, BORDER_POINTS, C519, CadElementsNotExist,
        /// <summary>
        /// These names mix casing styles, underscores and codes, and are used exactly as written.
        /// Renaming a member breaks every caller that names it.
        /// </summary>
        CanNotRebuildOpeningsEraseBrokenHoles, CanNotRebuildOpeningsErrorMessage,
        CreaseConnectingErrorMessage, CreasesMessage, CreationFailedMessage,
        DoYouWantModifyPreviousToposolid, ElevationTypeBasePoint, ElevationTypeInternalOrigin,
        /// <summary>
        /// No here and Yes further down are independent members; their ints differ only by position
        /// in the list.
        /// </summary>
        ElevationTypeRelative, ElevationTypeSurveyPoint, Err003, Err004, Err005, Err007, Error,
        ExtrapolatePointsAverageBtn, ExtrapolatePointsHorizontalBtn, ExtrapolatePointsLineArcBtn,
        ExtrapolatePointsLowestBtn, ExtrapolatePointsMessage, GROUP_OF_POINTS,
        InsertCadLayersViewNoLayersMessage, InvalidElevationsEraseBrokenObjects,
        InvalidElevationsErrorMessage, MessageCreeseBtn, No,
        PhaseCreatedLaterThanPhaseDemolishedError, PhaseDemolishedEarlierThanPhaseCreatedError,
        PointConnectingErrorMessage, ProgressBarElementAligningTitleStringKey, SPLIT_LINES,
        ScopeBoxesErName, ScopeBoxesErText, SelectAPoint, SelectAnchorPoint, SelectElement,
        SelectElementOnTerrain, SelectFaceForAlign, SelectNewPosition,
        SelectReferenceSurfaceMessage, SelectTopoErrorWM, SelectionNotPerformed,
        Sketch_warning_error, SomeToposolidNotCoverTitle, SpotCurveEdgeConditionFixedEnd,
        SpotCurveEdgeConditionFreeEnd, TextBlockError, TooltipClickOnBorderOfSlab,
        ToposolidNotAllowedInThisVersion, TransactionGroup_MatchReferenceSurfaceCommand, Txt03, Yes,
        erick_lickliter_9046, harold_d_egan_jr_PC_0053, harold_d_egan_jr_PC_0054,
        harold_d_egan_jr_PC_0055, harold_d_egan_jr_PC_0056, harold_d_egan_jr_PC_0057,
        harold_d_egan_jr_PC_0058, harold_d_egan_jr_PC_0059, harold_d_egan_jr_PC_0060,
        harold_d_egan_jr_PC_0061
    }
}
