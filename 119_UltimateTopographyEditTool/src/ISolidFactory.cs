namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal interface ISolidFactory
{
    /// <summary>
    /// The second factory method takes an extra flag.
    /// </summary>
    ITopographyElement CreateSolid(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Toposolid toposolid, bool flag);
    ITopographyElement CreateSolidWithFlags(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Toposolid toposolid, bool flag, bool secondFlag);
}
