namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Writes points onto a toposolid.
/// </summary>
internal interface IPointWriter
{
    void WritePoints(Autodesk.Revit.DB.Toposolid toposolid, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
}
