namespace PlantingFamilyManager.Enums
{
    /// <summary>
    /// Where a planting family's plan (2D) representation comes from; stored by name with the
    /// family's level settings.
    /// </summary>
    public enum LibraryOption2D
    {
        Default,
        Custom,
        FilledRegion
    }
}
