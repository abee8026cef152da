/*
 * Decides what may be picked from the tool's current main mode, which is read from ServiceLocator
 * on each call. The anchor element is always refused. In slope-path mode any element that fails
 * the surface filter is allowed, and in mid-points mode elements passing either the surface or the
 * auxiliary filter are allowed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ModeSelectionFilter : ISelectionFilter
{
    private readonly IGeometryAnchor anchor;
    private ElementFilter surfaceFilter;
    private readonly ElementFilter auxiliaryFilter;
    private readonly Document document;


    public ModeSelectionFilter(IGeometryAnchor geometryAnchor, ISelectionFilterFactory filterFactory, Document doc)
    {
        anchor = geometryAnchor;
        surfaceFilter = filterFactory.CreateSurfaceFilter();
        auxiliaryFilter = filterFactory.CreateAuxiliaryFilter();
        document = doc;
    }


    public bool AllowElement(Element element)
    {
        if (Equals(element.Id, anchor.GetAnchorElementId())) return false;
        switch (ServiceLocator.GetToolSettings().MainMode)
        {
            case ToolStep.SlopePath:
                return AllowForSlopePath(element);
            case ToolStep.InsertMidPoints:
                return AllowForMidPoints(element);
        }

        // Any other mode refuses every element.
        return false;
    }


    private bool AllowForSlopePath(Element element)
    {
        return !surfaceFilter.PassesFilter(element);
    }



    private bool AllowForMidPoints(Element element)
    {
        return surfaceFilter.PassesFilter(element) || auxiliaryFilter.PassesFilter(element);
    }


    public bool AllowReference(Reference reference, XYZ position)
    {
        // The picked point is stored on the anchor before the decision, so it changes even when
        // the reference is then refused.
        anchor.SetAnchorPoint(reference.GlobalPoint);
        Element element = document.GetElement(reference);
        switch (ServiceLocator.GetToolSettings().MainMode)
        {
            case ToolStep.SlopePath:
                return true;
            case ToolStep.InsertMidPoints:
                // References are narrower than elements here: only surface elements pass, so
                // auxiliary elements are refused at this step.
                return surfaceFilter.PassesFilter(element);
        }

        return false;
    }
}
