using Autodesk.Revit.DB;

internal interface ISettingsApplier
{
    /// <summary>
    /// Applies to one wrapped element and one loop.
    /// </summary>
    void ApplySettings(ITopoElementWrapper p0, BoundaryLoop p1);
}
