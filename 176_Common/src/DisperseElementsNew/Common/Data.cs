/*
 * Builds the Revit element filters and the family-type check that the scatter feature uses.
 * PlantingAreaElementFilter picks DirectShapes tagged through their Comments parameter.
 * HostElementFilter widens that to host surface classes and spatial categories.
 * ScatterGroupOrAssemblyFilter finds groups or assemblies that carry either of two extensible
 * storage schemas. Each filter property builds a new filter on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace DisperseElementsNew.Common;

public static class Data
{
    /// <summary>
    /// Element classes whose instances can host a scatter; HostElementFilter ORs one class filter
    /// per entry.
    /// </summary>
    private static readonly List<Type> hostTypes = new()
    {
        typeof(TopographySurface),
        typeof(Ceiling),
        typeof(RoofBase),
        typeof(Floor),
        typeof(Toposolid)
    };

    /// <summary>
    /// Spatial categories accepted as hosts, matched by category filter instead of class filter.
    /// </summary>
    private static readonly List<BuiltInCategory> hostCategories = new()
    {
        BuiltInCategory.OST_Areas,
        BuiltInCategory.OST_Rooms,
        BuiltInCategory.OST_MEPSpaces,
        BuiltInCategory.OST_HVAC_Zones
    };

    /// <summary>
    /// Matches only DirectShapes whose instance Comments parameter exactly equals
    /// ScatterState.captionText.
    /// </summary>
    public static ElementFilter PlantingAreaElementFilter
    {
        get
        {
            var provider = new ParameterValueProvider(
                new ElementId(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS));
            // captionText is read on each get, so a change in ScatterState applies from the next
            // read of this property.
            var rule = new FilterStringRule(provider, new FilterStringEquals(),
                ScatterState.captionText);
            ElementFilter elementFilter = new LogicalAndFilter(
                new ElementClassFilter(typeof(DirectShape)),
                new ElementParameterFilter(rule));
            return elementFilter;
        }
    }

    public static ElementFilter HostElementFilter
    {
        get
        {
            var elements = hostTypes.Select(t => new ElementClassFilter(t)).Cast<ElementFilter>()
                .ToList();
            var categories2 = hostCategories.Select(t => new ElementCategoryFilter(t)).Cast<ElementFilter>().ToList();
            var element = new LogicalOrFilter(elements);
            var categories = new LogicalOrFilter(categories2);
            // An element passes if it is a tagged planting-area DirectShape, an instance of any
            // host class, or in any host category.
            ElementFilter elementFilter =
                new LogicalOrFilter(PlantingAreaElementFilter, new LogicalOrFilter(element, categories));
            return elementFilter;
        }
    }

    public static ElementFilter ScatterGroupOrAssemblyFilter
    {
        get
        {
            var filter = new LogicalOrFilter(new ElementClassFilter(typeof(Group)),
                new ElementClassFilter(typeof(AssemblyInstance)));
            // Either schema GUID is enough, but the element must also be a Group or
            // AssemblyInstance because of the AND below.
            var filters = new LogicalOrFilter(new List<ElementFilter>
            {
                new ExtensibleStorageFilter(StorageGuids.scatterGroupGuid),
                new ExtensibleStorageFilter(StorageGuids.scatterGroupGuid2024)
            });
            ElementFilter elementFilter = new LogicalAndFilter(filter, filters);
            return elementFilter;
        }
    }

    /// <summary>
    /// Accepts only a valid FamilySymbol in a model category listed in ScatterState.categories, from
    /// a one-level-based family that is editable or in-place.
    /// </summary>
    public static bool IsElementProperForScatter(Element element)
    {
        // Null and deleted elements are rejected first, because the later checks read Category and
        // Family from a live object.
        if (element?.IsValidObject != true)
        {
            return false;
        }

        // An element with no category fails here, because no listed category Id equals a null Id.
        if (!ScatterState.categories.Any(category => category.Id.Equals(element.Category?.Id)))
        {
            return false;
        }

        if (element.Category?.CategoryType.Equals(CategoryType.Model) != true)
        {
            return false;
        }

        if (element is not FamilySymbol familySymbol)
        {
            return false;
        }

        // Only one-level-based families qualify, so a face-based or work-plane-based type returns
        // false here.
        if (!familySymbol.Family.FamilyPlacementType.Equals(FamilyPlacementType.OneLevelBased))
        {
            return false;
        }

        if (!familySymbol.Family.IsEditable && !familySymbol.Family.IsInPlace)
        {
            return false;
        }

        return true;
    }
}
