using Autodesk.Revit.UI;

/// <summary>
/// The running host version, read when the command starts.
/// </summary>
internal interface IMessageSink
{
    void ReadVersionNumber(UIApplication uiApp);

    int? GetVersion();

    bool Is2024Plus();

    bool IsAfter2025();
}
