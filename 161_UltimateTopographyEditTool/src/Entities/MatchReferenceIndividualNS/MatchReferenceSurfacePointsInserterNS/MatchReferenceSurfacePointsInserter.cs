/*
 * Adds a set of XYZ points to the selected topography surfaces and toposolids, or replaces their
 * surfaces with one built from those points, depending on the MatchReferenceSurfaceType passed to
 * Insert. For each selected element it builds a ReferenceGeometry inside a transaction group that
 * is rolled back. The result holds a topo element, the element id, boundary curves and initial
 * points. The geometries are then passed to the creation finaliser inside an outer group that is
 * assimilated. Insert must run first, because Init sets the shared _doc, _uiApp and _dict used by
 * every private method. The points collector is pointed at each element before its curves and
 * points are read, and temporary point creation is switched on only for the scratch transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementCreationFinaliserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.IoC;

#endregion

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceSurfacePointsInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

/// <summary>
/// Collaborators come in through the primary constructor and are copied into readonly fields. The
/// document, UI application and the by-type element cache are per-call state that is reset on every
/// Insert.
/// </summary>
internal class MatchReferenceSurfacePointsInserter(
    ITopoElementMainFactory topoElementMainFactory,
    ITopoElementCreationFinaliser topoElementCreationFinaliser,
    IPropertiesManager propertiesManager,
    IReferenceToposolidCreator referenceToposolidCreator,
    IInitialSketchCurvesDefines initialSketchCurvesDefines,
    ITopoPointsCollector topoPointsCollector,
    IToposolidFailurePreProcessor toposolidFailurePreProcessor,
    IToposolidElementCreator toposolidElementCreator,
    ITopoBordersAnalyser topoBordersAnalyser,
    IRTreeXYZComparer rTreeXyzComparer,
    ITemporaryPointsStorage temporaryPointsStorage) : IMatchReferenceSurfacePointsInserter, IDisposable
{
    private readonly ITopoElementMainFactory _topoElementMainFactory = topoElementMainFactory;
    private readonly ITopoElementCreationFinaliser _topoElementCreationFinaliser = topoElementCreationFinaliser;
    private readonly IPropertiesManager _propertiesManager = propertiesManager;
    private readonly IReferenceToposolidCreator _referenceToposolidCreator = referenceToposolidCreator;
    private readonly IInitialSketchCurvesDefines _initialSketchCurvesDefines = initialSketchCurvesDefines;
    private readonly ITopoPointsCollector _topoPointsCollector = topoPointsCollector;
    private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor = toposolidFailurePreProcessor;
    private readonly IToposolidElementCreator _toposolidElementCreator = toposolidElementCreator;
    private readonly ITopoBordersAnalyser _topoBordersAnalyser = topoBordersAnalyser;
    private readonly IRTreeXYZComparer _rTreeXyzComparer = rTreeXyzComparer;
    private readonly ITemporaryPointsStorage _temporaryPointsStorage = temporaryPointsStorage;
    
    /// <summary>
    /// Null-forgiving placeholders, valid only after Init has run at the start of Insert.
    /// </summary>
    private Document _doc = null!;
    private UIApplication _uiApp = null!;

    /// <summary>
    /// In replace mode all selected ids of one TopoElemType share a single rebuilt element. Two
    /// selected toposolids therefore get the same new element. Entries may be null when creation
    /// failed, and ContainsKey still reports true for them.
    /// </summary>
    private Dictionary<TopoElemType, ITopoElement> _dict = null!;

    /// <summary>
    /// Wraps the whole operation in one transaction group, so the inner transactions are merged by
    /// Assimilate into a single undo step named by the localized string.
    /// </summary>
    public void Insert(UIApplication uiApplication, IList<ElementId> ids, IList<XYZ> points, MatchReferenceSurfaceType insertType)
    {
        Init(uiApplication);

        var value = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionGroup_MatchReferenceSurfaceCommand);
        using TransactionGroup tg = new(_doc);
        tg.Start(value);
        // Forced modal failure handling is set after Start and applies to the finalising
        // transactions that run inside this group.
        tg.IsFailureHandlingForcedModal = true;
        StartMainCommand(ids, points, insertType);
        tg.Assimilate();
    }
    
    #region Private Methods

    #region Insert

    private void StartMainCommand(IList<ElementId> ids, IList<XYZ> points, MatchReferenceSurfaceType insertType)
    {
        var referenceGeometries = GetReferenceGeometriesWithTransGroup(ids, points, insertType);

        // An empty result leaves nothing to rebuild, and the outer group is assimilated with no
        // changes.
        if (!referenceGeometries.Any())
            return;

        RebuildElements(referenceGeometries);
    }

    private void RebuildElements(IList<ReferenceGeometry> referenceGeometries)
    {
        // The extrapolation check runs on the same list before Finalise consumes it.
        _topoElementCreationFinaliser.CheckReferenceGeometriesForExtrapolation(_uiApp, referenceGeometries);
        _topoElementCreationFinaliser.Finalise(_uiApp, referenceGeometries);
    }

    #endregion

    #region GetReferenceGeometries

    /// <summary>
    /// Preview elements, temporary toposolids and regenerations made while collecting geometries
    /// are all discarded by the RollBack. Only the returned ReferenceGeometry objects outlive the
    /// group. Failure handling is not forced modal here.
    /// </summary>
    private IList<ReferenceGeometry> GetReferenceGeometriesWithTransGroup(IList<ElementId> ids, IList<XYZ> points,
        MatchReferenceSurfaceType insertType)
    {
        using var tg = new TransactionGroup(_doc);
        tg.Start("Init values");
        tg.IsFailureHandlingForcedModal = false;

        var referenceGeometries = GetReferenceGeometries(ids, points, insertType);
        tg.RollBack();

        return referenceGeometries;
    }

    private IList<ReferenceGeometry> GetReferenceGeometries(IList<ElementId> ids,
        IList<XYZ> points, MatchReferenceSurfaceType insertType)
    {
        return insertType switch
        {
            MatchReferenceSurfaceType.ByAdd => GetReferenceGeometriesByAdd(ids, points),
            MatchReferenceSurfaceType.ByReplace => GetReferenceGeometriesByReplace(ids, points),
            _ => throw new ArgumentOutOfRangeException(nameof(insertType), insertType, null)
        };
    }

    #region GetReferenceGeometriesByAdd

    private IList<ReferenceGeometry> GetReferenceGeometriesByAdd(IList<ElementId> ids,
        IList<XYZ> points)
    {
        // Every id that is not a TopographySurface goes down the toposolid path, whatever kind of
        // element it is.
        var topographySurfaceIds = ids.Where(IsTopographySurface).ToList();
        var toposolidIds = ids.Except(topographySurfaceIds).ToList();

        var byAddTopography = GetReferenceGeometriesByAddTopography(topographySurfaceIds, points);
        var byAddToposolid = GetReferenceGeometriesByAddToposolid(toposolidIds, points);

        // Topography geometries come before toposolid geometries in the result, not in the order
        // of the given ids.
        return byAddTopography.Concat(byAddToposolid).ToList();
    }

    private IEnumerable<ReferenceGeometry> GetReferenceGeometriesByAddToposolid(List<ElementId> toposolidIds,
        IList<XYZ> points)
    {
        // Toposolid previews are built inside this transaction, which is rolled back. Temporary
        // mode is switched off and the temporary points are removed only after the rollback. The
        // topography path opens no transaction of its own here; CreatePreviewElement opens one
        // when needed.
        using var transaction = new Transaction(_doc);
        //1. Разрешает создавать временные точки
        _temporaryPointsStorage.SetTemporaryMode(true);
        transaction.Start("Create Toposolid and remove");
        _toposolidFailurePreProcessor.Set(transaction);
        var geometries = toposolidIds
            .Select(s => GetAddReferenceGeometry(s, points))
            .Where(x => x != null).ToList();
        transaction.RollBack();
        
        //3. Запрещаем создавать временные точки и удаляем их
        _temporaryPointsStorage.SetTemporaryMode(false);
        _temporaryPointsStorage.RemoveTemporaryPoints();

        // The null-forgiving operator is sound here because nulls were filtered out above.
        return geometries!;
    }

    private IList<ReferenceGeometry> GetReferenceGeometriesByAddTopography(List<ElementId> topographySurfaceIds,
        IList<XYZ> points) =>
        topographySurfaceIds
            .Select(s => GetAddReferenceGeometry(s, points))
            .Where(x => x != null).ToList()!;

    private bool IsTopographySurface(ElementId elementId)
    {
        return _doc.GetElement(elementId) is TopographySurface;
    }

    /// <summary>
    /// Builds the add-mode geometry: a preview of the existing element with the new points added,
    /// plus its sketch curves and the collector's initial points. Returns null when no valid
    /// preview can be made, and the callers filter that out.
    /// </summary>
    private ReferenceGeometry? GetAddReferenceGeometry(ElementId elementId, IList<XYZ> points)
    {
        IList<XYZ> movedPoints;
        IList<Curve> curves;

        if (!IsTopographySurface(elementId))
        {
            // Toposolid (non-topography) ids get their initial properties set from the element
            // before the preview is created.
            _propertiesManager.SetInitialProperties(elementId);
        }

        var topoElement = CreatePreviewElement(elementId);
        if (topoElement == null || !topoElement.IsElemValid())
            return null;

        // The collector is set with false here and with true in the replace path. GetInitialPoints
        // below reads from this element.
        _topoPointsCollector.SetElement(topoElement, false);
        
        curves = GetSketchCurves(elementId);
        // The full point list is deduplicated again for each element, because the comparer is
        // reinitialised on every call.
        movedPoints = _rTreeXyzComparer.InitialiseAndDistinct(points, 6, true);
        topoElement.AddPointsMain(movedPoints);
        
        // Toposolid previews are regenerated after the points are added and before
        // GetInitialPoints is read; topography surfaces are not.
        if (!IsTopographySurface(elementId)) 
            _doc.Regenerate(); 

        return new ReferenceGeometry(topoElement, elementId, curves, _topoPointsCollector.GetInitialPoints());
    }

    /// <summary>
    /// Opens its own committed transaction only when no transaction is already open. Inside the
    /// toposolid path the document is modifiable, so the factory runs in the caller's transaction.
    /// Either way the outer rolled-back group discards the result from the model.
    /// </summary>
    private ITopoElement? CreatePreviewElement(ElementId elementId)
    {
        using var transaction = new Transaction(_doc);
        var docIsModifiable = _doc.IsModifiable;
        if (!docIsModifiable)
        {
            transaction.Start("Create Element");
            _toposolidFailurePreProcessor.Set(transaction);
        }

        var element = _topoElementMainFactory.CreatePreviewTopoElement(_doc, elementId);

        if (!docIsModifiable)
            transaction.Commit();

        return element;
    }

    #endregion

    #region GetReferenceGeometriesByReplace

    /// <summary>
    /// Replace mode runs in two phases. First, one element per type is built from the points in a
    /// committed transaction. Then geometries are collected in a transaction that is rolled back.
    /// Both phases sit inside the rolled-back group.
    /// </summary>
    private IList<ReferenceGeometry> GetReferenceGeometriesByReplace(IList<ElementId> ids,
        IList<XYZ> points)
    {
        InitTopoElementsDicionary(ids, points);

        using var transaction = new Transaction(_doc);
        //1. Разрешает создавать временные точки
        _temporaryPointsStorage.SetTemporaryMode(true);
        // The failure preprocessor is attached before Start here, unlike the add path.
        _toposolidFailurePreProcessor.Set(transaction);
        transaction.Start("Init values");

        var referenceGeometry = ids.Select(GetReplaceReferenceGeometry)
            .Where(x => x != null).ToList();
        
        transaction.RollBack();
        
        //3. Запрещаем создавать временные точки и удаляем их
        _temporaryPointsStorage.SetTemporaryMode(false);
        _temporaryPointsStorage.RemoveTemporaryPoints();

        return referenceGeometry!;
    }

    /// <summary>
    /// Only the first id of each TopoElemType triggers creation. Later ids of the same type reuse
    /// the cached entry, and ids of undefined type are skipped.
    /// </summary>
    private void InitTopoElementsDicionary(IList<ElementId> ids, IList<XYZ> points)
    {
        using (var transaction = new Transaction(_doc))
        {
            _toposolidFailurePreProcessor.Set(transaction);
            transaction.Start("Init T.E");
            foreach (var elementId in ids)
            {
                var type = GetTopoElemType(elementId);
                if (type.Equals(TopoElemType.Undefined))
                    continue;

                GetOrCreateTopoElement(elementId, type, points);
            }

            transaction.Commit();
        }
        
        // If a toposolid was attempted and the preprocessor reported a slab shape editor failure
        // during that transaction, the toposolid entry is rebuilt through the topography route.
        if (_dict.ContainsKey(TopoElemType.Toposolid) && _toposolidFailurePreProcessor.IsSlabShapeEditorFailed)
            CreateToposolidElementFromTopographyAndToDictionary(points);
    }

    /// <summary>
    /// Builds the reference toposolid with CreateFromTopography in its own committed transaction.
    /// If the failure flag is still set afterwards, the entry becomes null, so
    /// GetReplaceReferenceGeometry skips every toposolid id.
    /// </summary>
    private void CreateToposolidElementFromTopographyAndToDictionary(IList<XYZ> points)
    {
        using var transaction = new Transaction(_doc);
        _toposolidFailurePreProcessor.Set(transaction);

        transaction.Start("Create");
        var movedPoints = _rTreeXyzComparer.InitialiseAndDistinct(points, 6, true);
        var toposolid = _referenceToposolidCreator.CreateFromTopography(movedPoints);
        transaction.Commit();

        var topoElement =
            _toposolidFailurePreProcessor.IsSlabShapeEditorFailed
                ? null
                : _toposolidElementCreator.Create(_doc, toposolid, true);

        _dict[TopoElemType.Toposolid] = topoElement!;
    }

    /// <summary>
    /// Looks up the shared element for this id's type and returns null for undefined types, missing
    /// entries or failed (null) entries. Replace mode passes an empty initial-point list, whereas
    /// add mode passes the collector's initial points.
    /// </summary>
    private ReferenceGeometry? GetReplaceReferenceGeometry(ElementId elementId)
    {
        var type = GetTopoElemType(elementId);
        if (type.Equals(TopoElemType.Undefined))
            return null;

        if (!_dict.ContainsKey(type))
            return null;

        var topoElement = _dict[type];
        if (topoElement == null)
            return null;

        _topoPointsCollector.SetElement(topoElement, true);

        var sketchCurves = GetSketchCurves(elementId);

        if (type.Equals(TopoElemType.Toposolid))
            sketchCurves = ElevateSketchCurves(elementId, sketchCurves);

        // A topography surface with no sketch curves falls back to the borders found by the
        // analyser.
        if (type.Equals(TopoElemType.TopographySurface))
        {
            if (!sketchCurves.Any()) 
                sketchCurves = GetTopographySurfaceBorders(elementId);
        }

        return new ReferenceGeometry(topoElement, elementId, sketchCurves, new List<XYZ>());
    }

    /// <summary>
    /// Moves every curve vertically so that the first tessellated point of the first curve lands at
    /// the level's project elevation plus the toposolid height offset. For example, with project
    /// elevation 10, offset 2 and first point Z 5, offsetZ is 7 and every curve is raised by 7. A
    /// missing level or parameter counts as 0.
    /// </summary>
    private IList<Curve> ElevateSketchCurves(ElementId elementId, IList<Curve> sketchCurves)
    {
        // Empty curves, a non-Toposolid element, or a curve with no tessellation point are all
        // returned unchanged.
        if (!sketchCurves.Any()) return sketchCurves;

        if (_doc.GetElement(elementId) is not Toposolid toposolid) return sketchCurves;

        var perimeterFirstHeight = sketchCurves.FirstOrDefault()?.Tessellate()?.FirstOrDefault()?.Z;
        if (perimeterFirstHeight == null) return sketchCurves;

        var level = _doc.GetElement(toposolid.LevelId) as Level;
        var projectElevation = level?.ProjectElevation ?? 0d;

        var parameter = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTOFFSET);
        var heightOffset = parameter?.AsDouble() ?? 0d;

        var offsetZ = projectElevation + heightOffset - perimeterFirstHeight.Value;

        var translation = Transform.CreateTranslation(new XYZ(0d, 0d, offsetZ));
        var result = sketchCurves.Select(curve => curve.CreateTransformed(translation)).ToList();

        return result;
    }

    /// <summary>
    /// Returns an empty list for anything that is not a TopographySurface. Otherwise it flattens
    /// the nested border collections and casts each item to Curve.
    /// </summary>
    private IList<Curve> GetTopographySurfaceBorders(ElementId elementId)
    {
        if (_doc.GetElement(elementId) is not TopographySurface topography)
            return new List<Curve>();

        var borders = _topoBordersAnalyser.GetBorders(topography);

        var curves = borders.SelectMany(s => s).Cast<Curve>().ToList();
        return curves;
    }

    private IList<Curve> GetSketchCurves(ElementId elementId)
    {
        // Only the curve list (Item1) of the returned tuple is used.
        return _initialSketchCurvesDefines.Get(_doc, elementId).Item1;
    }

    /// <summary>
    /// A cache hit returns the stored value even when it is null, so a failed creation is not
    /// retried for later ids of the same type.
    /// </summary>
    private ITopoElement? GetOrCreateTopoElement(ElementId elementId, TopoElemType type,
        IList<XYZ> points)
    {
        if (_dict.ContainsKey(type))
        {
            return _dict[type];
        }

        var topoElement = CreateTopoElement(elementId, type, points);
        // Regeneration follows only a successful creation for an id that is not a topography
        // surface.
        if (topoElement != null && !IsTopographySurface(elementId))
            _doc.Regenerate();

        _dict[type] = topoElement!;

        return topoElement;
    }

    private ITopoElement? CreateTopoElement(ElementId elementId, TopoElemType topoElemType,
        IList<XYZ> points)
    {
        return topoElemType switch
        {
            TopoElemType.TopographySurface => CreateTopographySurfaceElementFromPoints(points),
            TopoElemType.Toposolid => CreateToposolidElementFromPoints(elementId, points),
            _ => null
        };
    }

    /// <summary>
    /// SmartCreate receives no boundary loops, only the deduplicated points. A null result yields
    /// null, and no element creator or collector call is made.
    /// </summary>
    private ITopoElement? CreateToposolidElementFromPoints(ElementId elementId, IList<XYZ> points)
    {
        if (!IsTopographySurface(elementId))
        {
            _propertiesManager.SetInitialProperties(elementId);
        }

        var movedPoints = _rTreeXyzComparer.InitialiseAndDistinct(points, 6, true);
        var toposolid =
            _referenceToposolidCreator.SmartCreate(_doc, movedPoints, new List<CurveLoop>());

        if (toposolid == null)
            return null;

        var toposolidElement = _toposolidElementCreator.Create(_doc, toposolid, true);
        _topoPointsCollector.SetElement(toposolidElement, true);

        return toposolidElement;
    }

    /// <summary>
    /// Any exception from deduplication or TopographySurface.Create becomes null. The caller caches
    /// that null, so topography ids then produce no geometry.
    /// </summary>
    private ITopoElement? CreateTopographySurfaceElementFromPoints(IList<XYZ> points)
    {
        try
        {
            var movedPoints = _rTreeXyzComparer.InitialiseAndDistinct(points, 6, true);
            return new TopographySurfaceElement(_doc, TopographySurface.Create(_doc, movedPoints));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Toposolid is tested first. Any other element, including a missing one, maps to Undefined.
    /// </summary>
    private TopoElemType GetTopoElemType(ElementId elementId)
    {
        var element = _doc.GetElement(elementId);

        if (element is Toposolid)
            return TopoElemType.Toposolid;

        return element is TopographySurface
            ? TopoElemType.TopographySurface
            : TopoElemType.Undefined;
    }

    #endregion

    #endregion

    #region Helpers

    /// <summary>
    /// Resetting the cache here keeps elements built by an earlier Insert call from being reused.
    /// </summary>
    private void Init(UIApplication uiApp)
    {
        _dict = new Dictionary<TopoElemType, ITopoElement>();
        _uiApp = uiApp;
        _doc = uiApp.ActiveUIDocument.Document;
    }

    #endregion

    #endregion

    /// <summary>
    /// Only swaps in a new empty dictionary. The cached topo elements are not disposed
    /// individually.
    /// </summary>
    public void Dispose()
    {
        _dict = new Dictionary<TopoElemType, ITopoElement>();
    }
}
