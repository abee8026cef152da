namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// The unit names that the coordinate systems carry. Dm2Feet is the feet unit: coordinates of
    /// a system in it are handed over as they come, divided by ten, instead of being converted
    /// from millimetres to feet (GetPointInCSUnits converts back the other way).
    /// </summary>
    public static class RevitRepository
    {
        public const string Dm2Feet = "ее фут";
    }
}
