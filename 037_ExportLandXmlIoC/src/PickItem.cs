namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// A picked surface that can be previewed as a temporary shape.
/// </summary>
internal interface PickItem
{
    SurfaceReference SurfaceReference { get; }

    bool IsShown { get; }

    void Show();

    void Hide();
}
