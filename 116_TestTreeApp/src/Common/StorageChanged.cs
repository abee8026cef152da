namespace TestTreeApp.Common
{
    /// <summary>
    /// The fields a moved plant or line is checked by: their stored positions.
    /// </summary>
    public static class StorageChanged
    {
        public const string PlantChanged = "plantCoords";
        public const string SplineChanged = "endSpltCoords";
    }
}
