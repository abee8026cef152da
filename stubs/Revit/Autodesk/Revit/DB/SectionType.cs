// Stand-in for the host (Revit API): the sections of a table.
namespace Autodesk.Revit.DB
{
    public enum SectionType
    {
        None = -1,
        Header = 0,
        Body = 1,
    }
}
