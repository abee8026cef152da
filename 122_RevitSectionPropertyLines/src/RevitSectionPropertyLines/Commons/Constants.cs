namespace RevitSectionPropertyLines.Commons
{
    internal static class Constants
    {
        /// <summary>
        /// The id of the property line sketch updater in the models (the one its other version,
        /// RevitPropertyLineProjectedSketchUpdater, registers under).
        /// </summary>
        public const string SketchUpdaterGuid = "cf37e67b-3a56-430d-be15-3d702cee1c4c";
    }
}
