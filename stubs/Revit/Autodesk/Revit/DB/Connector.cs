// Stand-in for the host (Revit API): a connector of an MEP element.
namespace Autodesk.Revit.DB
{
    public class Connector
    {
        public XYZ Origin { get; set; }
    }
}
