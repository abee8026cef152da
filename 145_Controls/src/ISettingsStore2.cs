using Autodesk.Revit.DB;

internal interface ISettingsStore2
{
    /// <summary>
    /// The overload with an offset writes, the one without returns.
    /// </summary>
    BoundaryOffset LoadSettings(Document p0);
    void LoadSettings(Document p0, BoundaryOffset p1);
}
