/*
 * Snapshots each view's graphic overrides for a topography surface and its related elements, then
 * writes them back later. BindSurface(surface) collects the views that pass IncludeView, gathers
 * subregion and building-pad ids, adds the surface's own id, and stores one settings entry per
 * element per view that allows overrides. BindSurface(oldId, newId) moves a saved entry to an
 * element's new id. The parameterless BindSurface reapplies every stored setting. The surface
 * overload must run first, because it creates the map the other two read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class PadViewOverrideManager : ISurfaceBinder
{
    /// <summary>
    /// Set only when a non-null surface is bound. The parameterless BindSurface uses it to turn
    /// stored view ids back into views.
    /// </summary>
    Document document;
    /// <summary>
    /// Keyed by element id, then by view id. For example, 3 element ids and 2 views that allow
    /// overrides give 3 inner maps of 2 entries each.
    /// </summary>
    Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> overrides;

    public PadViewOverrideManager()
    {

    }
    public void BindSurface(TopographySurface surface)
    {
        // The map is reset before the null check, so a null surface leaves it empty and a later
        // reapply does nothing.
        overrides = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();
        if (surface == null)
        {
            return;
        }
        document = surface.Document;
        IList<View> views = GetViews();
        IList<ElementId> elementIds = GetRelatedElementIds(surface);
        // The surface's own id is added so its overrides are saved alongside the related elements.
        elementIds.Add(surface.Id);
        overrides = CollectOverrides(views, elementIds);
    }
    IList<ElementId> GetRelatedElementIds(TopographySurface surface)
    {
        IList<ElementId> subRegionIds = GetSubRegionIds(surface);
        IList<ElementId> padIds = GetPadIds(surface);
        IList<ElementId> hostedPadIds = GetHostedPadIds(surface);
        // Concat keeps duplicates, so an id found by two lookups makes result.Add in
        // CollectOverrides throw.
        return Enumerable.Concat(Enumerable.Concat(subRegionIds, padIds), hostedPadIds).ToList();
    }
    IList<ElementId> GetSubRegionIds(TopographySurface surface)
    {
        return surface.GetHostedSubRegionIds();
    }
    IList<ElementId> GetPadIds(TopographySurface surface)
    {
        HostedPadClosure closure = new HostedPadClosure();
        closure.surface = surface;
        // Each selector delegate is built on first use and then reused from a static field.
        return new FilteredElementCollector(closure.surface.Document).OfClass(typeof(BuildingPad)).Cast<BuildingPad>()
            .Where(closure.Matches)
            .Select(DelegateCache.padIdSelector ?? (DelegateCache.padIdSelector = DelegateCache.Instance.SelectPadId))
            .ToList();
    }
    IList<ElementId> GetHostedPadIds(TopographySurface surface)
    {
        SubRegionClosure closure = new SubRegionClosure();
        closure.surface = surface;
        return new FilteredElementCollector(closure.surface.Document).OfClass(typeof(BuildingPad)).Cast<BuildingPad>()
            .Where(closure.Matches)
            .Select(DelegateCache.hostedPadIdSelector ?? (DelegateCache.hostedPadIdSelector = DelegateCache.Instance.SelectHostedPadId))
            .ToList();
    }
    Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> CollectOverrides(IList<View> views, IList<ElementId> elementIds)
    {
        Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> result = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();
        foreach (ElementId id in elementIds)
        {
            Dictionary<ElementId, OverrideGraphicSettings> viewOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
            foreach (View view in views)
            {
                // Views that refuse overrides are skipped, so an inner map can be empty.
                if (view.AreGraphicsOverridesAllowed())
                {
                    OverrideGraphicSettings settings = view.GetElementOverrides(id);
                    viewOverrides.Add(view.Id, settings);
                }
            }
            result.Add(id, viewOverrides);
        }
        return result;
    }
    IList<View> GetViews()
    {
        return new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>()
            .Where(DelegateCache.viewFilter ?? (DelegateCache.viewFilter = DelegateCache.Instance.IncludeView))
            .ToList();
    }
    public void BindSurface(ElementId oldId, ElementId newId)
    {
        // An unknown old id is ignored. A newId that is already a key makes Add throw.
        if (!overrides.ContainsKey(oldId))
        {
            return;
        }
        Dictionary<ElementId, OverrideGraphicSettings> viewOverrides = overrides[oldId];
        overrides.Remove(oldId);
        overrides.Add(newId, viewOverrides);
    }
    public void BindSurface()
    {
        View view;
        ElementId elementId;
        foreach (KeyValuePair<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> kvp in overrides)
        {
            elementId = kvp.Key;
            foreach (KeyValuePair<ElementId, OverrideGraphicSettings> kvp2 in kvp.Value)
            {
                // A deleted view resolves to null and is skipped. Permission is checked again
                // because it may have changed since the snapshot. Revit requires an open
                // transaction for SetElementOverrides.
                view = document.GetElement(kvp2.Key) as View;
                if (view?.AreGraphicsOverridesAllowed() == true)
                {
                    view.SetElementOverrides(elementId, kvp2.Value);
                }
            }
        }
    }

    private sealed partial class SubRegionClosure
    {
        public TopographySurface surface;
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        public static Func<BuildingPad, ElementId> padIdSelector;
        public static Func<BuildingPad, ElementId> hostedPadIdSelector;
        public static Func<View, bool> viewFilter;
        /// <summary>
        /// Supplies the instance methods that the static delegate fields point to.
        /// </summary>
        public static readonly DelegateCache Instance = new DelegateCache();
    }

    private sealed partial class HostedPadClosure
    {
        public TopographySurface surface;
    }
}
