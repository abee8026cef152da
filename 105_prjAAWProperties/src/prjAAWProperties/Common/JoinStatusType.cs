namespace prjAAWProperties.Common
{
    /// <summary>
    /// Whether the new walls stay joined; the window offers one item for each value.
    /// </summary>
    public enum JoinStatusType
    {
        Allow,
        Disallow
    }
}
