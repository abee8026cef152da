/*
 * Holds the services used for styling inner lines: an interface manager, a direct-shape manager,
 * an element collector and a window host. All four are injected through the constructor. The
 * element id, both curve lists, the document and the two flags are working state that the
 * constructor leaves at their defaults.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToolEventHandler : IInnerLineStyler
{
    readonly IInterfaceManager interfaceManager;
    readonly IDirectShapeManager directShapeManager;
    readonly IElementCollector elementCollector;
    readonly IWindowHost windowHost;
    ElementId elementId;
    IList<Curve> curves;
    Document document;
    /// <summary>
    /// Both flags start false; the curve lists and element id start null.
    /// </summary>
    bool isActive;
    bool isUpdated;
    IList<Curve> innerCurves;

    public ToolEventHandler(IInterfaceManager manager, IDirectShapeManager shapeManager, IElementCollector collector, IWindowHost host) : base()
    {
        interfaceManager = manager;
        directShapeManager = shapeManager;
        elementCollector = collector;
        windowHost = host;
    }
}
