/*
 * Keeps six services for an IPointPicker2: polyline building, line collection, sketch editing, an
 * interface manager, direct shape management and threshold settings. It also holds a list of
 * element ids, the current document and the UI document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SlabBoundaryTool : IPointPicker2
{
    private readonly IPolylineBuilder polylineBuilder;
    private readonly ILineCollector lineCollector;
    private readonly ISketchEditor sketchEditor;
    private readonly IInterfaceManager interfacer;
    private readonly IDirectShapeManager directShapeManager;
    private readonly IThresholdSettings thresholdSettings;
    /// <summary>
    /// The constructor leaves _collPPoint, _doc and uiDoc null; it sets only the six injected
    /// services, each stored as passed with no null check.
    /// </summary>
    private IList<ElementId> _collPPoint;
    private Document _doc;
    private UIDocument uiDoc;
    public SlabBoundaryTool(IPolylineBuilder polylineBuilder, ILineCollector lineCollector, ISketchEditor sketchEditor, IInterfaceManager interfacer, IDirectShapeManager directShapeManager, IThresholdSettings thresholdSettings)
    {
        this.polylineBuilder = polylineBuilder;
        this.lineCollector = lineCollector;
        this.sketchEditor = sketchEditor;
        this.interfacer = interfacer;
        this.directShapeManager = directShapeManager;
        this.thresholdSettings = thresholdSettings;
    }
}
