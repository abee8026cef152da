namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Builds a polymesh from elevation adjusters.
/// </summary>
internal interface IPolymeshBuilder
{
    DeleteResult2 BuildPolymesh(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<ElevationAdjuster> adjusters);
    void Clear();
}
