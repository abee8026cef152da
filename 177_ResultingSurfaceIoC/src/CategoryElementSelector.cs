/*
 * Decides which Revit elements the surface tool may pick and builds the selection filters that use
 * that decision. An element is allowed when its category is in a fixed multi-category list and it
 * is not a topography surface that is a site sub-region or tied to a building pad. The level check
 * admits elements that have no level, and otherwise requires the element's level to be one of the
 * given levels. The default filter pairs a schema-entity filter with this selector instance.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using ResultingSurfaceIoC.Entities.Filters;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class CategoryElementSelector : IElementSelectionFilter
{
    /// <summary>
    /// Some categories are named and others are raw numeric values cast to BuiltInCategory; the
    /// filter matches an element whose category is any entry.
    /// </summary>
    private ElementFilter categoryFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>
    {
        (BuiltInCategory)(-2006138),
        BuiltInCategory.OST_Columns,
        (BuiltInCategory)(-2001263),
        BuiltInCategory.OST_Floors,
        BuiltInCategory.OST_GenericModel,
        BuiltInCategory.OST_Mass,
        (BuiltInCategory)(-2006202),
        (BuiltInCategory)(-2006203),
        (BuiltInCategory)(-2006204),
        (BuiltInCategory)(-2006205),
        (BuiltInCategory)(-2006219),
        (BuiltInCategory)(-2006221),
        (BuiltInCategory)(-2006225),
        (BuiltInCategory)(-2006229),
        BuiltInCategory.OST_Parking,
        BuiltInCategory.OST_Ramps,
        BuiltInCategory.OST_Roads,
        BuiltInCategory.OST_Roofs,
        BuiltInCategory.OST_Site,
        BuiltInCategory.OST_Stairs,
        BuiltInCategory.OST_StructuralColumns,
        BuiltInCategory.OST_StructConnections,
        BuiltInCategory.OST_StructuralFoundation,
        BuiltInCategory.OST_StructuralFraming,
        BuiltInCategory.OST_Topography,
        BuiltInCategory.OST_Walls
    });

    public ISelectionFilter CreateFilter(IList<ElementId> parentStorageIds)
    {
        return new Entities.Filters.ElementSelectionFilter(parentStorageIds);
    }

    public bool AllowsElementOnLevels(Element element, IList<Level> levels)
    {
        // An element with no level passes whatever the list holds, so even an empty levels list
        // admits it.
        if (element.LevelId.Equals(ElementId.InvalidElementId))
        {
            return true;
        }

        // Otherwise one of the levels must have the same id as the element's level; an empty list
        // rejects the element.
        return levels.Select(level => level.Id).ToList().Any(id => id.Equals(element.LevelId));
    }

    public bool AllowsElement(Element element)
    {
        // IsElementValid is true for sub-regions and pad surfaces, and the negation excludes them:
        // a plain toposurface passes, while a sub-region of it does not.
        return categoryFilter.PassesFilter(element) && !IsElementValid(element);
    }

    public bool IsElementValid(Element element)
    {
        return IsSiteSubRegion(element) || IsBuildingPadSurface(element);
    }

    private bool IsBuildingPadSurface(Element element)
    {
        var surface = element as TopographySurface;
        // The cast gives null for anything that is not a TopographySurface, so walls, floors and
        // similar elements return false here.
        return surface != null && surface.IsAssociatedWithBuildingPad;
    }

    private bool IsSiteSubRegion(Element element)
    {
        var surface = element as TopographySurface;
        return surface != null && surface.IsSiteSubRegion;
    }

    public ISelectionFilter CreateDefaultFilter()
    {
        // The selector passes itself into the filter, so the default filter works from this
        // instance.
        return new TopographySelectionFilter(new SchemaEntityFilter(), this);
    }
}
