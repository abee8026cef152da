namespace ColorAnalyseCommonSchemas.Misc
{
    /// <summary>
    /// The kind of colour analysis a scheme or record belongs to.
    /// </summary>
    public enum AnalysType
    {
        Undefined,
        Elevation,
        Slope,
        Levels,
        GBS_Polish
    }
}
