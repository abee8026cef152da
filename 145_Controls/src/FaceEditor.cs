/*
 * Holds what a face edit works with: a slab shape splitter and an interface manager supplied at
 * construction. It also has slots for an element, document, transform, point, bound kind and curve
 * anchors.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceEditor : IHistoryTracker
{
    private readonly ISlabShapeSplitter slabShapeSplitter;
    private readonly IInterfaceManager interfaceManager;
    private XYZ point;
    private ElementId elementId;
    private BoundKind boundKind;
    private Document document;
    private Transform transform;
    private CurveAnchor startAnchor;
    private CurveAnchor endAnchor;
    private IList<CurveAnchor> anchors;
    private IList<Curve> curves;

    /// <summary>
    /// Only the two services are stored; every other field starts null or at its default.
    /// </summary>
    public FaceEditor(ISlabShapeSplitter slabShapeSplitter, IInterfaceManager interfaceManager)
    {
        this.slabShapeSplitter = slabShapeSplitter;
        this.interfaceManager = interfaceManager;
    }
}
