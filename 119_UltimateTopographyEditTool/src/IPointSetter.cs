namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Sets points on a toposolid.
/// </summary>
internal interface IPointSetter
{
    void SetPoints(Autodesk.Revit.DB.Toposolid toposolid, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
}
