partial class ExtractModeItem
{
    private readonly EnvExtractSurfaceContours.Common.ExtractMode _extractMode;
    private readonly string _name;

    /// <summary>
    /// The display name is computed once here, so Name stays fixed for the life of the item.
    /// </summary>
    public ExtractModeItem(EnvExtractSurfaceContours.Common.ExtractMode extractMode)
    {
        _extractMode = extractMode;
        _name = GetName(extractMode);
    }
    public EnvExtractSurfaceContours.Common.ExtractMode GetMode()
    {
        return _extractMode;
    }

    public string Name
    {
        get => _name;
    }
}
