using Autodesk.Revit.DB;

internal interface IAgStore
{
    /// <summary>
    /// Read and write share one name; the overload with data writes, the one without returns.
    /// </summary>
    AgData StoreAg(Document p0);
    void StoreAg(Document p0, AgData p1);
}
