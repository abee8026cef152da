namespace SplitSpline.Common
{
    /// <summary>
    /// Whether the split line was a model line or a detail (generic) line.
    /// </summary>
    public enum LineType
    {
        Model,
        Generic
    }
}
