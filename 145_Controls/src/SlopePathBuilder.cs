/*
 * Stores eight services for an IEditSessionController, covering line intersection, point
 * comparison, interface management, segment editing and writing, element resolution, visibility
 * and direct shapes.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SlopePathBuilder : IEditSessionController
{
    private readonly ISlopePathLineIntersector intesecter;
    private readonly IRTreeXYZComparer comparer;
    private readonly IInterfaceManager interfaceManager;
    private readonly ISegmentEditor segmentEditor;
    private readonly ElementResolver elementResolver;
    private readonly ISegmentWriter segmentWriter;
    private readonly IVisibilityController visibilityController;
    private readonly IDirectShapeManager directShapeManager;
    /// <summary>
    /// Only the injected services are set here, and each argument is kept as passed, with no null
    /// check.
    /// </summary>
    public SlopePathBuilder(ISlopePathLineIntersector intesecter, IRTreeXYZComparer comparer, IInterfaceManager interfaceManager, ISegmentEditor segmentEditor, ElementResolver elementResolver, ISegmentWriter segmentWriter, IVisibilityController visibilityController, IDirectShapeManager directShapeManager)
    {
        this.intesecter = intesecter;
        this.comparer = comparer;
        this.interfaceManager = interfaceManager;
        this.segmentEditor = segmentEditor;
        this.elementResolver = elementResolver;
        this.segmentWriter = segmentWriter;
        this.visibilityController = visibilityController;
        this.directShapeManager = directShapeManager;
    }

    /// <summary>
    /// These working fields are declared after the constructor and are not set by it. The document,
    /// direct shape, curve, curve anchor list and test point list all start null, so any use must
    /// come after they are assigned.
    /// </summary>
    private Document _doc;
    private DirectShape _directShape;
    private Curve _curve;
    private IList<CurveAnchor> curves;
    private IList<XYZ> _testPoints;
}
