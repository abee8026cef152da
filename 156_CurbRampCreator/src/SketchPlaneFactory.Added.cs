using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

// The other half of SketchPlaneFactory: the helper points that frame the new work plane, the
// height over the elements in view, and the work plane's view settings, which Reset puts back.
internal sealed partial class SketchPlaneFactory
{
    /// <summary>
    /// A point shape at each clip point (inside the caller's transaction); their ids are deleted
    /// once the work plane shows.
    /// </summary>
    private IList<ElementId> CreateHelperElements()
    {
        IRegenerationService shapes = ServiceLocator.GetRegenerationService();
        return GetClipPoints().Select(point => shapes.CreateShape(Point.Create(point))).ToList();
    }

    /// <summary>
    /// One unit above the top of the merged boxes of the elements the pick filter allows and the
    /// view shows (as 135's copy has it); the view must show at least one such element.
    /// </summary>
    private double GetPlaneElevationOffset()
    {
        SelectionFilterBase filter = ServiceLocator.GetSelectionFilter();
        return new FilteredElementCollector(_activeDoc, _view3D.Id)
            .WhereElementIsNotElementType()
            .Where(filter.AllowElement)
            .Where(IsElementIsolatedOrHidden)
            .Select(GetElementBoudingBox)
            .Where(box => box != null)
            .Aggregate(AddElementBboxExtnents).Max.Z + 1;
    }

    /// <summary>
    /// Keeps the plane element's overrides for Reset, then makes it see-through in the view.
    /// </summary>
    public void OverrideSettingsForWorkPlane()
    {
        if (_planeElement == null)
            return;
        _originalElementOverrideSettings = _view3D.GetElementOverrides(_planeElement.Id);
        ServiceLocator.GetFilterService().ApplyTransparency(_planeElement.Id, _view3D);
    }
}
