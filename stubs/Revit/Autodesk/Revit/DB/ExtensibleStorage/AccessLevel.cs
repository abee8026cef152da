// Stand-in for the host (Revit API): who may read or write the entities of a schema.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
        Application = 3,
    }
}
