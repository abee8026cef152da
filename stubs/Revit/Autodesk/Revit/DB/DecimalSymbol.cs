// Stand-in for the host (Revit API): the decimal separator a project shows numbers with.
namespace Autodesk.Revit.DB
{
    public enum DecimalSymbol
    {
        Dot,
        Comma
    }
}
