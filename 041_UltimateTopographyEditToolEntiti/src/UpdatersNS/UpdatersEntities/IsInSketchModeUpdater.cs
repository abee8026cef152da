/*
 * Strips toposolid marks and coordinate-system storage when a marked toposolid's sketch changes,
 * and posts a message, but only while the ribbon shows the sketch-editing tab. The constructor
 * resolves the storages and message from the IoC container and builds a filter, and Revit calls
 * Execute for matching changes. Execute exits early in synch mode, when the updater is disabled,
 * or outside sketch mode. It then branches on the base class State: a changeset with changes
 * clears stored data from the affected toposolids, and immediate execution posts the message.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System.Linq;
using Autodesk.Windows;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageAttemptToModifyToposolidSketchNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities;

internal class IsInSketchModeUpdater : RevitUpdater
{
    private readonly MessageAttemptToModifyToposolidSketch? _messageAttemptToModifyToposolidSketch;
    private readonly IToposolidMarkStorage? _toposolidMarkStorage;
    private readonly IToposolidCoordinateSystemStorage? _toposolidCoordinateSystemStorage;
    protected override System.Guid Guid => new("815D64EE-1153-4F68-A419-967B6F01E8F0");

    public override UpdaterGroup Group => UpdaterGroup.Architecture;
    public override UpdaterType Type => UpdaterType.Undefined;

    public IsInSketchModeUpdater(UIControlledApplication uiControlledApplication) : base(uiControlledApplication)
    {
        
        // Only Sketch elements that also pass the mark storage's filter trigger this updater.
        _filter = new LogicalAndFilter(new ElementClassFilter(typeof(Sketch)),
            IoCContainer.ResolveMain<IToposolidMarkStorage>().GetFilter());
        _toposolidCoordinateSystemStorage = IoCContainer.ResolveMain<IToposolidCoordinateSystemStorage>();
        // Any change type triggers the updater, so additions, deletions and geometry edits of
        // matching sketches all reach Execute.
        _changeType = Element.GetChangeTypeAny();
        _toposolidMarkStorage = IoCContainer.ResolveMain<IToposolidMarkStorage>();
        _messageAttemptToModifyToposolidSketch = IoCContainer.ResolveMain<MessageAttemptToModifyToposolidSketch>();
    }

    public override ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public override string GetUpdaterName()
    {
        return base.GetUpdaterName() + " IsInSketchModeUpdater";
    }

    public override string GetAdditionalInformation()
    {
        return "IsInSketchModeUpdater";
    }

    public override void Execute(UpdaterData data)
    {

        // The mode check reads the ribbon, so it runs after the cheaper synch and enabled checks.
        if (IsInSynchMode())
            return;
        if (!IsEnabled())
            return;
        if (!IsInSketchMode()) 
            return;

        var doc = data.GetDocument();
        
        switch (State)
        {
            // A rejected changeset leaves marks and storage in place.
            case ExecuteState.ChangesetRejected:
                break;
            case ExecuteState.ChangesetWithChanges:
                // Only modified ids are used here; added or deleted sketch ids are not cleaned.
                DeleteEntitiesFromElements(doc, data.GetModifiedElementIds());
                break;
            case ExecuteState.ImmediateExecution:
                PostMessage(doc);
                break;
        }
   
    }

    private void DeleteEntitiesFromElements(Document doc, ICollection<ElementId> modifiedElementIds)
    {
        var elems = modifiedElementIds.Select(doc.GetElement);
        var sketches = elems.Where(x => x is Sketch);
        
        // Each sketch is mapped to its owner through OwnerId, and only owners that are Toposolids
        // are kept, so sketches of other hosts are skipped.
        var sketchesList = sketches.Select(s => doc.GetElement(((Sketch)s).OwnerId)).Where(x=>x is Toposolid).Cast<Toposolid>().ToList();
        foreach (var toposolid in sketchesList)
        {
            DeleteMarkFromToposolid(toposolid);
            
            DeleteStorageFromSketchCurves(toposolid);
           
        }
    }

    private void DeleteStorageFromSketchCurves(Toposolid toposolid)
    {
        // The sketch is found again through the toposolid's SketchId rather than reusing the
        // modified sketch, and its curve elements are passed to the coordinate-system storage as
        // Elements.
        var curves = GeomUtils.GetSketchCurveElements(toposolid.Document.GetElement(toposolid.SketchId) as Sketch);

        _toposolidCoordinateSystemStorage.Delete(curves.Cast<Element>().ToList());

    }

    private void DeleteMarkFromToposolid(Toposolid toposolid)
    {
        _toposolidMarkStorage.DeleteMark(toposolid);
    }

    private void PostMessage(in Document document)
    {
        
        _messageAttemptToModifyToposolidSketch.PostAndCreateFakeElem(document);
    }


    private bool IsInSketchMode()
    {
        // Sketch mode is detected only when an active ribbon tab's title exactly equals this text.
        return ComponentManager.Ribbon.Tabs.Any(t => t.IsActive && t.Title == "Modify | Edit Sketch");

    }
}
