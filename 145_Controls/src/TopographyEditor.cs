/*
 * Holds the services for editing topography in a view, all injected and readonly: settings,
 * interface and direct shape managers, a curve filter, a segment editor and writer, an R-tree
 * point comparer, a document initializer and an element resolver. The working state for an edit is
 * left null by the constructor. That state covers the document, UI document, element ids, curve
 * anchors, a point and two DirectShape slots.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyEditor : IViewManipulator
{
    private readonly ISettingsValues settingsValues;
    private readonly IInterfaceManager interfaceManager;
    private readonly IDirectShapeManager directShapeManager;
    private readonly ICurveFilter curveFilter;
    private readonly ISegmentEditor segmentEditor;
    private readonly IRTreeXYZComparer xyzComparer;
    private readonly IDocumentInitializer documentInitializer;
    private readonly ElementResolver elementResolver;
    private readonly ISegmentWriter segmentWriter;
    private IList<ElementId> elementIds;
    private Document document;
    private IList<CurveAnchor> anchors;
    private XYZ point;
    private UIDocument uiDocument;
    /// <summary>
    /// Two separate DirectShape references, both null until assigned.
    /// </summary>
    private DirectShape firstShape;
    private DirectShape secondShape;

    /// <summary>
    /// Stores the nine services in parameter order and does nothing else; no argument is checked
    /// for null.
    /// </summary>
    public TopographyEditor(ISettingsValues settingsValues, IInterfaceManager interfaceManager, IDirectShapeManager directShapeManager, ICurveFilter curveFilter, ISegmentEditor segmentEditor, IRTreeXYZComparer xyzComparer, IDocumentInitializer documentInitializer, ElementResolver elementResolver, ISegmentWriter segmentWriter)
    {
        this.settingsValues = settingsValues;
        this.interfaceManager = interfaceManager;
        this.directShapeManager = directShapeManager;
        this.curveFilter = curveFilter;
        this.segmentEditor = segmentEditor;
        this.xyzComparer = xyzComparer;
        this.documentInitializer = documentInitializer;
        this.elementResolver = elementResolver;
        this.segmentWriter = segmentWriter;
    }
}
