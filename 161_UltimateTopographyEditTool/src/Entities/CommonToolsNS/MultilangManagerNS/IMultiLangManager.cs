using System.Windows.Media;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS
{
    /// <summary>
    /// Supplies interface text by key and the tool icon; call Init before reading values.
    /// </summary>
    internal interface IMultiLangManager
    {
        void Init();

        string GetValue(MultiLangKey multiLangKey);

        ImageSource GetIconImageSource();
    }

    /// <summary>
    /// Keys for every piece of interface text in the tool.
    /// </summary>
    public enum MultiLangKey
    {
        /// <summary>
        /// Keys here cover the main window and its editing controls.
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
        /// Keys from here on cover messages, selection prompts, transaction names and the later
        /// panels.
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
        AlignToposolid
    }
}
