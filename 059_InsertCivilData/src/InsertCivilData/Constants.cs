namespace InsertCivilData
{
    /// <summary>
    /// The tool's fixed names. The LandXML spiral attributes and values are those of the LandXML Spiral element
    /// (the ones 097's export writes: rot, radiusStart, radiusEnd, length, totalX, spiType); the storage, updater,
    /// handler and dialog values are the literals that 101's copies of the same classes hold.
    /// </summary>
    internal static class Constants
    {
        public const string AttributeCorrectValue = "INF";
        public const string AttributeKodName = "spiType";
        public const string BlossCode = "bloss";
        public const string ClockRotationAttributeName = "cw";
        public const string ClothoidCode = "clothoid";
        public const string CounterClockRotationAttributeName = "ccw";
        public const string CubParabCode = "cubicParabola";
        public const string DeleteTempModelLinesTransactionName = "Delete temporary model lines";
        public const string ElementIdName = "ElemId";
        public const string GuidString = "587DC280-7F93-4C81-8422-6998A62A86EB";
        public const string LengthAttributeName = "length";
        public const string LinkElementDeleteUpdater = "4ad18ad6-fb93-4fbc-9759-7b86c25f3375";
        public const string LinkElementDeleterUpdaterName = "LinkElementDeleteUpdater";
        public const string NameOfHandler = "add_bottom_borders";
        public const string RadiusBeginAttributeName = "radiusStart";
        public const string RadiusEndAttributeName = "radiusEnd";
        public const string RotationAttribute = "rot";
        public const string SaveFileDialogFilter = @"RoadAlignment, SSM, DBI, Superelevation XML files | RoadwayAlignment_Get.xml;SSM_GET.xml;DBI_GET.xml;SE_GET.xml";
        public const string SchemaName = "LinkElementMarkStorage";
        public const string TotalXAttributeName = "totalX";
        public const string UnitsConverterCommandName = "Тип данных не поддерживается";
    }
}
