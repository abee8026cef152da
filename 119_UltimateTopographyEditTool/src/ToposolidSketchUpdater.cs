/*
 * Revit updater that reacts to edits of toposolid sketches. Execute runs only when the updater is
 * not suspended, is enabled, and a contextual ribbon tab is active. It then prepares the document
 * through the wall type duplicator. For each modified sketch owned by a toposolid, it removes that
 * toposolid's filter and clears the stored data on the sketch's curve elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidSketchUpdater : TopographyUpdater
{
    private readonly WallTypeDuplicator _wallTypeDuplicator;
    private readonly IFilterProvider _filterProvider;
    private readonly IToposolidDataStore _dataStore;

    public ToposolidSketchUpdater(WallTypeDuplicator wallTypeDuplicator, IFilterProvider filterProvider, IToposolidDataStore dataStore)
    {
        _wallTypeDuplicator = wallTypeDuplicator;
        _filterProvider = filterProvider;
        _dataStore = dataStore;
    }

    protected override Guid GetUpdaterGuid()
    {
        // The updater id must stay the same between sessions, since Revit identifies updaters and
        // their triggers by it.
        return new Guid(StringResolver.Lookup2(-1193637514));
    }

    public override FeatureType GetUpdaterCategory()
    {
        return FeatureType.Toposolid;
    }

    public override global::Controls.UpdaterKind Type
    {
        get { return global::Controls.UpdaterKind.IsInSketchModeUpdater; }
    }

    public override ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public override string GetUpdaterName()
    {
        return base.GetUpdaterName() + StringResolver.Lookup2(-1193637589);
    }

    public override string GetAdditionalInformation()
    {
        return StringResolver.Lookup2(-1193637617);
    }

    public override void Execute(UpdaterData data)
    {
        if (IsSuspended())
        {
            return;
        }
        if (!IsEnabled())
        {
            return;
        }
        // An active contextual tab is taken as the sign that a sketch is being edited; without
        // one, changes are ignored.
        if (!IsSketchTabActive())
        {
            return;
        }
        Document document = data.GetDocument();
        PrepareDocument(document);
        ProcessModifiedSketches(document, data.GetModifiedElementIds());
    }

    private void ProcessModifiedSketches(Document document, ICollection<ElementId> modifiedIds)
    {
        // Modified ids are mapped to sketches and then to their owners; ids that are not sketches,
        // and sketches owned by anything other than a toposolid, are dropped. The list is built
        // before any toposolid is changed.
        foreach (Toposolid toposolid in modifiedIds
                     .Select(id => document.GetElement(id))
                     .Where(element => element is Sketch)
                     .Cast<Sketch>()
                     .Select(sketch => document.GetElement(sketch.OwnerId))
                     .Where(element => element is Toposolid)
                     .Cast<Toposolid>()
                     .ToList())
        {
            RemoveFilter(toposolid);
            ClearSketchData(toposolid);
        }
    }

    private void ClearSketchData(Toposolid toposolid)
    {
        IList<CurveElement> curveElements = GeomUtils.GetSketchCurveElements(toposolid.Document.GetElement(toposolid.SketchId) as Sketch);
        _dataStore.ClearToposolidData(curveElements.Cast<Element>().ToList());
    }

    private void RemoveFilter(Toposolid toposolid)
    {
        _filterProvider.RemoveFilter(toposolid);
    }

    private void PrepareDocument(Document document)
    {
        _wallTypeDuplicator.PrepareFor(document);
    }

    private bool IsSketchTabActive()
    {
        return Autodesk.Windows.ComponentManager.Ribbon.Tabs.Any(tab => tab.IsActive && tab.IsContextualTab);
    }
}
