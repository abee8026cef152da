namespace ColorAnalyseCommonSchemas.Misc
{
    /// <summary>
    /// How a scheme's boundaries are rebuilt: by a number of ranges or by a fixed interval.
    /// </summary>
    public enum SchemaCreationRule
    {
        NumberOfRanges,
        RangeInterval
    }
}
