/*
 * Names each piece of interface text that ITextTranslator.Translate2 turns into a string, grouped
 * as buttons, messages, labels, category names and schedule headers.
 */
namespace PlantingAreaSchedule.Entities.MultilangManagerNS
{
    public enum MultiLangKey
    {
        /// <summary>
        /// Undefined holds zero, so an unset MultiLangKey field or default value falls on this
        /// member rather than on a real text.
        /// </summary>
        Undefined = 0,

        // BUTTONS 
        BtnOk = 1,
        BtnCancel = 2,

        // MESSAGES 
        MsgProjectIsNotSuitable = 3,

        // LABELS 
        LbTypeName = 4, 
        LbPlantingArea = 5,
        LbSpacing = 6,
        LbTotalPlantCount = 7,
        LbPlantMix = 8,
        LbFamilyThumbnail = 9,
        TxtBlckDifferentCategories = 10,
        LbYouCanCustomize = 11,

        LbSchedulesWereCreatedForCategories = 12,
        LbSchedulesWereRebuilt = 13,

        // ENUMS 
        CatFloors = 14,
        CatRoofs = 15,
        CatToposolids = 16,

        // SHEDULES
        HdrMandatoryFields = 17,
        MsgNoSuitableElements = 18,

        SchHdrType = 19,
        SchHdrPlantingArea = 20,
        SchHdrSpacing = 21,
        SchHdrMultiplier = 22,
        SchHdrPlantCount = 23,
        SchHdrPlantMix = 24,
        SchHdrThumbnail = 25,
        SchHdrTotal = 26,

        TransactionName = 27,

        TxtBlckRecreateImages = 28, 
        BtnRecreateImages = 29,
        BtnPreserveCurrentImages = 30, 


        ChckBoxSaveChoice = 31,
        LbPlantMixName = 32, 
        Density = 33, 
        BaseScheduleName = 34,
        ItemizeEveryInstance = 35, 
        GroupByMixName = 36, 
        HdrCalculateTotals = 37,
        LbPlantCount = 38,
        RebuildCurrentSchedule = 39,
        CreateNewSchedule = 40,
        RebuildOrCreateScheduleMainMessage = 41,
    }
}
