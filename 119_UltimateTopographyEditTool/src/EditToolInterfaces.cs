/*
 * Declares internal contracts for the editing side of the tool. They cover refreshing state and
 * views, geometry operations, shape edit sessions, element and reference handling, DirectShape
 * creation, profile building and parameter reading and writing. Several contracts come as overload
 * pairs, one taking a UIApplication and one taking nothing. Several others expose an Initialize,
 * Bind or SetDocument method that hands over the UIApplication or Document they work in.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IStateRefresher
{
    void Refresh(UIApplication uiapp);
    void Refresh();
}

internal interface IGeometryOperations
{
    void Initialize(UIApplication uiapp);
    void OnIdle(double averageElevationToUnify);
    void ResetAllFactories();
    void Mirror(UIApplication uiapp);
    void Rotate(UIApplication uiapp);
    XYZ GetPlaneIntersection(XYZ averagePoint, XYZ sketchPoint);
}

internal interface IViewUpdater
{
    void Update(UIApplication uiapp);
    void Update();
}

internal interface IStateClearer
{
    void ClearState();
}

/// <summary>
/// One shape edit session: Bind, then Begin, then edits, then End, or Cancel to abandon.
/// </summary>
// IEditSession2: the tool's IEditSession here, named apart, for 145 holds another IEditSession (other members) in the same global namespace
internal interface IEditSession2
{
    /// <summary>
    /// The bool result lets the caller branch on whether the shape at that index took the given
    /// elevation.
    /// </summary>
    bool TryApplyShape(int index, double elevation);
    /// <summary>
    /// Returns the session's profile points as IProfilePoint values, the same point type the
    /// profile builder and curve writer use.
    /// </summary>
    IList<IProfilePoint> GetProfilePoints();
    void Bind(Document doc);
    void ResetPoints();
    void Begin();
    void End();
    void SetInputPoints(IList<XYZ> points);
    void Cancel();
}

internal interface IAppInitializer
{
    void Initialize(UIApplication uiapp);
}

internal interface IFlagProvider
{
    (bool, bool) GetFlags(UIApplication uiapp);
}

internal interface INameHolder
{
    void InitialiseLogPath();
    void WriteLine(string text);
}

internal interface IElementEditor
{
    void Initialize(UIApplication uiapp);
    void SetElement(ElementId elementId);
    /// <summary>
    /// Settings arrive as a single TopoSolidSettings object, separate from choosing the element.
    /// </summary>
    void ApplySettings(TopoSolidSettings settings);
    /// <summary>
    /// This overload of SetElement takes the Element itself instead of its ElementId.
    /// </summary>
    void SetElement(Element element);
    void Complete();
}

internal interface ICommandRunner
{
    void Run(UIApplication uiapp);
}

internal interface IReferenceManager
{
    void Initialize(UIApplication uiapp);
    Reference GetReference(ElementId elementId);
    /// <summary>
    /// A Reference maps to a list of CheckableElementItem entries, and Register ties a Reference to
    /// a list of element ids.
    /// </summary>
    IList<CheckableElementItem> GetReferenceInfo(Reference reference);
    void Register(Reference reference, IList<ElementId> elementIds);
    void Select(Reference reference);
    void Highlight(Reference reference);
}

internal interface IFilterProvider2
{
    ElementFilter CreateFilter();
}

internal interface IDocumentHandler
{
    void Activate(UIDocument uidoc);
    void Deactivate();
    void UpdateBoundingBox(IList<XYZ> points);
}

internal interface IGeometryHost
{
    void SetDocument(Document doc);
    /// <summary>
    /// CreateDirectShape takes a list of geometry objects plus a category id, while the
    /// CreateShapeFromGeometry methods take one geometry object; all return an ElementId.
    /// </summary>
    ElementId CreateDirectShape(IList<GeometryObject> geometries, ElementId categoryId, bool isOptional);
    ElementId CreateShapeFromGeometryOptional(GeometryObject geometry, bool isOptional);
    ElementId CreateShapeFromGeometry(GeometryObject geometry);
    void SetTargetElementId(ElementId elementId);
    Document GetDocument();
    /// <summary>
    /// SetShapeForVersion and ApplyShapeOptions act on an existing DirectShape rather than creating
    /// one.
    /// </summary>
    void SetShapeForVersion(DirectShape directShape, IList<GeometryObject> geometries);
    void ApplyShapeOptions(DirectShape directShape, bool isVisible);
}

internal interface IStatusHandler
{
    void Start();
    void Execute();
    void Finish();
}

internal interface IProfileBuilder
{
    void Initialise(Document doc);
    void AddReference(Reference reference, double elevation);
    IList<IProfilePoint> GetSelectedItems(bool isSelected);
    void UpdateSelectedValue(double value);
}

internal interface ICurveWriter
{
    void WriteProfilePoints(Document doc, IList<IProfilePoint> points);
}

internal interface IElementFilterRunner
{
    /// <summary>
    /// Both checks return one bool for the whole list of builders, not one per builder.
    /// </summary>
    bool CanDelete(UIApplication uiapp, IList<TopographyBuilder> builders);
    bool CanApply(UIApplication uiapp, IList<TopographyBuilder> builders);
}

internal interface IParameterReader
{
    /// <summary>
    /// This Read has the same signature as the Read in IElementParameterAccessor.
    /// </summary>
    IPointTransformer2 Read(Element element, int? index);
}

internal interface IElementParameterAccessor
{
    IPointTransformer2 Read(Element element, int? index);
    /// <summary>
    /// Write takes the same element, transformer and nullable index that Read takes, so a value
    /// read can be written back.
    /// </summary>
    void Write(Element element, IPointTransformer2 transformer, int? index);
}
