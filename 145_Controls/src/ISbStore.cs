using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISbStore
{
    /// <summary>
    /// The overload with data writes, the one without returns the stored value.
    /// </summary>
    SbData StoreSb(Document p0);
    void StoreSb(Document p0, SbData p1);
}
