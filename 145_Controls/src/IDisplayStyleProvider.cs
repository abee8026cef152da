namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Maps each DisplayState to a display style name.
/// </summary>
internal interface IDisplayStyleProvider
{
    void ResetDisplayStyle();

    string GetDisplayStyleName(DisplayState state);
}
