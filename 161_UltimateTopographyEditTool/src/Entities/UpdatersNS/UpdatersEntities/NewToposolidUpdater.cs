/*
 * Keeps the point storage and mark in step with newly added toposolids that carry this tool's
 * mark. Added toposolids that already have a stored sketch coordinate system get their stored
 * local points turned into global points and are marked again. The rest are grouped by the unique
 * id held in the mark storage. Each group, plus the toposolid that id names if it still exists,
 * pools its vertices with the first piece's stored global points. Every member then gets a new
 * coordinate system from its own sketch and keeps the pooled points that lie outside its sketch
 * outline.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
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
    /// Set at the start of each Execute and read by every helper below, so the helpers are only
    /// meaningful during that call.
    /// </summary>
    private Document _doc;
    private readonly ISketchCoordinationSystemDefiner _sketchCoordinationSystemDefiner;
    private readonly IIsPointInsideDefiner _isPointInsideDefiner;

    protected override Guid Guid => new("a0e080c0-6118-494a-b9c0-4242ff1cf664");
    public override UpdaterGroup Group => UpdaterGroup.Regeneration;

    public override UpdaterType Type => UpdaterType.MarkedToposolid;

    public NewToposolidUpdater(UIControlledApplication uiControlledApplication) : base(uiControlledApplication)
    {
        _toposolidMarkStorage = IoCContainer.ResolveMain<IToposolidMarkStorage>();
        _rTreeXyzComparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
        // With _filter below, these base-class fields describe what triggers the updater: element
        // addition of a Toposolid that also passes the mark storage's filter.
        _changeType = Element.GetChangeTypeElementAddition();
        _toposolidCoordinateSystemStorage = IoCContainer.ResolveMain<IToposolidCoordinateSystemStorage>();
        _sketchCoordinationSystemDefiner = IoCContainer.ResolveMain<ISketchCoordinationSystemDefiner>();
        _filter = new LogicalAndFilter(new ElementClassFilter(typeof(Toposolid)), _toposolidMarkStorage.GetFilter());
        _externalPointsStorage = IoCContainer.ResolveMain<IExternalPointsStorage>();
        _isPointInsideDefiner = IoCContainer.ResolveMain<IIsPointInsideDefiner>();
    }

    public override ChangePriority GetChangePriority()
    {
        return ChangePriority.Toposolids;
    }

    public override string GetUpdaterName()
    {
        return base.GetUpdaterName() + "NewToposolidUpdater";
    }

    public override string GetAdditionalInformation()
    {
        return "Добавление новых отмеченных поверхностей";
    }

    public override void Execute(UpdaterData data)
    {
        // Nothing is read or written while in synch mode or while the updater is disabled.
        if (IsInSynchMode())
        {
            return;
        }

        if (!IsEnabled())
        {
            return;
        }

        _doc = data.GetDocument();

        var addedElements = data.GetAddedElementIds().Select(_doc.GetElement).ToList();
        var toposolids = addedElements.Where(x => x is Toposolid).Cast<Toposolid>().ToList();

        // A toposolid counts as already set up when the coordinate system storage returns a system
        // for it; every other added toposolid is handled as a split piece.
        var markedToposolids = GetToposolidsWithSketchSystem(toposolids);

        RewriteStorages(markedToposolids);

        var splitToposolids = toposolids.Except(markedToposolids).ToList();

        RewriteSplitToposolids(splitToposolids);
    }

    private void RewriteStorages(IList<Toposolid> toposolids)
    {
        foreach (var toposolid in toposolids)
        {
            // Local and form points are read and the system looked up before marking; the global
            // points are then recomputed from the local points with TransformFromSystem, and the
            // form points are stored unchanged.
            var localPoints = _externalPointsStorage.GetLocalPoints(toposolid);
            var system = GetSketchSystem(toposolid);
            var formPoints = _externalPointsStorage.GetLocalFormPoints(toposolid);

            _toposolidMarkStorage.Mark(toposolid);

            var globalPoints = localPoints.Select(system.TransformFromSystem).ToList();

            _externalPointsStorage.Set(toposolid, globalPoints, localPoints, formPoints);
        }
    }

    private void RewriteSplitToposolids(List<Toposolid> toposolids)
    {
        // Pieces for which the mark storage returns a null unique id fall into the null group,
        // which is skipped below.
        var toSplit = toposolids.GroupBy(x =>
        {
            return _toposolidMarkStorage.GetUniqueId(x);
        });

        foreach (var group in toSplit.Where(x => x.Key != null).ToList())
        {
            // The original toposolid is resolved by the unique id held in the mark storage; it is
            // appended to its split pieces so that it is re-filtered alongside them. An original no
            // longer in the document is not appended, and only the pieces are rewritten.
            var first = _doc.GetElement(group.Key) as Toposolid;

            FixSplitGroup(first == null ? group.ToList() : group.Append(first).ToList());
        }
    }

    private void FixSplitGroup(IList<Toposolid> toposolids)
    {
        // The pool takes the shape vertices of every toposolid in the group, including the
        // appended original. The stored global points are read only from the first piece, because
        // the original is appended last.
        var toposolidPoints = CollectAllPoints(toposolids);

        var globalPoints = GetGlobalPoints(toposolids.First());
        // Points closer together than the application's ShortCurveTolerance are merged, so a
        // border vertex shared by neighbouring pieces enters the pool once.
        var allPoints = GetAllPoints(toposolidPoints, globalPoints);

        var sketchElevation = GetSketchElevation(toposolids.First());

        // Keys are the pooled points passed through SetElevation with the first piece's sketch
        // elevation and are used for the inside test. Values keep each pooled point as it was, so
        // the test's results can be mapped back.
        var pointToLocalDictionary = allPoints.ToDictionary(x => x.SetElevation(sketchElevation), x => x);

        foreach (var toposolid in toposolids)
        {
            SetPointsToStorages(toposolid, pointToLocalDictionary);
            MarkToposolid(toposolid);
        }
    }

    private IList<XYZ> GetFormPoints(Toposolid toposolid)
    {
        return _externalPointsStorage.GetLocalFormPoints(toposolid);
    }

    private void MarkToposolid(Toposolid toposolid)
    {
        _toposolidMarkStorage.Mark(toposolid);
    }

    private double GetSketchElevation(Toposolid toposolid)
    {
        // Precondition: SketchId must name a Sketch, because the cast result is used directly; the
        // Z of its sketch plane origin is returned.
        return (_doc.GetElement(toposolid.SketchId) as Sketch).SketchPlane.GetPlane().Origin.Z;
    }

    private void SetPointsToStorages(Toposolid toposolid, Dictionary<XYZ, XYZ> dict)
    {
        var curveElements = (_doc.GetElement(toposolid.SketchId) as Sketch).GetSketchCurveElements();
        var elevation = GetToposolidElevation(toposolid);

        // The system is built from this toposolid's own sketch curves at its level-based
        // elevation. It is saved to the elements before any point is transformed with it.
        var system = _sketchCoordinationSystemDefiner.Create(curveElements, elevation);
        system.SaveToElements();

        var globalPoints = dict.Select(s => s.Key).ToList();
        var pointsInside = _isPointInsideDefiner.GetPointsInsideOrOnBorder(globalPoints, curveElements.Select(s => s.GeometryCurve).ToList());
        // Only keys strictly outside this toposolid's sketch outline survive; points inside or on
        // the border are dropped. The survivors are mapped back through the dictionary to their
        // original points.
        var localPoints = globalPoints.Except(pointsInside).ToList().Select(s => dict[s]).ToList();

        var points = localPoints.Select(s => system.TransformToSystem(s)).ToList();

        // The untransformed outside points go in the second argument, their system coordinates in
        // the third, and the form points are left empty.
        _externalPointsStorage.Set(toposolid, localPoints, points, []);
    }

    private double GetToposolidElevation(Toposolid toposolid)
    {
        var level = toposolid.Document.GetElement(toposolid.LevelId) as Level;

        // A missing level and a missing height parameter each count as 0. For example, a level at
        // 10 with a height above level of 2.5 gives 12.5.
        var levelElevation = level?.ProjectElevation ?? 0;

        var elevation = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM)?.AsDouble() ?? 0;

        return levelElevation + elevation;
    }

    private IList<XYZ> GetAllPoints(IList<XYZ> toposolidPoints, IList<XYZ> globalPoints)
    {
        var all = toposolidPoints.Concat(globalPoints).ToList();

        return _rTreeXyzComparer.InitialiseAndDistinct(all, _doc.Application.ShortCurveTolerance, true);
    }

    private IList<XYZ> GetGlobalPoints(Toposolid toposolid)
    {
        return _externalPointsStorage.GetGlobalPoints(toposolid);
    }

    private IList<XYZ> CollectAllPoints(IList<Toposolid> toposolids)
    {
        var toposolidPoints = toposolids.SelectMany(GetPointsFromToposolid).ToList();

        return toposolidPoints;
    }

    private IList<XYZ> GetPointsFromToposolid(Toposolid toposolid)
    {
        // The editor is disposed when the method returns.
        using var shapeEditor = toposolid.GetSlabShapeEditor();

        if (!shapeEditor.IsEnabled)
        {
            // A disabled editor is enabled and the document regenerated so that SlabShapeVertices
            // has vertices to read. This modifies the document during the updater's call.
            shapeEditor.Enable();

            _doc.Regenerate();
        }

        return shapeEditor
            .SlabShapeVertices
            .Cast<SlabShapeVertex>()
            .Select(s => s.Position).ToList();
    }

    private IList<Toposolid> GetToposolidsWithSketchSystem(List<Toposolid> toposolids)
    {
        return toposolids.Where(HasSketchSystem).ToList();
    }

    private bool HasSketchSystem(Toposolid toposolid)
    {
        return GetSketchSystem(toposolid) != null;
    }

    /// <summary>
    /// Returns null when no system is stored for the toposolid, and HasSketchSystem relies on that
    /// null.
    /// </summary>
    private SketchCoordinationSystem GetSketchSystem(Toposolid toposolid)
    {
        return _toposolidCoordinateSystemStorage.Get(toposolid);
    }
}
