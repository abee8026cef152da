namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.UI;

/// <summary>
/// Ends the host's running pick by Escape (EscapeKeySender): SketchPointExtraction takes the main
/// window before picking, and the sketch-plane coordinator and a finished extraction send the key.
/// </summary>
internal interface CommandBase
{
    void CaptureMainWindowHandle(UIApplication uiapp);

    void SendEscape();
}
