namespace PlantingFamilyManager
{
    /// <summary>
    /// Which footprint EnvBoundingBox measures: the plan view's 2D elements or the 3D view's.
    /// </summary>
    public enum BBMode
    {
        Mode2D,
        Mode3D
    }
}
