namespace ML.Entities.Updaters
{
    /// <summary>
    /// The stored cross lines as the by-floor updater reads them: the schema and fields that
    /// RevitProjectCrossLineStorage writes (the line, its view and the floors of the crossed
    /// contours), the additional storage with the view direction, and the updater's own id.
    /// </summary>
    public static class UpdateStorageDataIds
    {
        public const string CrossLineDataStorageGuid = "43B08925-102D-4072-ADC0-A3039876AF87";

        public const string CrossLineViewEntityFieldName = "_view_";

        public const string FloorsEntityFieldName = "_IsogypsumsIds";

        public const string LineStartPointEntityFieldName = "_line_from";

        public const string LineEndPointEntityFieldName = "_line_to";

        public const string DirectionDataStorageGuid = "C7F2AA1F-9FAA-4001-9B52-9880F9E75B8A";

        public const string CrossLineIdEntityFieldName = "_ParentDataStorageId";

        public const string DirectionEntityFieldName = "_viewDirection";

        public const string IsogypsumsByFloorCreationUpdaterId = "6f884158-9dd1-46e7-8c21-8aa5a7f69ed2";
    }
}
