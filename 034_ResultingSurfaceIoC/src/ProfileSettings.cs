namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
/// <summary>
/// Holds the result, highlight and modify settings and a count, none of which the parameterless
/// constructor sets.
/// </summary>
internal sealed class ProfileSettings : ISettingApplier
{
    private ResultSetting _resultSetting;
    private HighlightMode _highlightMode;
    private ModifySetting _modifySetting;
    private int _count;

    public ProfileSettings()
    {
    }
}
