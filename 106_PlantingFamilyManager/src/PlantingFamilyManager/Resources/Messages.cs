namespace PlantingFamilyManager
{
    /// <summary>
    /// The manager's message texts, which the first commit does not hold: each text is its key.
    /// </summary>
    public static class Messages
    {
        public static string AlreadyExistInCurrentProject_ => "AlreadyExistInCurrentProject_";
        public static string AreYouSureWantToRewiteExistingFamily => "AreYouSureWantToRewiteExistingFamily";
        public static string CenterMarkBox => "CenterMarkBox";
        public static string CenterMarkCrossed => "CenterMarkCrossed";
        public static string CenterMarkDot => "CenterMarkDot";
        public static string CenterMarkPlus => "CenterMarkPlus";
        public static string CleanUpStorageTransaction => "CleanUpStorageTransaction";
        public static string DataParameterName => "DataParameterName";
        public static string DetailLevelStorageTransaction => "DetailLevelStorageTransaction";
        public static string EnvNewLine5Spaces => "EnvNewLine5Spaces";
        public static string FirstSpecifyFamilyLibrary => "FirstSpecifyFamilyLibrary";
        public static string ImgParameterWithSuchNameAlreadyExists => "ImgParameterWithSuchNameAlreadyExists";
        public static string NameOfNewDataParameter => "NameOfNewDataParameter";
        public static string None => "None";
        public static string OpenNewImage => "OpenNewImage";
        public static string PlanSymbolSizeParameterName => "PlanSymbolSizeParameterName";
        public static string PleaseTypeAnotherName => "PleaseTypeAnotherName";
        public static string SetPlantingSymbolSizeExistingTransaction => "SetPlantingSymbolSizeExistingTransaction";
        public static string StoreFilledRegionTransaction => "StoreFilledRegionTransaction";
        public static string SymbolSizeDataStorageCleanUpTransaction => "SymbolSizeDataStorageCleanUpTransaction";
        public static string UnableToProcessWithUnsavedProject => "UnableToProcessWithUnsavedProject";
        public static string Warning => "Warning";
        public static string WarningMissachType => "WarningMissachType";
    }
}
