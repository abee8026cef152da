namespace PlantingFamilyManager.Enums
{
    /// <summary>
    /// Where a planting family's 3D representation comes from; stored by name with the family's
    /// level settings.
    /// </summary>
    public enum LibraryOption3D
    {
        SolidShape,
        LineShape,
        RPC,
        Custom
    }
}
