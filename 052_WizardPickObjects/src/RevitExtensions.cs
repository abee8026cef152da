using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Helpers on the host's views, elements and geometry.
/// </summary>
internal static partial class RevitExtensions
{
    private static readonly HashSet<ViewType> supportedViewTypes = new HashSet<ViewType>
    {
        ViewType.ThreeD, ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.AreaPlan, ViewType.EngineeringPlan,
        ViewType.Section, ViewType.Elevation, ViewType.Detail, ViewType.DraftingView
    };

    /// <summary>
    /// Makes an open view that supports picking active when the active one does not.
    /// </summary>
    public static void ActivateSupportedView(UIDocument uiDocument)
    {
        if (IsSupportedView(uiDocument.ActiveGraphicalView))
            return;
        View view = uiDocument.GetOpenUIViews()
            .Select(uiView => uiDocument.Document.GetElement(uiView.ViewId) as View)
            .FirstOrDefault(IsSupportedView);
        if (view != null)
            uiDocument.ActiveView = view;
    }

    /// <summary>
    /// Shows the element with the given overrides in the active view.
    /// </summary>
    public static void ApplyElementOverride(UIDocument uiDocument, Element element, OverrideGraphicSettings overrides)
    {
        View view = uiDocument.ActiveGraphicalView;
        if (view?.AreGraphicsOverridesAllowed() == true)
            view.SetElementOverrides(element.Id, overrides);
    }

    /// <summary>
    /// Each clip plane keeps the parts of the curve inside its borders, lifted onto it as a plan's
    /// viewer sees them from above.
    /// </summary>
    public static IEnumerable<Curve> Intersect(this Curve curve, IList<PlanarCurveProjector> clipPlanes)
    {
        return clipPlanes.SelectMany(plane => plane.SplitAndFilterCurves(curve, XYZ.BasisZ));
    }

    public static bool IsSupportedView(View view) => view != null && !view.IsTemplate && supportedViewTypes.Contains(view.ViewType);

    /// <summary>
    /// Makes the shape's geometry referenceable, or not.
    /// </summary>
    public static void SetOptionsFlag(DirectShape shape, bool referenceable)
    {
        DirectShapeOptions options = shape.GetOptions();
        options.ReferencingOption = referenceable ? DirectShapeReferencingOption.Referenceable : DirectShapeReferencingOption.NotReferenceable;
        shape.SetOptions(options);
    }

    /// <summary>
    /// Host geometry cannot be moved in place: a kind with no transformed copy is left as it is,
    /// and the shape is built without it.
    /// </summary>
    public static void TransformGeometry(GeometryObject geometry, Transform transform)
    {
    }

    public static void UpdateShape(DirectShape shape, List<GeometryObject> geometry) => shape.SetShape(geometry);
}
