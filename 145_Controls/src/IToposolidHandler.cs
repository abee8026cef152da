using Autodesk.Revit.DB;

internal interface IToposolidHandler
{
    /// <summary>
    /// Process and restore take the same solid type.
    /// </summary>
    void ProcessToposolid(Toposolid p0);
    void RestoreToposolid(Toposolid p0);
}
