using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IAgStore
{
    /// <summary>
    /// Read and write share one name; the overload with data writes, the one without returns.
    /// </summary>
    AgData StoreAg(Document p0);
    void StoreAg(Document p0, AgData p1);
}
