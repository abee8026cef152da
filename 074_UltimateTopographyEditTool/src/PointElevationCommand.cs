/*
 * Undoable command that sets a fixed set of topography points to elevation zero and, on undo,
 * writes back the elevations given to its constructor; both go through the point editor from
 * ServiceLocator.
 */
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointElevationCommand : ICommandItem {
    private readonly IList<ITopoPoint> points;
    private readonly IList<double> originalElevations;
    private readonly List<double> zeroElevations;
    public PointElevationCommand(IList<ITopoPoint> points, IList<double> elevations) {
        this.points = points;
        originalElevations = elevations;
        // Holds one zero per point, so three points give [0, 0, 0].
        zeroElevations = points.Select(point => 0.0).ToList();
    }
    public string Name {
        get {
            return nameof(PointElevationCommand);
        }
    }
    public void Execute() {
        ServiceLocator.GetPointEditor().SetElevations(points, zeroElevations);
    }
    public void Undo() {
        ServiceLocator.GetPointEditor().SetElevations(points, originalElevations);
    }
}
