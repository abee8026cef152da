/*
 * Keeps projected detail lines on section views in step with property line sketch curves.
 * Initialize registers this object as a Revit dynamic updater, fired by any change to, or deletion
 * of, a section view or property line. It also hooks the synchronize-with-central events, which
 * raise and clear a flag that makes Execute do nothing in between. Execute recomputes the
 * projections for every sketch curve on every view that already holds projection lines. It reuses
 * existing lines by position, deletes surplus ones and creates missing ones. Finally it deletes
 * tracked lines that no longer count as projections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RevitSectionPropertyLines;
using RevitSectionPropertyLines.Entities;
using RevitSectionPropertyLines.Entities.Dimensions;
using RevitSectionPropertyLines.Entities.Lines;
using RevitSectionPropertyLines.Entities.Model;
using RevitSectionPropertyLines.Entities.Storage;
using RevitSectionPropertyLines.Entities.Storage.LineStyleStorageNS;
using RevitSectionPropertyLines.Entities.Updaters;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

internal sealed class PropertyLineSketchUpdater : IPropertyLineProjectedSketchUpdater, IUpdater
{
    private readonly IModelQueryFactory _modelQueryFactory;
    private readonly IPropertyLineSketchLinesCollector _propertyLineSketchLinesCollector;
    private readonly ISectionPropertyProjectionLineStorage _sectionPropertyProjectionLineStorage;
    private readonly IPropertyLineVerticalDimensionsFactory _vertocalDimensionsCollector;
    private readonly ISectionPropertyLineProjectionFactory _sectionPropertyLineProjectionFactory;
    private UpdaterId _updaterId;
    private bool _isSynchronizing;

    public PropertyLineSketchUpdater(
        IModelQueryFactory modelQueryFactory,

        IPropertyLineSketchLinesCollector propertyLineSketchLinesCollector,
        ISectionPropertyProjectionLineStorage sectionPropertyProjectionLineStorage,
        IPropertyLineVerticalDimensionsFactory vertocalDimensionsCollector,
        ISectionPropertyLineProjectionFactory sectionPropertyLineProjectionFactory)
    {
        _modelQueryFactory = modelQueryFactory;

        _propertyLineSketchLinesCollector = propertyLineSketchLinesCollector;
        _sectionPropertyProjectionLineStorage = sectionPropertyProjectionLineStorage;
        _vertocalDimensionsCollector = vertocalDimensionsCollector;
        _sectionPropertyLineProjectionFactory = sectionPropertyLineProjectionFactory;
    }

    public void Initialize(UIControlledApplication application)
    {
        _updaterId = new UpdaterId(application.ActiveAddInId, new Guid(RevitSectionPropertyLines.Commons.Constants.SketchUpdaterGuid));
        UpdaterRegistry.RegisterUpdater(this, true);

        var filterView = new ElementMulticlassFilter(new[]
        {
            typeof(ViewSection),
            typeof(PropertyLine)
        });
        var any = ChangeType.ConcatenateChangeTypes(Element.GetChangeTypeAny(),
            Element.GetChangeTypeElementDeletion());

        UpdaterRegistry.AddTrigger(_updaterId, filterView, any);
        application.ControlledApplication.DocumentSynchronizingWithCentral +=
            DocumentSynchronizingWithCentral;
        application.ControlledApplication.DocumentSynchronizedWithCentral +=
            DocumentSynchronizedWithCentral;
    }

    public void Execute(UpdaterData data)
    {
        if (_isSynchronizing) return;
        var doc = data.GetDocument();
        var allDetailLines = ExecutionSketchLines(doc).ToList();
        var modeCurves = _propertyLineSketchLinesCollector.FindPropertyLineSketchAllLines(doc);
        // Only views that already own at least one projection line are revisited; a view without
        // any is never given lines here.
        var propertyLineViews = allDetailLines.Select(l => l.OwnerViewId)
            .Distinct()
            .Select(id => doc.GetElement(id))
            .Cast<View>()
            .ToList();

        foreach (var modelCurve in modeCurves)
        foreach (var view in propertyLineViews)
        {
            // FindDimensions runs for every pair of curve and view, and each call opens and rolls
            // back its own subtransaction.
            var dimensions = _vertocalDimensionsCollector.FindDimensions(view);
            var transform = view.CropBox.Transform;

            var lines = _sectionPropertyLineProjectionFactory
                .CreateProjection(view, modelCurve.GeometryCurve, dimensions)
                .ToList();

            // Existing lines are matched to the model curve by equal Mark values, and a null Mark
            // on both sides also counts as a match. They are sorted by the distance from the crop
            // origin to the point at raw curve parameter 0.5, so they pair with projections sorted
            // the same way.
            var sketchLines = allDetailLines
                .Where(e => e.IsValidObject)
                .Where(e => e.OwnerViewId == view.Id &&
                            e.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ==
                            modelCurve.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString())
                .Where(e => e.GeometryCurve != null)
                .OrderBy(s => s.GeometryCurve.Evaluate(0.5, false)
                    .DistanceTo(transform.Origin))
                .ToList();

            // Lines are paired by index. With 3 projections and 5 existing lines, the first 3 get
            // new geometry and the last 2 are deleted. With 4 projections and 2 existing lines,
            // both are updated and 2 are created.
            var sketchLinesToUpdate = sketchLines.GetRange(0, Math.Min(lines.Count(), sketchLines.Count));
            for (var i = 0; i < sketchLinesToUpdate.Count; i++)
                sketchLinesToUpdate[i].GeometryCurve = lines[i];

            if (sketchLines.Count > lines.Count)
            {
                var sketchLinesToDelete = sketchLines.GetRange(lines.Count, sketchLines.Count - lines.Count)
                    .Select(l => l.Id)
                    .ToList();

                if (sketchLinesToDelete.Any()) doc.Delete(sketchLinesToDelete);
            }
            else
            {
                // Equal counts also land here: the range is empty and nothing is created. New
                // curves take the style stored on the view when it resolves to an element, and
                // they copy the model curve's Mark so the next run matches them.
                var style = LineStyleStorage.GetFromView(view);

                lines.GetRange(sketchLines.Count, lines.Count - sketchLines.Count)
                    .ForEach(l =>
                    {
                        var detailCurve = doc.Create.NewDetailCurve(view, l);
                        var lineStyle = doc.GetElement(style);
                        if (lineStyle != null) detailCurve.LineStyle = lineStyle;
                        detailCurve.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)
                            ?.Set(modelCurve.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ?? string.Empty);
                    });
            }
        }

        // This runs after all updates, so lines deleted above fail the validity check. Only lines
        // that IsSectionPropertyLineProjection rejects are removed here.
        var allOtherDetailLines = allDetailLines.Where(e => e.IsValidObject)
            .Where(e => e.IsSectionPropertyLineProjection(doc) == false)
            .Select(l => l.Id)
            .ToList();

        if (allOtherDetailLines.Any())
            doc.Delete(allOtherDetailLines);
    }

    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.MEPCalculations;
    }

    public string GetUpdaterName()
    {
        return "SectionPropertyLineUpdater";
    }

    public string GetAdditionalInformation()
    {
        return "Update property lines by type Sketch";
    }


    /// <summary>
    /// The list is materialized once, so lines created later in Execute are absent from it and
    /// escape the final cleanup pass.
    /// </summary>
    private IEnumerable<DetailLine> ExecutionSketchLines(Document doc)
    {
        return new FilteredElementCollector(doc).WherePasses(_modelQueryFactory
                .CreatePropertyLineSketchProjectionLinesFilter())
            .Cast<DetailLine>()
            .ToList();
    }

    private void DocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
    {
        _isSynchronizing = true;
    }

    private void DocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
    {
        _isSynchronizing = false;
    }
}
