using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// IsReady, GetState and Reset together let a caller poll an item, read it and clear it for reuse.
/// </summary>
internal interface IStatefulItem
{
    bool IsReady();
    object GetState();
    void Reset();
}

internal interface IRefreshable
{
    void Refresh();
}

internal interface ITopographySource
{
    IEditCommand CreateFromReference(Reference reference);
    void Initialize(Document document);
}

/// <summary>
/// Splits one picked reference into several groups of references; Reset drops any state kept
/// between calls.
/// </summary>
// IReferenceGrouper3: the tool's IReferenceGrouper here, named apart, for 145 holds another IReferenceGrouper (other members) in the same global namespace
internal interface IReferenceGrouper3
{
    IList<List<Reference>> GroupReferences(Reference reference);
    void Reset();
}

internal interface IMeshGeometryProvider
{
    IList<GeometryObject> GetMeshGeometry(Mesh mesh);
}

// ILineMerger3: the tool's ILineMerger2 here, named apart, for 145 holds another ILineMerger2 (other members) in the same global namespace
internal interface ILineMerger3
{
    IList<Line> MergeLines(Document document, IList<Line> lines, IList<Line> otherLines);
}

/// <summary>
/// EditSurfaceFromCurves and EditSurfaceFromSource both return a TopographySurface, which may
/// differ from the surface passed in.
/// </summary>
internal interface IToposurfaceEditor
{
    TopographySurface EditSurfaceFromCurves(UIApplication uiApplication, TopographySurface surface, IList<Curve> curves);
    TopographySurface EditSurfaceFromSource(UIApplication uiApplication, TopographyBuilder builder);
}

internal interface IElementPairHandler
{
    void HandleElementPair(Element first, Element second);
}

/// <summary>
/// Link takes a whole element, while LinkElements pairs two elements by id; Unlink takes no
/// argument.
/// </summary>
internal interface IElementLinker
{
    void Link(ITopographyElement element);
    void LinkElements(ElementId firstId, ElementId secondId);
    void Unlink();
}

internal interface ILocalizer
{
    string Translate2(MultiLangKey key);
}

internal interface IInitializable
{
    void Initialize();
    void InitializeWithDocument(Document document);
}

internal interface IValidatable
{
    bool IsValid();
}

internal interface IPointPathBuilder
{
    IList<XYZ> BuildPath(IList<XYZ> points, IList<XYZ> otherPoints, bool flag, double value);
}

/// <summary>
/// Each method returns one point set for the element, in line with the point kinds listed in
/// PointSetKind.
/// </summary>
internal interface IElementPointProvider
{
    IList<XYZ> GetBoundaryPoints(Element element);
    IList<XYZ> GetOutlinePoints(Element element);
    IList<XYZ> GetInternalPoints(Element element);
    IList<XYZ> GetSplitPoints(Element element);
}

/// <summary>
/// The getter and setter pairs let a caller read and replace each value on its own.
/// </summary>
internal interface IToleranceSettings
{
    double GetMinimumDistance();
    void SetMinimumDistance(double value);
    double GetTolerance();
    void SetTolerance(double value);
    double GetSmoothingFactor();
    void SetSmoothingFactor(double value);
}

internal interface IParameterCalculator
{
    /// <summary>
    /// Returns one nullable value per point, so null can stand for a point that has no result.
    /// </summary>
    IList<double?> CalculateParameters(IList<XYZ> points, IList<Curve> curves);
}

internal interface IToolCommandHandler
{
    void Run(UIApplication uiApplication);
    void RunWithoutContext();
    void Cancel();
    void Complete();
    void Undo();
    void RunNamed(string name);
}

internal interface IOutlineBuilder
{
    /// <summary>
    /// Returns a list of point lists, so one element can yield several outlines.
    /// </summary>
    IList<IList<XYZ>> BuildOutlines(ITopographyElement element, IList<Curve> curves);
}
