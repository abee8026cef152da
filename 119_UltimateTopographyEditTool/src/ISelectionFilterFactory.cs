/*
 * Declares one internal contract that gathers element tests and Revit selection filter builders in
 * one place. Its bool members test a single Element, FamilySymbol or View. Its Create members
 * return an Autodesk.Revit.UI.Selection.ISelectionFilter for Revit pick calls. Most of these are
 * built from a UIDocument, Document, element ids or profile points, and two take no arguments.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names


internal interface ISelectionFilterFactory
{
    bool IsSelectable(Element element);
    bool IsValidElement(Element element);
    bool IsElementAllowed(Element element);
    /// <summary>
    /// This overload adds a set of excluded points and the current point, so the test can depend on
    /// points already in use.
    /// </summary>
    bool IsSelectable(Element element, HashSet<IProfilePoint> excludedPoints, IProfilePoint currentPoint);
    /// <summary>
    /// The edge filter is built from profile points and curves rather than from a document.
    /// </summary>
    ISelectionFilter CreateEdgeFilter(IList<IProfilePoint> linearEdges, IProfilePoint closedEdge, IList<Curve> selectedLineList);
    ISelectionFilter CreateSurfaceFilter(UIDocument uidoc, XYZ selectedPoint, IPlaneCutter topographyCategory, bool isOnlyReferenceSurfaceToMark);
    ISelectionFilter CreateElementFilter(UIDocument uidoc, ElementId elementId);
    bool IsSymbolSelectable(FamilySymbol symbol);
    bool IsHostElement(Element element);
    ISelectionFilter CreateExclusionFilter(ElementId elementId, UIDocument uidoc);
    ISelectionFilter CreateSourceFilter(UIDocument uiDocument, UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode viewOptionalParameter);
    ISelectionFilter CreatePointFilter(UIDocument uiDocument, IPointEditor snapOptionalParameter);
    bool IsViewSupported(View view);
    bool IsSiteCategoryOrNull(Element element);
    bool PassesMulticategoryFilter(Element element);
    ISelectionFilter CreatePointSelectorFilter(IPointSelector enumMacros, Document doc);
    bool IsViewValid(View view);
    ISelectionFilter CreateIdFilter(IList<ElementId> elementIds);
    bool IsCopyable(Element element);
    ISelectionFilter CreateViewFilter(UIDocument uidoc, ElementId mainViewId);
    bool IsMonitored(Element element);
    ISelectionFilter CreateDocumentFilter(Document doc);
    /// <summary>
    /// CreateExcludeIdFilter and CreateIdFilter both take a list of element ids.
    /// </summary>
    ISelectionFilter CreateExcludeIdFilter(IList<ElementId> hostElementIds);
    bool IsEditable(Element element);
    /// <summary>
    /// These two pick filters take no arguments, so their rules come from the implementation alone.
    /// </summary>
    ISelectionFilter CreateCategoryPickFilter();
    ISelectionFilter CreateMulticategoryPickFilter();
}
