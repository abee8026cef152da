namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// The tool's fixed ids: the temporary graphics server that draws the snap tags (HighlightController).
/// No part holds the value; this one is the tool's own.
/// </summary>
internal static class GUIDs
{
    internal const string HighLightDrawServerGUID = "5b0e6f3a-9d41-4c7e-8a2f-1c6d3e9b7a45";
}
