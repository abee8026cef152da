// Stand-in for the host (Revit API): the connectors of an MEP element.
namespace Autodesk.Revit.DB
{
    public class ConnectorManager
    {
        public ConnectorSet Connectors { get; } = new ConnectorSet();
    }
}
