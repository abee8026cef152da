namespace ColorAnalyseCommonSchemas.Misc
{
    /// <summary>
    /// How a range legend lays out its thumbnails and where their tags stand (stored as its number).
    /// </summary>
    public enum Style
    {
        VertLeft,
        VertRight,
        HorTop,
        HorBottom,
        HorCenter,
        VertCenter
    }
}
