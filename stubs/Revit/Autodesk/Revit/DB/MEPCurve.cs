// Stand-in for the host (Revit API): a pipe, duct or other MEP element drawn along a curve.
namespace Autodesk.Revit.DB
{
    public class MEPCurve : Element
    {
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
    }
}
