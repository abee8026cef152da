/*
 * Groups a list of geometry testers with the document they belong to and answers questions by
 * testing each item in turn. SyncAndDeleteInvalid first writes every item's profile points through
 * the curve writer and then deletes those scene ids that still resolve to live elements.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementSet2(
    Document document,
    IList<IGeometryTester> simpleSceneObjects,
    ICurveWriter sceneElementRemover)
{
    public IList<IGeometryTester> GetElements() => simpleSceneObjects;

    /// <summary>
    /// An empty set never contains anything.
    /// </summary>
    public bool ContainsGeometry(GeometryObject geometryObject) => simpleSceneObjects.Any(_ => _.Intersects(geometryObject));

    public bool ContainsPoint(XYZ point) => simpleSceneObjects.Any(_ => _.IsInside(point));

    /// <summary>
    /// All returns true for an empty list, so an empty set counts as valid.
    /// </summary>
    public bool AllValid() => simpleSceneObjects.All(_ => _.HasScene);

    public void SyncAndDeleteInvalid()
    {
        // Points are gathered before any element is deleted.
        var nodes = simpleSceneObjects.SelectMany(_ => _.GetNodes())
            .ToList();
        sceneElementRemover.WriteProfilePoints(document, nodes);

        var deleteIds = simpleSceneObjects
            .Select(_ => _.SceneId)
            .Where(_ => IsValidElement(_))
            .ToList();

        if (deleteIds.Any())
        {
            document.Delete(deleteIds);
        }
    }

    private bool IsValidElement(ElementId id)
    {
        // A null id and InvalidElementId are both skipped before the document is queried.
        if (id == null || id.Equals(ElementId.InvalidElementId))
            return false;

        // A missing element makes the ?. give null, which compares unequal to true.
        return document.GetElement(id)?.IsValidObject == true;
    }

    public void ProcessAll()
    {
        foreach (var simpleSceneObject in simpleSceneObjects)
        {
            simpleSceneObject.KillScene();
        }
    }

    /// <summary>
    /// True when some item has a scene but its SceneId is still InvalidElementId.
    /// </summary>
    public bool HasActiveItems() => simpleSceneObjects
        .Where(_ => _.HasScene)
        .Any(_ => _.SceneId.Equals(ElementId.InvalidElementId));

    public IList<IProfilePoint> GetItems()
        => simpleSceneObjects
            .SelectMany(_ => _.GetNodes())
            .ToList();

    /// <summary>
    /// One id per item, including invalid ones, in item order.
    /// </summary>
    public IList<ElementId> GetElementIds()
        => simpleSceneObjects
            .Select(_ => _.SceneId)
            .ToList();
}
