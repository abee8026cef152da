namespace SplitSpline.Common.MultilangManagerNS
{
    /// <summary>
    /// The keys of the spline-split texts; the enum name is the lookup key in the language file.
    /// </summary>
    public enum MultiLangKey
    {
        TransactGrSplitSplineText
    }
}
