// Stand-in for the host (Revit API): a project's display units settings.
namespace Autodesk.Revit.DB
{
    public class Units
    {
        public DecimalSymbol DecimalSymbol { get; set; } = DecimalSymbol.Dot;
    }
}
