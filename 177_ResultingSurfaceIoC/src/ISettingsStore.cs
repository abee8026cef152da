using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ISettingsStore
{
    /// <summary>
    /// Saves slope connection settings into the document; Load reads them back.
    /// </summary>
    void SaveProvider(Document document, SlopeConnectionSettings settings);

    SlopeConnectionSettings Load(Document document);
}
