/*
 * Shows a message when a marked toposolid's sketch changes while the sketch editor is open, after
 * clearing that toposolid's stored data. Execute stops early when IsInSynchMode reports true,
 * IsEnabled reports false, or no sketch ribbon tab is open. Otherwise it maps each modified sketch
 * to its owning Toposolid, deletes that toposolid's mark and the coordinate-system storage on its
 * sketch curves, then posts the message. The filter, message and storages are resolved from the
 * IoC container in the constructor, so they must be registered before this updater is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using UIFramework;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageAttemptToModifyToposolidSketchNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities;

internal class IsInSketchModeUpdater : RevitUpdater
{
    private readonly MessageAttemptToModifyToposolidSketch _messageAttemptToModifyToposolidSketch;
    private readonly IToposolidMarkStorage _toposolidMarkStorage;
    private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;

    protected override Guid Guid => new Guid("7b8c0fb6-4aff-44a6-b8fd-ab8137f54027");
    public override UpdaterGroup Group => UpdaterGroup.CommonGroup;
    public override UpdaterType Type => UpdaterType.Change;

    public IsInSketchModeUpdater(UIControlledApplication uiControlledApplication) : base(uiControlledApplication)
    {
        // Only Sketch elements that also pass the mark storage's filter trigger Execute.
        _filter = new LogicalAndFilter(
            new ElementClassFilter(typeof(Sketch)),
            IoC.IoCContainer.ResolveMain<IToposolidMarkStorage>().GetFilter());
        // Any kind of change to a matching sketch fires the updater.
        _changeType = Element.GetChangeTypeAny();
        _messageAttemptToModifyToposolidSketch = IoC.IoCContainer.ResolveMain<MessageAttemptToModifyToposolidSketch>();
        _toposolidMarkStorage = IoC.IoCContainer.ResolveMain<IToposolidMarkStorage>();
        _toposolidCoordinateSystemStorage = IoC.IoCContainer.ResolveMain<IToposolidCoordinateSystemStorage>();
    }
    public override ChangePriority GetChangePriority()
    {
        return ChangePriority.Annotations;
    }
    public override string GetUpdaterName()
    {
        // Appending a suffix keeps this updater's name distinct from the base name.
        return base.GetUpdaterName() + "_IsInSketchMode";
    }
    public override string GetAdditionalInformation()
    {
        return "Обработчик отображает сообщение при попытке " +
               "изменить тополид, пока редактор эскизов открыт";
    }
    public override void Execute(UpdaterData data)
    {
        if (IsInSynchMode())
            return;

        if (!IsEnabled())
            return;

        // Sketch mode is detected from the ribbon rather than from the document, so changes made
        // with the sketch editor closed are ignored.
        if (!IsInSketchMode())
            return;

        Document doc = data.GetDocument();

        // Stored data is removed first and the message is posted afterwards.
        DeleteEntitiesFromElements(doc, data.GetModifiedElementIds());
        PostMessage(doc);
    }

    private void DeleteEntitiesFromElements(Document doc, ICollection<ElementId> modifiedElementIds)
    {
        // Ids that resolve to null or to a non-Sketch fail the type checks and are dropped.
        // Sketches whose owner is not a Toposolid are dropped as well.
        var toposolids = modifiedElementIds
            .Select(doc.GetElement)
            .Where(x => x is Sketch)
            .Cast<Sketch>()
            .Select(s => doc.GetElement(s.OwnerId))
            .Where(x => x is Toposolid)
            .Cast<Toposolid>()
            .ToList();

        foreach (Toposolid toposolid in toposolids)
        {
            DeleteMarkFromToposolid(toposolid);
            DeleteStorageFromSketchCurves(toposolid);
        }
    }

    private void DeleteStorageFromSketchCurves(Toposolid toposolid)
    {
        Sketch sketch;
        Document doc;

        doc = toposolid.Document;
        // The sketch is looked up again through the toposolid's SketchId, not taken from the
        // modified ids.
        sketch = doc.GetElement(toposolid.SketchId) as Sketch;

        var curvesFromSketch = GeomUtils.GetSketchCurveElements(sketch);

        _toposolidCoordinateSystemStorage.Delete(curvesFromSketch.Cast<Element>().ToList());
    }

    private void DeleteMarkFromToposolid(Toposolid toposolid)
    {
        _toposolidMarkStorage.DeleteMark(toposolid);
    }

    private void PostMessage(Document document)
    {
        _messageAttemptToModifyToposolidSketch.PostAndCreateFakeElem(document);
    }

    private bool IsInSketchMode()
    {
        // Any PanelBasedSketchRibbonTab among the open ribbon tabs counts as sketch mode.
        return ComponentManager.Ribbon.Tabs.Any(t => t is PanelBasedSketchRibbonTab);
    }
}
