/*
 * Keys that IMultiLangTranslator.Translate2 turns into displayed strings. Members are grouped
 * loosely by name prefix (Msg, Tltp, ChkBx, Lbl, Btn), though some Tltp and Btn keys sit inside
 * other groups.
 */
namespace CurveDrawerNS.Entities.MultilangManagerNS {
    /// <summary>
    /// Underlying int values are implicit and follow declaration order from 0. Inserting or
    /// reordering a member renumbers every member after it, so any integer value stored or mapped
    /// elsewhere would point at a different string. Appending at the end keeps existing values.
    /// </summary>
    public enum MultiLangKey : int
    {
        /// <summary>
        /// Value 0, and so also the value of an unset MultiLangKey.
        /// </summary>
        MsgModifyCurve,
        MsgCancelSketchThenRestore,
        Modify,
        MsgClickEndPoint,
        MsgClickStartPoint,
        MsgSelectSecondLineToTrimExtend,
        MsgSelectLineToTrimExtend,
        MsgSelectFirstLineToTrimExtend,
        MsgSelectReferenceToTrimExtend,
        MsgSelectEntityToAlign,
        MsgSelectReferenceToAlign,
        MsgPickEndPointReflection,
        MsgPickStartPointReflection,
        MsgPickAxisReflection,
        MsgSelectCurveToOffset,
        MsgSelectSecondPoint,
        MsgSelectFirstPoint,
        MsgSelectCurve,
        MsgSelectElementToSplit,
        MsgSketchIsEmpty,
        MsgQuitSketching,
        MsgLinesCannotIntersectEachOther,
        MsgSketchIsInvalid,
        MsgLinesMustBeClosedLoops,
        MsgCantKeepElementJoined,
        BtnUnjoinElements,
        MsgElementsWillBeUnjoined,
        MsgThisViewIsNotSuitableForSketchEditing,
        TtlSketchDiscarded,
        MsgQuittingCannotBeUndone,
        MsgDragArcRadius,
        MsgSelectFirstLine,
        MsgSelectSecondLine,
        /// <summary>
        /// First Tltp key, value 33 (its position counting from MsgModifyCurve at 0).
        /// </summary>
        TltpOffset,
        TltpMirrorPickAxis,
        TltpMirrorDrawAxis,
        TltpMove,
        TltpTrimExtendToCorner,
        TltpSplitElement,
        TltpCopy,
        TltpTrimExtendSingleElement,
        TltpDelete,
        TltpCancelEditMode,
        TltpFinishEditMode,
        TltpModify,
        TltpLine,
        TltpRectangle,
        TltpCircle,
        TltpStartEndRadiusArc,
        TltpTangentEndArc,
        TltpFilletArc,
        TltpHermitSpline,
        TltpSpline,
        TltpEllipse,
        TltpPartialEllipse,
        TltpPickLines,
        TltpPasteFromClipboard,
        TltpAlignedToSelectedLevels,
        TltpAlignedToSelectedViews,
        TltpAlignedToCurrentView,
        TltpAlignedToSamePlace,
        TltpAlignedToPickedLevel,
        TltpCopyToClipboard,
        TltpCutToClipboard,
        TltpRotate,
        TltpAlign,
        /// <summary>
        /// Value 66; the check box and label keys follow from here.
        /// </summary>
        ChkBxMultiple,
        ChkBxCopy,
        ChkBxConstrain,
        ChkBxDisjoin,
        ChkBxChain,
        LblOffset,
        ChkBxRadius,
        RbGraphical,
        ChkBxNumerical,
        LbAngle,
        LblCenterOfRotation,
        BtnPlace,
        BtnDefault,
        LblArcRadius,
        LblAssociatedCurve,
        BtnCurveSettings,
        LblType,
        LblLength,
        LblAValue,
        LblDefaultRadius,
        LblSpiralIn,
        LblRadius,
        LblSpiralOut,
        BtnOk,
        BtnCancel,
        TltpFilletCurve,
        TltpTangentEndCurve,
        BtnFinishSketch,
        BtnCancelSketch,
        LblArc,
        LblClothoid,
        LblBloss,
        LblCubicParabola,
        LblSinusoidalCurves,
        LblSineHalfWaveDiminishingTangent,
        LblJapaneseCubic,
        LblBiquadratic,
        /// <summary>
        /// Last member, value 103, so the enum holds 104 keys.
        /// </summary>
        LblVarious
    }

}
