/// <summary>
/// Maps each DisplayState to a display style name.
/// </summary>
internal interface IDisplayStyleProvider
{
    void ResetDisplayStyle();

    string GetDisplayStyleName(DisplayState state);
}
