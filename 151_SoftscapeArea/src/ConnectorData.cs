namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Position paired with the sketch keys that meet there; the list starts empty, not null.
/// </summary>
internal class ConnectorData
{
    private XYZ position;
    private List<SketchKey> connectors = new List<SketchKey>();

    public XYZ GetPosition()
    {
        return position;
    }

    public void SetPosition(XYZ value)
    {
        position = value;
    }

    public List<SketchKey> GetConnectors()
    {
        return connectors;
    }

    public void SetConnectors(List<SketchKey> value)
    {
        connectors = value;
    }
}
