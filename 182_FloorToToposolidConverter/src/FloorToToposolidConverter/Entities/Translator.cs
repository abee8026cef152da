namespace FloorToToposolidConverter.Entities
{
    /// <summary>
    /// The tool's own texts, used when the language file gives none, and where that file lies.
    /// </summary>
    internal static class Translator
    {
        internal const string AdAssembliesFolderName = "Assemblies";
        internal const string BtnCancel = "Cancel";
        internal const string BtnCancelCanNotRebuildOpenings = "Cancel";
        internal const string BtnOk = "OK";
        internal const string FloorToToposolidConverter = "Floor to toposolid converter";
        internal const string GroupNameFindOrCreateSimilarType = "Find or create a similar type";
        internal const string GroupNameLevels = "Levels";
        internal const string GroupNameOthers = "Others";
        internal const string GroupNamePreserveLevel = "Keep the floor's level";
        internal const string GroupNameToposolidType = "Toposolid types";
        internal const string LbBaseLevel = "Base level";
        internal const string LbFamilyType = "Toposolid type";
        internal const string LocalizationFolderName = "Localization";
        internal const string MsgCanNotRebuildOpenings = "Some openings and inserts of the floors can not be rebuilt on the toposolids.";
        internal const string MsgOpeningsWereMadeBySplit = "The openings were made by splitting the toposolid.";
        internal const string MsgRebuildSketchMessageExclude = "Keep the floor sketch";
        internal const string MsgRebuildSketchMessageMain = "Some floors have openings. Rebuild their outline around the openings?";
        internal const string MsgRebuildSketchMessageRebuild = "Rebuild the outline";
        internal const string MultlangFileName = "FloorToToposolidConverter.json";
        internal const string PlaseValuesBelow = "with the values below.";
        internal const string SelectDefaultSettings = "Select the settings for the new toposolids";
        internal const string SelectionFloorText = "Select floors to convert to toposolids";
        internal const string TransactionGroupName = "Floor to toposolid";
    }
}
