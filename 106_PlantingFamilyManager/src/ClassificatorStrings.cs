namespace PlantingAreaSchedule.PublicClasses
{
    /// <summary>
    /// Names of the planting area schedule's stored values that the planting tools share.
    /// </summary>
    public static class ClassificatorStrings
    {
        /// <summary>
        /// The document storage field that holds the planting groups as JSON: the groups page
        /// (PlantingGroupsViewModel) writes them under this name and the softscape updater reads
        /// them back.
        /// </summary>
        public const string ADPRJContainerParameter = "GROUPS";
    }
}
