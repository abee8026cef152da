namespace CurbRampCreator.Storage
{
    /// <summary>
    /// The window's settings as saved in the project (as JSON) between runs.
    /// </summary>
    public class StorageData
    {
        public string RampMode { get; set; }
        public string FaceMaterial { get; set; }
        public double? FlareLateralSlopeDouble { get; set; }
        public double OffsetFromTarget { get; set; }
        public bool PlaceRampForFamily { get; set; }
        public double RampHeight { get; set; }
        public double? RunningSlopeDouble { get; set; }
        public bool SpecifyRampTarget { get; set; }
    }
}
