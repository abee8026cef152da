/*
 * Converts a tree of loop nodes into a matching tree of point nodes by recursing through the
 * children. Each node's outline curves are reduced to their endpoints, points closer than the
 * default tolerance are passed through RemoveClosePoints, and the coordinates are copied into
 * plain point records.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class GeometryTreeConverter
{
    public static List<PointNode> ToTreeNodes(List<LoopNode> models)
    {
        // A null input gives an empty list, not null, so callers can iterate the result without a
        // check.
        if (models == null)
        {
            return new List<PointNode>();
        }
        else
        {
            return models
                .Select(GetFromModel)
                .ToList();
        }
    }

    internal static Point3D ToPointData(XYZ xyz)
    {
        return new Point3D(xyz.X, xyz.Y, xyz.Z);
    }


    private static PointNode GetFromModel(LoopNode model)
    {
        var result = new PointNode();

        if ((model.GetOutline() != null) && model.GetOutline().Any())
        {
            // Each curve adds both its start and end, so a closed loop of four lines yields eight
            // points, with every corner listed twice, before RemoveClosePoints runs.
            var contourPoints = RevitGeometryExtensions.RemoveClosePoints(
                    model.GetOutline().SelectMany(curve => new[] { curve.GetEndPoint(0), curve.GetEndPoint(1) }),
                    AppConfig.DefaultTolerance)
                .Select(x => ToPointData(x)).ToList();

            result.Points = contourPoints;
        }

        // A node with no outline or no children keeps the Points or Children value that a new
        // PointNode starts with.
        if ((model.GetChildren() != null) && CollectionChecks.HasItems(model.GetChildren()))
        {
            result.Children = model.GetChildren().Select(GetFromModel).ToList();
        }

        return result;
    }
}
