/*
 * Narrows a set of elements through a colorized plan view, and can also export such a view with a
 * filled region. Clean works inside a transaction that is rolled back. It builds a view just below
 * the lowest element and replaces each topography surface with a mesh shape, keeping a map from
 * the mesh back to the surface. It then colorizes that view and looks for a file at a path derived
 * from it. When the file exists, the ids read from it are mapped back to the original elements.
 * Every private helper reads _document, so each public entry calls SetDocument first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TopElementCleanerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SurfaceElementCleaner : ITopElementCleaner
{
    private readonly ITopographyConverter _topographyConverter;
    private readonly IViewColorizer _viewColorizer;
    private readonly IViewNameResolver _viewNameResolver;
    private readonly IEntityFactory _entityFactory;
    private readonly IViewFactory _viewFactory;
    private readonly INewLogger _logger;
    private readonly IElementSelectionFilter _selectionFilter;
    private readonly ICommitter _committer;
    private readonly ITranslator _translator;
    /// <summary>
    /// Set at the start of each public entry point; every private helper assumes it refers to the
    /// document being worked on.
    /// </summary>
    private Document _document;

    public SurfaceElementCleaner(
        ITopographyConverter topographyConverter,
        IViewColorizer viewColorizer,
        IViewNameResolver viewNameResolver,
        IEntityFactory entityFactory,
        IViewFactory viewFactory,
        INewLogger logger,
        IElementSelectionFilter selectionFilter,
        ICommitter committer,
        ITranslator translator)
    {
        _topographyConverter = topographyConverter;
        _viewColorizer = viewColorizer;
        _viewNameResolver = viewNameResolver;
        _entityFactory = entityFactory;
        _viewFactory = viewFactory;
        _logger = logger;
        _selectionFilter = selectionFilter;
        _committer = committer;
        _translator = translator;
    }

    public IList<ElementId> Clean(Document doc, IList<ElementId> ids)
    {
        string title = _translator.Translate(MultiLangKey.TxtDefiningElementsToAnalyse);
        // The count passed to each step equals the number of child steps started inside it: here
        // PrepareData, CalculateData and AnalyseResult.
        EnvStep step = _logger.StartNewStep(title, 3, null);
        IList<ElementId> result = this.CleanInTransaction(doc, ids);
        _logger.FinishStep(step);
        return result;
    }

    private IList<ElementId> CleanInTransaction(Document doc, IList<ElementId> ids)
    {
        // With zero or one element there is nothing to narrow, so the list comes back unchanged
        // and _document is not touched.
        if (ids.Count < 2)
        {
            return ids;
        }
        this.SetDocument(doc);
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(ResourceStrings.GetString(81266814));
            IList<ElementId> result = this.Analyse(ids);
            // The rollback discards whatever the transaction still holds, including the meshes and
            // view created for the analysis.
            transaction.RollBack();
            return result;
        }
    }

    public string ExportIds(Document doc, IList<ElementId> ids, IList<CurveLoop> curveLoops, string suffix = "")
    {
        this.SetDocument(doc);
        View view = this.CreateView(ids);
        ElementId regionId = this.CreateFilledRegion(view, curveLoops);
        IList<ElementId> allIds = this.AppendId(ids, regionId);
        this.ApplyToView(view, allIds);
        // The view name resolver builds the returned string from the two resource parts with the
        // caller's suffix between them.
        return this.ResolveViewName(view, ResourceStrings.GetString(81266759) + suffix + ResourceStrings.GetString(81268757));
    }

    private IList<ElementId> AppendId(IList<ElementId> ids, ElementId id)
    {
        // An invalid id means no region was made, and it is left out so only real elements reach
        // the colorizer.
        if (id.Equals(ElementId.InvalidElementId))
        {
            return ids;
        }
        return ids.Append(id).ToList();
    }

    private ElementId CreateFilledRegion(View view, IList<CurveLoop> curveLoops)
    {
        if (curveLoops == null)
        {
            return ElementId.InvalidElementId;
        }
        if (!curveLoops.Any())
        {
            return ElementId.InvalidElementId;
        }
        try
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document).OfClass(typeof(FilledRegionType));
            // The first filled region type found is used; with none, no region is created.
            ElementId typeId = collector?.FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
            if (typeId.Equals(ElementId.InvalidElementId))
            {
                return ElementId.InvalidElementId;
            }
            return FilledRegion.Create(_document, typeId, view.Id, curveLoops).Id;
        }
        catch
        {
            // Any failure while creating the region gives InvalidElementId, so the export
            // continues without a region.
            return ElementId.InvalidElementId;
        }
    }

    private IList<ElementId> Analyse(IList<ElementId> ids)
    {
        (View View, Dictionary<ElementId, ElementId> IdMap) prepared = this.PrepareData(ids);
        (string Path, bool Exists) calculation = this.CalculateData(prepared);
        if (!calculation.Exists)
        {
            // When no file exists at the derived path, the analysis yields the original ids
            // unchanged.
            return ids;
        }
        return this.AnalyseResult(prepared, calculation);
    }

    private IList<ElementId> AnalyseResult((View View, Dictionary<ElementId, ElementId> IdMap) prepared, (string Path, bool Exists) calculation)
    {
        string title = _translator.Translate(MultiLangKey.TxtAnalysingResult);
        EnvStep step = _logger.StartNewStep(title, 2, null);
        IList<ElementId> createdIds = this.CreateEntities(calculation.Path);
        IList<ElementId> result = this.MapBack(createdIds, prepared.IdMap);
        _logger.FinishStep(step);
        return result;
    }

    private (string Path, bool Exists) CalculateData((View View, Dictionary<ElementId, ElementId> IdMap) prepared)
    {
        string title = _translator.Translate(MultiLangKey.TxtCalculationData);
        EnvStep step = _logger.StartNewStep(title, 1, null);
        EnvStep innerStep = _logger.StartNewStep(1, null);
        string path = this.ResolveViewName(prepared.View, ResourceStrings.GetString(81266775));
        _logger.FinishStep(innerStep);
        _logger.FinishStep(step);
        // The file's existence alone decides whether results are read; its content is read later
        // by the entity factory.
        if (File.Exists(path))
        {
            return (path, true);
        }
        return (null, false);
    }

    private (View View, Dictionary<ElementId, ElementId> IdMap) PrepareData(IList<ElementId> ids)
    {
        string title = _translator.Translate(MultiLangKey.TxtPreparingData);
        EnvStep step = _logger.StartNewStep(title, 2, null);
        View view = this.CreateViewWithStep(ids);
        // The view is committed through the injected committer before elements are converted and
        // colorized.
        this.Commit();
        Dictionary<ElementId, ElementId> idMap = this.ColorizeElements(view, ids);
        _logger.FinishStep(step);
        return (view, idMap);
    }

    private void Commit()
    {
        _committer.Commit(_document);
    }

    private Dictionary<ElementId, ElementId> ColorizeElements(View view, IList<ElementId> ids)
    {
        EnvStep step = _logger.StartNewStep(1, null);
        Dictionary<ElementId, ElementId> idMap = this.BuildIdMap(ids);
        List<ElementId> shownIds = idMap.Select(pair => pair.Key).ToList();
        this.ApplyToView(view, shownIds);
        _logger.FinishStep(step);
        return idMap;
    }

    private View CreateViewWithStep(IList<ElementId> ids)
    {
        EnvStep step = _logger.StartNewStep(1, null);
        View view = this.CreateView(ids);
        _logger.FinishStep(step);
        return view;
    }

    private IList<ElementId> MapBack(IList<ElementId> ids, Dictionary<ElementId, ElementId> idMap)
    {
        EnvStep step = _logger.StartNewStep(1, null);
        // Ids the factory returns that are not keys of the map are dropped. For example, with map
        // {12:5, 7:7} and factory ids [12, 99], the result is [5].
        List<ElementId> result = ids.Where(idMap.ContainsKey).Select(id => idMap[id]).ToList();
        _logger.FinishStep(step);
        return result;
    }

    private IList<ElementId> CreateEntities(string path)
    {
        EnvStep step = _logger.StartNewStep(1, null);
        IList<ElementId> ids = _entityFactory.GetElementIds(_document, path);
        _logger.FinishStep(step);
        return ids;
    }

    private string ResolveViewName(View view, string name)
    {
        return _viewNameResolver.ResolveViewName(view, name);
    }

    private void ApplyToView(View view, IList<ElementId> ids)
    {
        _viewColorizer.ApplyToView(view, ids);
        // The regeneration makes the colorizer's changes take effect in the model before the next
        // step runs.
        _document.Regenerate();
    }

    private Dictionary<ElementId, ElementId> BuildIdMap(IList<ElementId> ids)
    {
        // Keys are the ids shown in the view and values are the original ids; a duplicate key
        // makes ToDictionary throw ArgumentException.
        return ids.ToDictionary(this.ConvertElement, id => id);
    }

    private ElementId ConvertElement(ElementId id)
    {
        TopographySurface topography = _document.GetElement(id) as TopographySurface;
        if (topography == null)
        {
            // Elements that are not topography surfaces map to themselves, e.g. 7 becomes 7.
            return id;
        }
        IList<ITriangle> triangles = _topographyConverter.ConvertTopography(topography);
        // A topography surface is replaced by a new mesh shape built from its triangles, so
        // surface 5 may map from mesh 12.
        return new GeometryHelpers().CreateMeshShape(_document, triangles);
    }

    private void SetDocument(Document doc)
    {
        _document = doc;
    }

    private View CreateView(IList<ElementId> ids)
    {
        // The view sits one internal unit below the lowest bounding box, so a lowest Min.Z of 10.0
        // gives 9.0.
        double elevation = this.GetLowestElevation(ids) - 1d;
        return _viewFactory.CreateView(_document, elevation);
    }

    private double GetLowestElevation(IList<ElementId> ids)
    {
        return ids
            .Select(_document.GetElement)
            .Select(element => element.get_BoundingBox(null))
            .Where(box => box != null)
            .ToList()
            .Min(box => box.Min.Z);
    }
}
