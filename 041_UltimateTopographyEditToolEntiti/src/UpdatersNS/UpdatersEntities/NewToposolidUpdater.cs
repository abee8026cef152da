/*
 * Revit updater that fires when Toposolids matching the mark filter are added, and fills their
 * external point storage. Execute reads the added Toposolids and splits them in two. Those that
 * already have a stored sketch coordinate system get their stored local points turned into global
 * ones. The rest are grouped by the unique id kept in their mark, and each group is rebuilt from
 * the pooled slab vertices and stored global points. The helpers read the document from _doc,
 * which Execute sets on every run, so they only work within a call to Execute.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS.SketchCoordinationSystemDefinerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities;

internal class NewToposolidUpdater : RevitUpdater
{
    private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
    private readonly IToposolidMarkStorage _toposolidMarkStorage;
    private readonly IExternalPointsStorage _externalPointsStorage;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    /// <summary>
    /// Set at the start of each Execute and read by every helper that looks up elements or
    /// regenerates.
    /// </summary>
    private Document _doc;
    private readonly ISketchCoordinationSystemDefiner _sketchCoordinationSystemDefiner;
    private readonly IIsPointInsideDefiner _isPointInsideDefiner;

    protected override Guid Guid => new Guid(Constants.NewToposolidUpdaterId);
    public override UpdaterGroup Group => UpdaterGroup.ModelElements;
    public override UpdaterType Type => UpdaterType.TopoSurfaceToposolidManager;

    public NewToposolidUpdater(UIControlledApplication uiControlledApplication) : base(uiControlledApplication)
    {
        _toposolidMarkStorage = IoCContainer.ResolveMain<IToposolidMarkStorage>();
        _toposolidCoordinateSystemStorage = IoCContainer.ResolveMain<IToposolidCoordinateSystemStorage>();
        // Only additions that are Toposolids and also pass the mark storage filter reach Execute.
        _filter = new LogicalAndFilter(new ElementClassFilter(typeof(Toposolid)), _toposolidMarkStorage.GetFilter());
        _sketchCoordinationSystemDefiner = IoCContainer.ResolveMain<ISketchCoordinationSystemDefiner>();
        _externalPointsStorage = IoCContainer.ResolveMain<IExternalPointsStorage>();
        _rTreeXyzComparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
        _isPointInsideDefiner = IoCContainer.ResolveMain<IIsPointInsideDefiner>();
        _changeType = Element.GetChangeTypeElementAddition();
    }

    public override ChangePriority GetChangePriority() => ChangePriority.Annotations;

    public override string GetUpdaterName() => base.GetUpdaterName() + "_new";

    public override string GetAdditionalInformation() => "Записывает нужную информацию в новый toposolid";

    public override void Execute(UpdaterData data)
    {
        // Returns early while synchronising or when the updater is switched off, so nothing is
        // marked or stored then.
        if (IsInSynchMode()) return;
        if (!IsEnabled()) return;
        _doc = data.GetDocument();
        var addedIds = data.GetAddedElementIds();
        var addedElements = addedIds.Select(_doc.GetElement);
        var toposolids = addedElements
            .Where(x => x is Toposolid)
            .Cast<Toposolid>()
            .ToList();

        var toposolidsWithSketchSystem = GetToposolidsWithSketchSystem(toposolids);
        // The remaining Toposolids have no stored sketch system, so their storage has to be
        // rebuilt from geometry instead.
        var toposolidsWithoutSketchSystem = toposolids.Except(toposolidsWithSketchSystem).ToList();
        RewriteStorages(toposolidsWithSketchSystem);
        RewriteSplitToposolids(toposolidsWithoutSketchSystem);
    }

    /// <summary>
    /// The stored local points are taken as given and mapped out of the sketch system; the form
    /// points are kept unchanged.
    /// </summary>
    private void RewriteStorages(IList<Toposolid> toposolids)
    {
        foreach (var toposolid in toposolids)
        {
            _toposolidMarkStorage.Mark(toposolid);
            var sketchSystem = GetSketchSystem(toposolid);
            var points = _externalPointsStorage.GetLocalPoints(toposolid);
            var transformedPoints = points
                .Select(sketchSystem.TransformFromSystem)
                .ToList();
            var formPoints = _externalPointsStorage.GetLocalFormPoints(toposolid);
            // The transformed points go in as the global set and the untransformed ones as the
            // local set, matching the argument order used in SetPointsToStorages.
            _externalPointsStorage.Set(toposolid, transformedPoints, points, formPoints);
        }
    }

    private void RewriteSplitToposolids(List<Toposolid> toposolids)
    {
        // Toposolids whose mark gives no unique id land under a null key and are skipped below.
        var groups = toposolids.GroupBy(x => _toposolidMarkStorage.GetUniqueId(x));
        foreach (var group in groups.Where(x => x.Key != null).ToList())
        {
            var toposolid = _doc.GetElement(group.Key) as Toposolid;
            // The group holds only the new pieces; the source solid whose id is the key is
            // appended so it is rewritten too. Its id comes from the stored mark; a source that is
            // no longer in the document is not appended and only the new pieces are rewritten.
            FixSplitGroup(toposolid == null ? group.ToList() : group.Append(toposolid).ToList());
        }
    }

    /// <summary>
    /// Pools the vertices of every Toposolid in the group with the stored global points of the
    /// first one, which is always a new piece because the source is appended at the end. Each
    /// Toposolid then keeps the pooled points that lie outside its own sketch boundary.
    /// </summary>
    private void FixSplitGroup(IList<Toposolid> toposolids)
    {
        var toposolidsPoints = CollectAllPoints(toposolids);
        var globalPoints = GetGlobalPoints(toposolids.First());
        IList<XYZ> allPoints = GetAllPoints(toposolidsPoints, globalPoints);
        var sketchElevation = GetSketchElevation(toposolids.First());
        // Keys are the points moved to the sketch plane, so the inside tests run in that plane,
        // while the values keep the real heights. For example, with a sketch elevation of 0, the
        // point (3, 4, 7.2) gets the key (3, 4, 0).
        var dict = allPoints
            .ToDictionary(x => GeomUtils.SetElevation(x, sketchElevation), x => x);

        foreach (var toposolid in toposolids)
        {
            SetPointsToStorages(toposolid, dict);
            MarkToposolid(toposolid);
        }
    }

    private IList<XYZ> GetFormPoints(Toposolid toposolid)
    {
        var formPoints = _externalPointsStorage.GetLocalFormPoints(toposolid);
        return formPoints;
    }

    private void MarkToposolid(Toposolid toposolid)
    {
        _toposolidMarkStorage.Mark(toposolid);
    }

    private double GetSketchElevation(Toposolid toposolid)
    {
        // Reads the elevation from the Z of the sketch plane origin, and that origin belongs to
        // the first Toposolid of the group only.
        var sketch = _doc.GetElement(toposolid.SketchId) as Sketch;
        var sketchElevation = sketch.SketchPlane.GetPlane().Origin.Z;

        return sketchElevation;
    }

    private void SetPointsToStorages(Toposolid toposolid, Dictionary<XYZ, XYZ> dict)
    {
        var curveElements = GeomUtils.GetSketchCurveElements(_doc.GetElement(toposolid.SketchId) as Sketch);
        var toposolidElevation = GetToposolidElevation(toposolid);
        // A new coordinate system is built for each piece from its own boundary curves at its own
        // elevation.
        var sketchSystem = _sketchCoordinationSystemDefiner.Create(curveElements, toposolidElevation);
        var toposolidPoints = dict.Keys.ToList();
        var pointsInside = _isPointInsideDefiner
            .GetPointsInsideOrOnBorder(toposolidPoints, curveElements.Select(x => x.GeometryCurve).ToList());
        // Points inside or on this piece's boundary are dropped; the rest are mapped back through
        // the dictionary to their real heights and become this piece's global points.
        var newGlobalPoints = toposolidPoints.Except(pointsInside)
            .ToList()
            .Select(s => dict[s])
            .ToList();
        var newLocalPoints = newGlobalPoints
            .Select(sketchSystem.TransformToSystem)
            .ToList();
        // The form points are stored as empty for every rebuilt piece.
        _externalPointsStorage.Set(toposolid, newGlobalPoints, newLocalPoints, new List<XYZ>());
        // Writes the newly built coordinate system back to the elements.
        sketchSystem.SaveToElements();
    }

    private double GetToposolidElevation(Toposolid toposolid)
    {
        var level = toposolid.Document.GetElement(toposolid.LevelId) as Level;
        // A missing level or offset parameter counts as 0. For example, a level at 10 with an
        // offset of 2.5 gives 12.5.
        var levelElevation = level?.ProjectElevation ?? 0.0;
        var offsetParameter = toposolid.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
        var offset = offsetParameter?.AsDouble() ?? 0.0;
        var elevation = levelElevation + offset;
        return elevation;
    }

    private IList<XYZ> GetAllPoints(IList<XYZ> toposolidPoints, IList<XYZ> globalPoints)
    {
        var allPoints = toposolidPoints.Concat(globalPoints).ToList();
        // Points closer together than the application's short curve tolerance are merged, so a
        // vertex shared by two pieces is counted only once.
        return _rTreeXyzComparer.InitialiseAndDistinct(allPoints, _doc.Application.ShortCurveTolerance);
    }

    private IList<XYZ> GetGlobalPoints(Toposolid toposolid)
    {
        var globalPoints = _externalPointsStorage.GetGlobalPoints(toposolid);
        return globalPoints;
    }

    private IList<XYZ> CollectAllPoints(IList<Toposolid> toposolids)
    {
        return toposolids
            .SelectMany(GetPointsFromToposolid)
            .ToList();
    }

    private IList<XYZ> GetPointsFromToposolid(Toposolid toposolid)
    {
        using var slabShapeEditor = toposolid.GetSlabShapeEditor();
        // The vertices are only read after the shape editor is enabled, and the document is
        // regenerated so that they exist.
        if (!slabShapeEditor.IsEnabled)
        {
            slabShapeEditor.Enable();
            _doc.Regenerate();
        }

        return slabShapeEditor.SlabShapeVertices
            .Cast<SlabShapeVertex>()
            .Select(s => s.Position)
            .ToList();
    }

    private IList<Toposolid> GetToposolidsWithSketchSystem(List<Toposolid> toposolids)
    {
        return toposolids.Where(HasSketchSystem)
            .ToList();
    }

    private bool HasSketchSystem(Toposolid toposolid)
    {
        return GetSketchSystem(toposolid) != null;
    }

    private SketchCoordinationSystem GetSketchSystem(Toposolid toposolid)
    {
        var sketchSystem = _toposolidCoordinateSystemStorage.Get(toposolid);
        return sketchSystem;
    }
}
