namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The selection window, as its view model closes it.
/// </summary>
internal interface IClosableWindow
{
    void CloseWindow();
}
