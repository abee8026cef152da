/*
 * Maps each MultiLangKey to text fetched from StringResources by a numeric id. The whole table is
 * built when an instance is created. The map comes from a collection initializer inside a field
 * initializer, so every StringResources.Get call runs during construction, before the constructor
 * body, and each instance builds its own dictionary. A MultiLan field sits alongside the map.
 */
using System.Collections.Generic;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;

internal sealed partial class MultiLangManager : IMultilangTranslator
{
    #region Private Members

    /// <summary>
    /// Left at its default; neither the field initializer nor the constructor sets it.
    /// </summary>
    private MultiLan _multiLan;

    /// <summary>
    /// The collection initializer calls Add once per pair, in the order written, so a repeated key
    /// would make construction throw ArgumentException. If any Get call throws, construction also
    /// fails. Repeated ids are allowed, though. CaptionElevationAnalysis and
    /// TransactGrElevationAnalysis share -203470575, and CaptionSlopeAnalysis and
    /// TransactGrSlopeAnalysis share -203470536. GbRangeSettings and GrpBoxTitleRangeSettings share
    /// -203470415, and BtnRename and TitleRename share -203469352. Each key in such a pair gets its
    /// own Get call for the same id. Keys without an entry here are simply absent from the map.
    /// </summary>
    private Dictionary<MultiLangKey, string> _translations = new Dictionary<MultiLangKey, string>
    {
        { MultiLangKey.BtnApply, StringResources.Get(-203470795) },
        { MultiLangKey.BtnCancel, StringResources.Get(-203470815) },
        { MultiLangKey.BtnChange, StringResources.Get(-203470756) },
        { MultiLangKey.BtnCreateNewRange, StringResources.Get(-203470723) },
        { MultiLangKey.BtnDeleteLine, StringResources.Get(-203470746) },
        { MultiLangKey.BtnGetFromExistingRange, StringResources.Get(-203470700) },
        { MultiLangKey.BtnOk, StringResources.Get(-203470666) },
        { MultiLangKey.BtnRebuildRange, StringResources.Get(-203470675) },
        { MultiLangKey.BtnResetRangeSettings, StringResources.Get(-203470639) },
        { MultiLangKey.BtnSetPreviousRange, StringResources.Get(-203470594) },
        { MultiLangKey.BtnSplit, StringResources.Get(-203470619) },
        { MultiLangKey.CaptionElevationAnalysis, StringResources.Get(-203470575) },
        { MultiLangKey.CaptionSlopeAnalysis, StringResources.Get(-203470536) },
        { MultiLangKey.DgtcEndValue, StringResources.Get(-203470557) },
        { MultiLangKey.DgtcRangeColor, StringResources.Get(-203470509) },
        { MultiLangKey.DgtcStartValue, StringResources.Get(-203470527) },
        { MultiLangKey.FilterSelectTopographySurface, StringResources.Get(-203470473) },
        { MultiLangKey.GbAdvancedSplitSettings, StringResources.Get(-203470441) },
        { MultiLangKey.GbRangeSettings, StringResources.Get(-203470415) },
        { MultiLangKey.LbApplyAdvancedRangeSplit, StringResources.Get(-203470428) },
        { MultiLangKey.LbDoYouWantToRebuildIt, StringResources.Get(-203470341) },
        { MultiLangKey.LbNumberOfRanges, StringResources.Get(-203469286) },
        { MultiLangKey.LbRangeCapacity, StringResources.Get(-203469309) },
        { MultiLangKey.LbSlopeAnalysisTool, StringResources.Get(-203469258) },
        { MultiLangKey.LbSplitRangeInterval, StringResources.Get(-203469159) },
        { MultiLangKey.LbSplitRangeValue, StringResources.Get(-203469178) },
        { MultiLangKey.LbToContinue, StringResources.Get(-203469138) },
        { MultiLangKey.LbToposurfaceIsAlreadyExist, StringResources.Get(-203469034) },
        { MultiLangKey.LinePatternName, StringResources.Get(-203468974) },
        { MultiLangKey.LineStyleName, StringResources.Get(-203468989) },
        { MultiLangKey.TransactCreateDirShape, StringResources.Get(-203468952) },
        { MultiLangKey.TransactGrElevationAnalysis, StringResources.Get(-203470575) },
        { MultiLangKey.TransactGrSlopeAnalysis, StringResources.Get(-203470536) },
        { MultiLangKey.TransactSaveRangeLegendSettings, StringResources.Get(-203468909) },
        { MultiLangKey.MsgDirectShapeDeleteWarning, StringResources.Get(-203468867) },
        { MultiLangKey.MsgDefaultSettingWarning, StringResources.Get(-203468816) },
        { MultiLangKey.GrpBoxTitleCurrentSelection, StringResources.Get(-203469792) },
        { MultiLangKey.LbMaxValueElevation, StringResources.Get(-203469752) },
        { MultiLangKey.LbMinValueElevation, StringResources.Get(-203469712) },
        { MultiLangKey.LbMaxValueSlope, StringResources.Get(-203469672) },
        { MultiLangKey.LbMinValueSlope, StringResources.Get(-203469684) },
        { MultiLangKey.LbBaseElevation, StringResources.Get(-203469648) },
        { MultiLangKey.GroupInternalOrigin, StringResources.Get(-203469605) },
        { MultiLangKey.GroupProjectBasePoint, StringResources.Get(-203469619) },
        { MultiLangKey.GroupRelativeSurface, StringResources.Get(-203469580) },
        { MultiLangKey.GroupSurveyPoint, StringResources.Get(-203469550) },
        { MultiLangKey.BtnFinish, StringResources.Get(-203469561) },
        { MultiLangKey.GrpBoxTitleScheme, StringResources.Get(-203469518) },
        { MultiLangKey.LbAnalysisScheme, StringResources.Get(-203469523) },
        { MultiLangKey.BtnEditScheme, StringResources.Get(-203469481) },
        { MultiLangKey.LbPreview, StringResources.Get(-203469499) },
        { MultiLangKey.TxtBelow, StringResources.Get(-203469449) },
        { MultiLangKey.TxtAbove, StringResources.Get(-203469469) },
        { MultiLangKey.TitleEditAnalyseScheme, StringResources.Get(-203469409) },
        { MultiLangKey.LbAnalysisType, StringResources.Get(-203469436) },
        { MultiLangKey.BtnDelete, StringResources.Get(-203472275) },
        { MultiLangKey.BtnDuplicate, StringResources.Get(-203469400) },
        { MultiLangKey.BtnRename, StringResources.Get(-203469352) },
        { MultiLangKey.GrpBoxTitleRangeSettings, StringResources.Get(-203470415) },
        { MultiLangKey.LbColorScale, StringResources.Get(-203469365) },
        { MultiLangKey.LbStartValue, StringResources.Get(-203469319) },
        { MultiLangKey.LbEndValue, StringResources.Get(-203469329) },
        { MultiLangKey.LbSchemeRule, StringResources.Get(-203468257) },
        { MultiLangKey.BtnPreviewRanges, StringResources.Get(-203468275) },
        { MultiLangKey.AnalysisTypeElevation, StringResources.Get(-203468240) },
        { MultiLangKey.AnalysisTypeSlope, StringResources.Get(-203468256) },
        { MultiLangKey.NameNumberOfRanges, StringResources.Get(-203468196) },
        { MultiLangKey.NameRangeInterval, StringResources.Get(-203468219) },
        { MultiLangKey.LbPreviousName, StringResources.Get(-203468177) },
        { MultiLangKey.LbNewName, StringResources.Get(-203468136) },
        { MultiLangKey.TitleRename, StringResources.Get(-203469352) },
        { MultiLangKey.TitleName, StringResources.Get(-203468138) },
        { MultiLangKey.ClrRainbow, StringResources.Get(-203468157) },
        { MultiLangKey.ClrBlues, StringResources.Get(-203468099) },
        { MultiLangKey.ClrGreens, StringResources.Get(-203468119) },
        { MultiLangKey.ClrHydro, StringResources.Get(-203468124) },
        { MultiLangKey.ClrLand, StringResources.Get(-203468080) },
        { MultiLangKey.ClrPastels, StringResources.Get(-203468083) },
        { MultiLangKey.ClrReds, StringResources.Get(-203468033) },
        { MultiLangKey.ClrCustom, StringResources.Get(-203468044) },
        { MultiLangKey.WarningTitle, StringResources.Get(-203468057) },
        { MultiLangKey.DeleteSchemeWarningMessageText, StringResources.Get(-203468015) },
        { MultiLangKey.DefaultSlopeSchemaName, StringResources.Get(-203467930) },
        { MultiLangKey.DefaultElevationSchemaName, StringResources.Get(-203467884) },
        { MultiLangKey.TxtChangeValueForOneRange, StringResources.Get(-203467842) },
        { MultiLangKey.TxtRecalculateAllRanges, StringResources.Get(-203467824) },
        { MultiLangKey.TxtValuesWillBeErased, StringResources.Get(-203467787) },
        { MultiLangKey.TxtColorsWereChanged, StringResources.Get(-203468680) },
        { MultiLangKey.MsgChangeDisplayStyle, StringResources.Get(-203468588) },
        { MultiLangKey.MsgSaveChoice, StringResources.Get(-203468368) },
        { MultiLangKey.MsgMainMessageStartEndValueEdited, StringResources.Get(-203468326) },
        { MultiLangKey.BtnUseViewTemplate, StringResources.Get(-203467188) },
        { MultiLangKey.MsgNotAllElementsAreVisible, StringResources.Get(-203467148) },
        { MultiLangKey.NameAnalysis, StringResources.Get(-203467094) },
        { MultiLangKey.MsgUseViewTemplateForFloor, StringResources.Get(-203467045) },
        { MultiLangKey.MsgRunAnalysis, StringResources.Get(-203467750) },
        { MultiLangKey.BtnRecalculateValues, StringResources.Get(-203467761) },
        { MultiLangKey.MsgSchemeValuesWereChanged, StringResources.Get(-203467722) }
    };

    #endregion

    /// <summary>
    /// Does no work of its own; by the time it runs, the field initializer has already filled the
    /// translation table.
    /// </summary>
    public MultiLangManager()
    {
    }
}
