using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

// The other half of WorkPlaneManager: the points that frame the work plane indicator and the
// indicator's view settings, which Reset puts back.
internal sealed partial class WorkPlaneManager
{
    private const double IndicatorReach = 29999;

    /// <summary>
    /// Point shapes at the given height, one at each end of the axes far out from the origin, so
    /// that the work plane indicator spans the whole model; their ids are deleted once it shows.
    /// </summary>
    private IList<ElementId> CreateAndSelectSketchPlaneForWorkingPlaneIndicator(double height)
    {
        IRegenerationService shapes = ServiceLocator.GetRegenerationService();
        return new List<XYZ>
        {
            new XYZ(-IndicatorReach, 0, height),
            new XYZ(0, IndicatorReach, height),
            new XYZ(IndicatorReach, 0, height),
            new XYZ(0, -IndicatorReach, height)
        }.Select(point => shapes.CreateShape(Point.Create(point))).ToList();
    }

    /// <summary>
    /// Keeps the indicator's overrides for Reset, then makes it see-through in the plan.
    /// </summary>
    public void OverrideSettingsForWorkPlane()
    {
        if (WorkPlaneElement == null)
            return;
        _workPlaneOverrideGraphicSettings = _planView.GetElementOverrides(WorkPlaneElement.Id);
        ServiceLocator.GetFilterService().ApplyTransparency(WorkPlaneElement.Id, _planView);
    }
}
