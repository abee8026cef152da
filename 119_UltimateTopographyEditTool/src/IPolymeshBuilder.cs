/// <summary>
/// Builds a polymesh from elevation adjusters.
/// </summary>
internal interface IPolymeshBuilder
{
    DeleteResult2 BuildPolymesh(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<ElevationAdjuster> adjusters);
    void Clear();
}
