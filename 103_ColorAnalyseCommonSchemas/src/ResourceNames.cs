/// <summary>
/// Names of the legend generator's donor project that holds the default view template, and of the
/// folder it is kept in. The first commit holds no values for them: each stands for itself, but the
/// project file's extension.
/// </summary>
internal static class ResourceNames
{
    public const string PathLocalFromTemp = "PathLocalFromTemp";

    public const string PathRevitLegendGenerator = "PathRevitLegendGenerator";

    public const string RevitLegendGenerator_ResourceName = "RevitLegendGenerator_ResourceName";

    public const string rvtSuffix = "rvt";
}
