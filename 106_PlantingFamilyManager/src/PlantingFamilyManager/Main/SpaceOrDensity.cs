namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Which value a mix row gives its plant by: the spacing in millimetres or the density per
    /// hectare (EnvTypeRatio.SpacingOrDensity holds it as its number).
    /// </summary>
    public enum SpaceOrDensity
    {
        SpacingMm,
        DensityPerHa
    }
}
