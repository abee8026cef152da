/*
 * Supplies the curve drawer's interface texts, keyed by MultiLangKey: prompts shown while picking
 * or sketching, tooltips for each drawing and modify tool, and the labels, checkboxes and buttons
 * of its dialogs. Each text is read from ResourceDecoder by a numeric id when a table is built, so
 * all decoding happens during construction and later lookups only read the dictionary. The table
 * constructed most recently is published through the static Instance, and GetInstance creates a
 * table when none exists. The dictionary reaches LanguageTableBase only through the overridden
 * Texts property.
 */
using System.Collections.Generic;
using CurveDrawerNS.Entities.MultilangManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The entries are fixed in this class. A new key needs both a MultiLangKey member and an entry in
/// _texts, or this table holds no text for it.
/// </summary>
internal sealed class MultiLangTable : LanguageTableBase
{
    private MultiLan.MultiLan _multiLan;

    /// <summary>
    /// This property is static, so every table shares it, and each constructor run overwrites it.
    /// After two tables are built, it refers to the second one. It stays null until the first table
    /// is constructed.
    /// </summary>
    public static MultiLangTable Instance { get; private set; }

    /// <summary>
    /// The field initializer builds this dictionary for each instance and runs before the
    /// constructor body, so every new table decodes each resource id again and gets its own
    /// dictionary. The initializer calls Add for each entry, so listing a key twice would throw
    /// ArgumentException during construction and leave Instance unchanged. TltpCopy and ChkBxCopy
    /// share one resource id, so the copy tooltip and the copy checkbox always show the same text.
    /// Giving either of them its own wording needs a separate id, not a change to the shared one.
    /// </summary>
    private Dictionary<MultiLangKey, string> _texts = new Dictionary<MultiLangKey, string>()
    {
        { MultiLangKey.MsgClickEndPoint, ResourceDecoder.GetString(-359533890) },
        { MultiLangKey.MsgClickStartPoint, ResourceDecoder.GetString(-359533926) },
        { MultiLangKey.MsgSelectSecondLineToTrimExtend, ResourceDecoder.GetString(-359533884) },
        { MultiLangKey.MsgSelectLineToTrimExtend, ResourceDecoder.GetString(-359533784) },
        { MultiLangKey.MsgSelectFirstLineToTrimExtend, ResourceDecoder.GetString(-359533803) },
        { MultiLangKey.MsgSelectReferenceToTrimExtend, ResourceDecoder.GetString(-359533704) },
        { MultiLangKey.MsgSelectEntityToAlign, ResourceDecoder.GetString(-359533645) },
        { MultiLangKey.MsgSelectReferenceToAlign, ResourceDecoder.GetString(-359533670) },
        { MultiLangKey.MsgPickEndPointReflection, ResourceDecoder.GetString(-359533618) },
        { MultiLangKey.MsgPickStartPointReflection, ResourceDecoder.GetString(-359534539) },
        { MultiLangKey.MsgPickAxisReflection, ResourceDecoder.GetString(-359534490) },
        { MultiLangKey.MsgSelectCurveToOffset, ResourceDecoder.GetString(-359534526) },
        { MultiLangKey.MsgSelectSecondPoint, ResourceDecoder.GetString(-359534425) },
        { MultiLangKey.MsgSelectFirstPoint, ResourceDecoder.GetString(-359534403) },
        { MultiLangKey.MsgSelectCurve, ResourceDecoder.GetString(-359534446) },
        { MultiLangKey.MsgSelectElementToSplit, ResourceDecoder.GetString(-359534367) },
        { MultiLangKey.MsgSketchIsEmpty, ResourceDecoder.GetString(-359534386) },
        { MultiLangKey.MsgQuitSketching, ResourceDecoder.GetString(-359534375) },
        { MultiLangKey.MsgLinesCannotIntersectEachOther, ResourceDecoder.GetString(-359534286) },
        { MultiLangKey.MsgSketchIsInvalid, ResourceDecoder.GetString(-359534258) },
        { MultiLangKey.MsgLinesMustBeClosedLoops, ResourceDecoder.GetString(-359534169) },
        { MultiLangKey.MsgCantKeepElementJoined, ResourceDecoder.GetString(-359534089) },
        { MultiLangKey.BtnUnjoinElements, ResourceDecoder.GetString(-359534123) },
        { MultiLangKey.MsgElementsWillBeUnjoined, ResourceDecoder.GetString(-359530961) },
        { MultiLangKey.MsgThisViewIsNotSuitableForSketchEditing, ResourceDecoder.GetString(-359530993) },
        { MultiLangKey.TtlSketchDiscarded, ResourceDecoder.GetString(-359530886) },
        { MultiLangKey.MsgQuittingCannotBeUndone, ResourceDecoder.GetString(-359530923) },
        { MultiLangKey.MsgDragArcRadius, ResourceDecoder.GetString(-359530853) },
        { MultiLangKey.MsgSelectFirstLine, ResourceDecoder.GetString(-359530815) },
        { MultiLangKey.MsgSelectSecondLine, ResourceDecoder.GetString(-359530791) },
        { MultiLangKey.TltpOffset, ResourceDecoder.GetString(-359537243) },
        { MultiLangKey.TltpMirrorPickAxis, ResourceDecoder.GetString(-359530690) },
        { MultiLangKey.TltpMirrorDrawAxis, ResourceDecoder.GetString(-359530729) },
        { MultiLangKey.TltpMove, ResourceDecoder.GetString(-359537103) },
        { MultiLangKey.TltpTrimExtendToCorner, ResourceDecoder.GetString(-359530644) },
        { MultiLangKey.TltpSplitElement, ResourceDecoder.GetString(-359530688) },
        { MultiLangKey.TltpCopy, ResourceDecoder.GetString(-359530660) },
        { MultiLangKey.TltpTrimExtendSingleElement, ResourceDecoder.GetString(-359530589) },
        { MultiLangKey.TltpDelete, ResourceDecoder.GetString(-359537393) },
        { MultiLangKey.TltpCancelEditMode, ResourceDecoder.GetString(-359530610) },
        { MultiLangKey.TltpFinishEditMode, ResourceDecoder.GetString(-359530599) },
        { MultiLangKey.TltpModify, ResourceDecoder.GetString(-359530512) },
        { MultiLangKey.TltpLine, ResourceDecoder.GetString(-359530555) },
        { MultiLangKey.TltpRectangle, ResourceDecoder.GetString(-359536841) },
        { MultiLangKey.TltpCircle, ResourceDecoder.GetString(-359530552) },
        { MultiLangKey.TltpStartEndRadiusArc, ResourceDecoder.GetString(-359530531) },
        { MultiLangKey.TltpTangentEndArc, ResourceDecoder.GetString(-359531472) },
        { MultiLangKey.TltpFilletArc, ResourceDecoder.GetString(-359531510) },
        { MultiLangKey.TltpHermitSpline, ResourceDecoder.GetString(-359531493) },
        { MultiLangKey.TltpSpline, ResourceDecoder.GetString(-359531401) },
        { MultiLangKey.TltpEllipse, ResourceDecoder.GetString(-359531400) },
        { MultiLangKey.TltpPartialEllipse, ResourceDecoder.GetString(-359531446) },
        { MultiLangKey.TltpPickLines, ResourceDecoder.GetString(-359531356) },
        { MultiLangKey.TltpPasteFromClipboard, ResourceDecoder.GetString(-359531339) },
        { MultiLangKey.TltpAlignedToSelectedLevels, ResourceDecoder.GetString(-359531384) },
        { MultiLangKey.TltpAlignedToSelectedViews, ResourceDecoder.GetString(-359531287) },
        { MultiLangKey.TltpAlignedToCurrentView, ResourceDecoder.GetString(-359531319) },
        { MultiLangKey.TltpAlignedToSamePlace, ResourceDecoder.GetString(-359531221) },
        { MultiLangKey.TltpAlignedToPickedLevel, ResourceDecoder.GetString(-359531249) },
        { MultiLangKey.TltpCopyToClipboard, ResourceDecoder.GetString(-359531167) },
        { MultiLangKey.TltpCutToClipboard, ResourceDecoder.GetString(-359531143) },
        { MultiLangKey.TltpRotate, ResourceDecoder.GetString(-359537279) },
        { MultiLangKey.TltpAlign, ResourceDecoder.GetString(-359537355) },
        { MultiLangKey.ChkBxMultiple, ResourceDecoder.GetString(-359531184) },
        { MultiLangKey.ChkBxCopy, ResourceDecoder.GetString(-359530660) },
        { MultiLangKey.ChkBxConstrain, ResourceDecoder.GetString(-359531101) },
        { MultiLangKey.ChkBxDisjoin, ResourceDecoder.GetString(-359533567) },
        { MultiLangKey.ChkBxChain, ResourceDecoder.GetString(-359531085) },
        { MultiLangKey.LblOffset, ResourceDecoder.GetString(-359531129) },
        { MultiLangKey.ChkBxRadius, ResourceDecoder.GetString(-359531127) },
        { MultiLangKey.RbGraphical, ResourceDecoder.GetString(-359531109) },
        { MultiLangKey.ChkBxNumerical, ResourceDecoder.GetString(-359531029) },
        { MultiLangKey.LbAngle, ResourceDecoder.GetString(-359531013) },
        { MultiLangKey.LblCenterOfRotation, ResourceDecoder.GetString(-359531060) },
        { MultiLangKey.BtnPlace, ResourceDecoder.GetString(-359531995) },
        { MultiLangKey.BtnDefault, ResourceDecoder.GetString(-359531991) },
        { MultiLangKey.LblArcRadius, ResourceDecoder.GetString(-359531973) },
        { MultiLangKey.LblAssociatedCurve, ResourceDecoder.GetString(-359532024) },
        { MultiLangKey.BtnCurveSettings, ResourceDecoder.GetString(-359531936) },
        { MultiLangKey.LblType, ResourceDecoder.GetString(-359531907) },
        { MultiLangKey.LblLength, ResourceDecoder.GetString(-359531968) },
        { MultiLangKey.LblAValue, ResourceDecoder.GetString(-359531947) },
        { MultiLangKey.LblDefaultRadius, ResourceDecoder.GetString(-359531866) },
        { MultiLangKey.LblSpiralIn, ResourceDecoder.GetString(-359531853) },
        { MultiLangKey.LblRadius, ResourceDecoder.GetString(-359531901) },
        { MultiLangKey.LblSpiralOut, ResourceDecoder.GetString(-359531884) },
        { MultiLangKey.BtnOk, ResourceDecoder.GetString(-359531803) },
        { MultiLangKey.BtnCancel, ResourceDecoder.GetString(-359531798) },
        { MultiLangKey.TltpFilletCurve, ResourceDecoder.GetString(-359531777) },
        { MultiLangKey.TltpTangentEndCurve, ResourceDecoder.GetString(-359531830) },
        { MultiLangKey.BtnFinishSketch, ResourceDecoder.GetString(-359531742) },
        { MultiLangKey.BtnCancelSketch, ResourceDecoder.GetString(-359531713) },
        { MultiLangKey.LblArc, ResourceDecoder.GetString(-359537659) },
        { MultiLangKey.LblBloss, ResourceDecoder.GetString(-359536708) },
        { MultiLangKey.LblClothoid, ResourceDecoder.GetString(-359536723) },
        { MultiLangKey.LblCubicParabola, ResourceDecoder.GetString(-359536768) },
        { MultiLangKey.LblJapaneseCubic, ResourceDecoder.GetString(-359536678) },
        { MultiLangKey.LblSinusoidalCurves, ResourceDecoder.GetString(-359531765) },
        { MultiLangKey.LblSineHalfWaveDiminishingTangent, ResourceDecoder.GetString(-359536651) },
        { MultiLangKey.LblBiquadratic, ResourceDecoder.GetString(-359537609) },
        { MultiLangKey.LblVarious, ResourceDecoder.GetString(-359537653) }
    };

    /// <summary>
    /// The constructor is public, so callers can build tables directly as well as through
    /// GetInstance. Either way, the new table becomes the shared one.
    /// </summary>
    public MultiLangTable()
    {
        // This runs after _texts is filled, so a table reached through Instance always has its
        // dictionary. If decoding throws, the previous Instance stays in place.
        Instance = this;
    }

    /// <summary>
    /// The table last built, or a new one when none is.
    /// </summary>
    public static MultiLangTable GetInstance() => Instance ?? new MultiLangTable();

    /// <summary>
    /// Hands the base class the live dictionary object, not a copy, so changes made through this
    /// property are also seen by this table's own lookups. It is the only way the texts leave this
    /// class.
    /// </summary>
    protected override IDictionary<MultiLangKey, string> Texts => _texts;
}
