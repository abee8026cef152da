namespace ML
{
    /// <summary>
    /// The by-floor updater's name and description, as 084's copy of the updater gives them.
    /// </summary>
    public static class Resource1
    {
        public static string updAddIsogypsumsByFloorNameEN => "IsogypsumsByFloorCreationUpdater";

        public static string IsogypsumsByFloorCreationUpdaterDescriptionEN => "The updater is responsible for correction of isogypsums elevation text, its position and behaviour.";
    }
}
