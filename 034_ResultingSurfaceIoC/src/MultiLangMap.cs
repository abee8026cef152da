/*
 * Maps MultiLangKey values to display strings and serves them as an IMultilingualTextProvider.
 * Every text is produced by calling StringLookup.fsm with an integer key. The table is built per
 * instance: its field initializer runs before the empty constructor body, so a finished
 * MultiLangMap always holds the complete table. The keys cover dialog labels, buttons, headers,
 * progress-step texts, messages, a transaction name and tooltips. No other member fills the table
 * in later.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;

internal sealed class MultiLangMap : IMultilingualTextProvider
{
    private MultiLan _multiLan;

    /// <summary>
    /// The collection initializer calls Add once per pair, so each key may appear only once; a
    /// repeated key would throw ArgumentException while an instance is being constructed. The 58
    /// entries mean 58 StringLookup.fsm calls for every MultiLangMap created, with the resolved
    /// strings cached in the dictionary from then on. A MultiLangKey value missing from this list
    /// has no entry at all. The field is not readonly, so the whole table could be swapped for
    /// another dictionary after construction.
    /// </summary>
    private Dictionary<MultiLangKey, string> _texts = new Dictionary<MultiLangKey, string>
    {
        { MultiLangKey.TxtPleaseSelectToposolidType, StringLookup.fsm(-502855207) },
        { MultiLangKey.LbBaseLevel, StringLookup.fsm(-502855468) },
        { MultiLangKey.LbFamilyType, StringLookup.fsm(-502853851) },
        { MultiLangKey.BtnOk, StringLookup.fsm(-502857325) },
        { MultiLangKey.BtnCancel, StringLookup.fsm(-502853833) },
        { MultiLangKey.HeaderFilterByCategory, StringLookup.fsm(-502853884) },
        { MultiLangKey.ChkCheckAll, StringLookup.fsm(-502853859) },
        { MultiLangKey.HeaderFilterByLevel, StringLookup.fsm(-502853779) },
        { MultiLangKey.LbTotalSelectedItems, StringLookup.fsm(-502853821) },
        { MultiLangKey.BtnApply, StringLookup.fsm(-502853794) },
        { MultiLangKey.LbSelectElements, StringLookup.fsm(-502853718) },
        { MultiLangKey.LbItemsSelected, StringLookup.fsm(-502853662) },
        { MultiLangKey.LbFilter, StringLookup.fsm(-502853639) },
        { MultiLangKey.HeaderExistingTopography, StringLookup.fsm(-502853690) },
        { MultiLangKey.LbIgnoreExistingTopography, StringLookup.fsm(-502854112) },
        { MultiLangKey.LbConnectToExistingTopography, StringLookup.fsm(-502854143) },
        { MultiLangKey.LbExistingTopoelementHighlightedInPink, StringLookup.fsm(-502854042) },
        { MultiLangKey.LbModifyExistingTopography, StringLookup.fsm(-502854059) },
        { MultiLangKey.LbSpecifyExistingTopography, StringLookup.fsm(-502853962) },
        { MultiLangKey.HeaderExcavationProfile, StringLookup.fsm(-502853992) },
        { MultiLangKey.LbHeightOffset, StringLookup.fsm(-502853903) },
        { MultiLangKey.LbSideOffset, StringLookup.fsm(-502853947) },
        { MultiLangKey.LbEnableSlopedConnection, StringLookup.fsm(-502853929) },
        { MultiLangKey.LbSlopeDefinition, StringLookup.fsm(-502854346) },
        { MultiLangKey.TxtCreateNewLevel, StringLookup.fsm(-502854387) },
        { MultiLangKey.TxtReadingGeometryDataFailed, StringLookup.fsm(-502854300) },
        { MultiLangKey.TxtPreparingData, StringLookup.fsm(-502854234) },
        { MultiLangKey.SlExistingTopoElement, StringLookup.fsm(-502854213) },
        { MultiLangKey.TxtCreatingTopoElement, StringLookup.fsm(-502854242) },
        { MultiLangKey.TxtAnalysingGeometry, StringLookup.fsm(-502854151) },
        { MultiLangKey.MsgFailedToCreateNewToposolid, StringLookup.fsm(-502854190) },
        { MultiLangKey.BtnMsgFailedToCreateNewToposolid, StringLookup.fsm(-502854528) },
        { MultiLangKey.MsgFailedToModifyToposolid, StringLookup.fsm(-502854503) },
        { MultiLangKey.BtnMsgFailedToModifyToposolid, StringLookup.fsm(-502852740) },
        { MultiLangKey.MsgInsertion, StringLookup.fsm(-502852777) },
        { MultiLangKey.TxtStep, StringLookup.fsm(-502853110) },
        { MultiLangKey.TxtCreatingTopoElements, StringLookup.fsm(-502853099) },
        { MultiLangKey.TxtNone, StringLookup.fsm(-502853007) },
        { MultiLangKey.TxtHide, StringLookup.fsm(-502852996) },
        { MultiLangKey.TxtShow, StringLookup.fsm(-502853049) },
        { MultiLangKey.MsgSaveDialog, StringLookup.fsm(-502853038) },
        { MultiLangKey.SaveMsgSaveDialog, StringLookup.fsm(-502852916) },
        { MultiLangKey.ContinueMsgSaveDialog, StringLookup.fsm(-502853341) },
        { MultiLangKey.SlElementsRectangle, StringLookup.fsm(-502853375) },
        { MultiLangKey.SlElements, StringLookup.fsm(-502853279) },
        { MultiLangKey.TxtAnalysingResult, StringLookup.fsm(-502853257) },
        { MultiLangKey.TxtCalculationData, StringLookup.fsm(-502853298) },
        { MultiLangKey.TxtDefiningElementsToAnalyse, StringLookup.fsm(-502853211) },
        { MultiLangKey.TxtCreatingExcavationProfiles, StringLookup.fsm(-502853240) },
        { MultiLangKey.TxtAnalysingData, StringLookup.fsm(-502853141) },
        { MultiLangKey.TxtImprovingData, StringLookup.fsm(-502853184) },
        { MultiLangKey.TxtConnectingExcavationProfiles, StringLookup.fsm(-502853163) },
        { MultiLangKey.TxtJoiningResultingAndExistingSurfaces, StringLookup.fsm(-502853574) },
        { MultiLangKey.TxtExcavationCreationIsCancelled, StringLookup.fsm(-502853528) },
        { MultiLangKey.TxtExcavationCreationIsFinished, StringLookup.fsm(-502853553) },
        { MultiLangKey.TxtMainTransactionName, StringLookup.fsm(-502853451) },
        { MultiLangKey.TltCreateExcavation, StringLookup.fsm(-502857618) },
        { MultiLangKey.TltFilterByCriteria, StringLookup.fsm(-502853492) }
    };

    /// <summary>
    /// The constructor body is empty on purpose: all of the setup lives in the _texts field
    /// initializer. The compiler runs that initializer before this body, so by the time
    /// construction returns, the full table already exists.
    /// </summary>
    public MultiLangMap()
    {
    }
}
