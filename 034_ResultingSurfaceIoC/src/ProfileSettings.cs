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
