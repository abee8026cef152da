namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The key hook kept while surfaces are picked.
/// </summary>
internal interface ViewInitializer
{
    void Initialize();

    void Disable2();
}
