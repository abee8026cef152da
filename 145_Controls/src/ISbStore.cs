using Autodesk.Revit.DB;

internal interface ISbStore
{
    /// <summary>
    /// The overload with data writes, the one without returns the stored value.
    /// </summary>
    SbData StoreSb(Document p0);
    void StoreSb(Document p0, SbData p1);
}
