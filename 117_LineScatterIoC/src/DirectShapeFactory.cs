using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class DirectShapeFactory
{
    /// <summary>
    /// Returns null for empty input or when no object is valid for a DirectShape; in that case the
    /// created shape stays in the document without geometry.
    /// </summary>
    public static DirectShape CreateDirectShape(List<GeometryObject> x,
        Document doc)
    {
        if (!CollectionHelper.HasItems(x))
        {
            return null;
        }

        var builtInCategory = new ElementId(
            BuiltInCategory.OST_GenericModel
        );

        var target = DirectShape.CreateElement(
            doc,
            builtInCategory
        );
        var geometryObjectList = FilterNonSolidsOrMeshes(
            target,
            x
        );
        if (!geometryObjectList.Any())
        {
            return null;
        }

        target.SetShape(
            geometryObjectList
        );
        return target;
    }

    private static IList<GeometryObject> FilterNonSolidsOrMeshes(
        DirectShape _DirectShape,
        List<GeometryObject> input)
    {
        return input.Where(
                        _ => _DirectShape.IsValidGeometry(
                            _
                        )
                    )
                    .ToList();
    }

    /// <summary>
    /// The element's box as the given view shows it; null for a missing or deleted element.
    /// </summary>
    public static BoundingBoxXYZ GetBoundingBox(Element x, View view)
    {
        return x?.IsValidObject == true ? x.get_BoundingBox(view) : null;
    }
}
