/*
 * Turns a picked Revit reference into curves, previews them, and offsets them within the view
 * plane. Listeners receive the picked curves as "dashed" and the offset curves as "solid".
 * Configure(UIApplication) must run first, since it sets the application, the document and the
 * caches. Configure(Reference) then reads the element's curves, narrows them, resolves them
 * through the curve resolver, offsets them and notifies both listener lists. ConfirmOffset steps
 * through curve chains cached per reference. Reset, ClearCaches and the bool and int setters
 * change the shared state between picks.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveOffsetTool : ICurveEventRegistry
{
    private readonly ICurveResolver _curveResolver;
    private readonly IPluginHost _pluginHost;
    private readonly IViewProjector _viewProjector;
    private readonly ICurveChainBuilder _curveChainBuilder;
    private readonly ElementFilterFactory _elementFilterFactory;
    private readonly IDirectShapeManager _directShapeManager;
    private readonly IGeometryFinder _geometryFinder;
    /// <summary>
    /// Raw curves of a picked element, keyed by the reference's stable representation; references
    /// that the element filter flags are never stored.
    /// </summary>
    private Dictionary<string, IList<Curve>> _allCurveCache;
    /// <summary>
    /// Resolver-converted curves per stable representation, filled on the same rule as the raw
    /// curve cache.
    /// </summary>
    private Dictionary<string, IList<Curve>> _selRefCurveCache;
    /// <summary>
    /// Chain enumerators per reference, so repeated ConfirmOffset calls on one reference keep their
    /// position; dropped when the closed-only flag changes.
    /// </summary>
    private Dictionary<string, CurvePairEnumerator> _boundaryCache;
    private UIApplication _uiApp;
    private Document _document;
    private double _shortCurveTolerance;
    private Reference? _pickedReference;
    private CurvePairEnumerator? _currentBoundary;
    private IList<Curve> _offsetCurves;
    private bool _useOffset;
    private IList<Curve> _selectedCurves;
    private bool _useOnlyClosedCurve;
    /// <summary>
    /// Used only for its sign when choosing the offset side; the offset's size comes from the
    /// plugin host.
    /// </summary>
    private int _offsetDistance;
    private IList<Curve> _finalCurves;
    private Action<IList<Curve>> _updatedDashed;
    private Action<IList<Curve>, double?> _updatedSolid;

    public CurveOffsetTool(
        ICurveResolver curveResolver,
        IPluginHost pluginHost,
        IViewProjector viewProjector,
        ICurveChainBuilder curveChainBuilder,
        ElementFilterFactory elementFilterFactory,
        IDirectShapeManager directShapeManager,
        IGeometryFinder geometryFinder)
    {
        _curveResolver = curveResolver;
        _pluginHost = pluginHost;
        _viewProjector = viewProjector;
        _curveChainBuilder = curveChainBuilder;
        _elementFilterFactory = elementFilterFactory;
        _directShapeManager = directShapeManager;
        _geometryFinder = geometryFinder;
    }

    public void Configure(Action<IList<Curve>> value)
    {
        // Configure overloads that take a delegate add a subscriber; the matching Register
        // overloads remove one, and the field becomes null once the last one is removed, which is
        // why every invoke uses ?.
        _updatedDashed = (Action<IList<Curve>>)Delegate.Combine(_updatedDashed, value);
    }

    public void Register(Action<IList<Curve>> value)
    {
        _updatedDashed = (Action<IList<Curve>>)Delegate.Remove(_updatedDashed, value);
    }

    public void Configure(Action<IList<Curve>, double?> value)
    {
        _updatedSolid = (Action<IList<Curve>, double?>)Delegate.Combine(_updatedSolid, value);
    }

    public void Register(Action<IList<Curve>, double?> value)
    {
        _updatedSolid = (Action<IList<Curve>, double?>)Delegate.Remove(_updatedSolid, value);
    }

    public IList<Curve> OrderedUpdatedDashed()
    {
        return _offsetCurves;
    }

    public IList<Curve> GetFinalCurves()
    {
        return _finalCurves;
    }

    public IList<Curve> OrderedUpdatedRevitDashed()
    {
        return _selectedCurves;
    }

    public Reference? Boundary()
    {
        return _pickedReference;
    }

    public void Configure(UIApplication uiApp)
    {
        _uiApp = uiApp;
        _finalCurves = new List<Curve>();
        _useOffset = false;
        _document = uiApp.ActiveUIDocument.Document;
        _selRefCurveCache = new Dictionary<string, IList<Curve>>();
        _allCurveCache = new Dictionary<string, IList<Curve>>();
        _boundaryCache = new Dictionary<string, CurvePairEnumerator>();
        _shortCurveTolerance = uiApp.Application.ShortCurveTolerance;
        _offsetCurves = new List<Curve>();
        _selectedCurves = new List<Curve>();
        _useOnlyClosedCurve = true;
    }

    /// <summary>
    /// The dashed preview gets the raw curves, and only the resolver-converted curves are stored as
    /// final and offset. The views are refreshed in between so the dashed preview shows before the
    /// solid one is computed.
    /// </summary>
    public void Configure(Reference nearestPoint)
    {
        _pickedReference = nearestPoint;
        var newAllCurves = GetOrCacheLocalCurves(nearestPoint);
        var newSelRefCurves = ChoosePickedCurves(newAllCurves, nearestPoint);
        _selectedCurves = newSelRefCurves;
        _updatedDashed?.Invoke(newSelRefCurves);

        _uiApp.ActiveUIDocument.UpdateAllOpenViews();

        // Resolves the whole raw list, not the narrowed one; narrowing is repeated on the
        // converted curves by ChangeReferenceEscapedNull.
        var linkConvertedAllCurves = GetOrCacheLocalCurves(nearestPoint, newAllCurves);
        var linkConvertedSelectedCurves = ChangeReferenceEscapedNull(linkConvertedAllCurves, nearestPoint);
        _finalCurves = linkConvertedSelectedCurves;

        SetUpdatedSolid(linkConvertedSelectedCurves);
    }

    private void SetUpdatedSolid(IList<Curve>? newSelRefCurves)
    {
        if (newSelRefCurves is null)
        {
            return;
        }

        // A missing host value becomes 0. Any size under 1e-05, such as 0.000001, counts as no
        // offset, so the input curves are passed on unchanged.
        var offsetDistance = _pluginHost.GetOffsetValue().GetValueOrDefault();
        // The Z basis of the projector's result is the normal that CurveLoop.CreateViaOffset
        // offsets around.
        var direction = _viewProjector.Project8().BasisZ;

        var newUpdatedSolidRaw = Math.Abs(offsetDistance) < 1e-05
            ? newSelRefCurves
            : PaintOffsetDistance(newSelRefCurves, offsetDistance, direction);

        _offsetCurves = newUpdatedSolidRaw;
        _updatedSolid?.Invoke(newUpdatedSolidRaw, offsetDistance);
    }

    /// <summary>
    /// Returns the stored offset if the inspected chain mixes curve types with currCurve, its
    /// negation if some reversed member tessellates like currCurve, and 0 otherwise. With
    /// offsetDistance 5 and an all-Line chain whose reversed member matches, the result is -5.
    /// </summary>
    private int DetermineArrowDirection(IList<Curve> inspectingCurves, Curve currCurve, int offsetDistance)
    {
        var hasOtherType = inspectingCurves.Any(x => x.GetType() != currCurve.GetType());
        if (hasOtherType)
        {
            return offsetDistance;
        }

        var hasBackwardCurve = inspectingCurves.Select(x => x.CreateReversed()).Any(x => HasSameTesselateCurve(x, currCurve));

        if (hasBackwardCurve)
        {
            return -offsetDistance;
        }

        return 0;
    }

    private bool HasSameTesselateCurve(Curve currCurve, Curve other)
    {
        var isSameType = currCurve.GetType() == other.GetType();
        var isSameShape = isSameType && AreSamePolylines(currCurve, other);

        var result = isSameShape;
        return result;
    }

    private bool AreSamePolylines(Curve currCurve, Curve other)
    {
        // Compares tessellation points index by index, so two curves count as equal only with the
        // same point count and each pair almost equal.
        var currCurvePoints = currCurve.Tessellate();
        var otherPoints = other.Tessellate();

        var isSamePolyline = currCurvePoints.Count == otherPoints.Count && currCurvePoints
            .Select((t, i) => t.IsAlmostEqualTo(otherPoints[i])).All(x => x);

        return isSamePolyline;
    }

    /// <summary>
    /// Mirrors ChoosePickedCurves for converted curves: it narrows only in offset mode on PolyLine
    /// geometry. Distances use the resolver-converted pick point for projection but are measured to
    /// the original global point.
    /// </summary>
    private IList<Curve> ChangeReferenceEscapedNull(IList<Curve>? lines, Reference reference)
    {
        if (!lines.Any())
        {
            return new List<Curve>();
        }

        var doesNeedChangeReference = _useOffset;

        if (!doesNeedChangeReference)
        {
            return lines;
        }

        var isPropertyLine = _document.GetElement(reference).GetGeometryObjectFromReference(reference) is not PolyLine;
        if (isPropertyLine)
        {
            return lines;
        }

        var linkConvertedPoint = _curveResolver.Resolve(reference.GlobalPoint);
        // Keeps the curve nearest the pick. On equal distances the later curve wins, because only
        // a strictly smaller l.Dis keeps the left item.
        var pickedLine = lines.Select(x => (Curve: x, Dis: x.Project(linkConvertedPoint).XYZPoint.DistanceTo(reference.GlobalPoint))).Aggregate((l, r) => l.Dis < r.Dis ? l : r).Curve;

        return new List<Curve> { pickedLine };
    }

    private IList<Curve> PaintOffsetDistance(IList<Curve>? curves, double offsetDistance, XYZ direction)
    {
        if (!curves.Any())
        {
            return new List<Curve>();
        }

        // OrderCurves yields a list of curve sequences; the first sequence and the first input
        // curve decide the side for every sequence.
        var orderedCurves = GeomUtils.OrderCurves(curves);
        var startArrowDirection = DetermineArrowDirection(orderedCurves[0], curves[0], _offsetDistance);

        var updatedCurves = orderedCurves.SelectMany(curveSeq => OffsetCurve(curveSeq,
                startArrowDirection < 0 ? -offsetDistance : offsetDistance, direction))
            .ToList();

        return updatedCurves;
    }

    private List<Curve> OffsetCurve(IList<Curve> orderedCurves, double offsetVal, XYZ direction)
    {
        try
        {
            // CurveLoop.Create needs contiguous curves. Any exception here or in CreateViaOffset
            // makes this sequence yield no curves instead of stopping the others.
            var curveLoop = CurveLoop.Create(orderedCurves);
            var orderedRadiusCandi =
                orderedCurves.Select(x => offsetVal).ToList();

            var updatedCurveLoop = CurveLoop.CreateViaOffset(curveLoop, orderedRadiusCandi, direction);

            return updatedCurveLoop.ToList();
        }
        catch
        {
            return new List<Curve>();
        }
    }

    private IList<Curve> GetOrCacheLocalCurves(Reference nearestObject)
    {
        // A cache hit skips reading geometry again; a miss reads it and may store it.
        var pickedLocalElementCurve = GetCacheCurve(nearestObject) ??
                                      CacheElementLocalCurve(nearestObject);

        return pickedLocalElementCurve;
    }

    private IList<Curve> CacheElementLocalCurve(Reference nearestObject)
    {
        var localCurve = GetElementLocalCurve(_document, nearestObject, nearestObject.GlobalPoint);

        // Flagged references are re-read on every pick. Add is reached only after a lookup miss
        // for the same key.
        var previouslyHadStableRepresentation = !CheckIsLink(nearestObject);

        if (previouslyHadStableRepresentation)
        {
            _allCurveCache.Add(nearestObject.ConvertToStableRepresentation(_document), localCurve);
        }

        return localCurve;
    }

    private bool CheckIsLink(Reference reference)
    {
        var xChecked = _elementFilterFactory.Filter(_document.GetElement(reference));
        return xChecked;
    }

    private IList<Curve> GetElementLocalCurve(Document cordiDoc, Reference localHitRef, XYZ hitGlobalPoint)
    {
        IList<Curve> result;

        var element = cordiDoc.GetElement(localHitRef);
        // Dispatch order matters. Filtered elements use the direct shape manager. Import curves
        // and property lines go to the geometry finder near the hit point. Link instances recurse
        // into the linked document. Everything else reads the referenced geometry and applies the
        // element transform.
        var geometryObject = _elementFilterFactory.Filter(element) is true
            ? new List<Curve> { _directShapeManager.GetCurve(localHitRef.ElementId) }
            : IsImportCurve(element, localHitRef) || element is PropertyLine
                ? GetCondiLocalCurve(cordiDoc, localHitRef, hitGlobalPoint)
                : element is RevitLinkInstance anotherCondiLinkInstance
                    ? GetLinkAsProxy(localHitRef, hitGlobalPoint, anotherCondiLinkInstance)
                    : GetSimpleLocalCurve(localHitRef, element);

        result = geometryObject;

        return result;
    }

    private IList<Curve> GetLinkAsProxy(Reference localHitRef, XYZ hitGlobalPoint, RevitLinkInstance anotherCondiLinkInstance)
    {
        var totalLinkTransform = anotherCondiLinkInstance.GetTotalTransform();
        // The link reference and the inverse-transformed hit point give a lookup in the linked
        // document's own coordinates; the results are mapped back with the total transform.
        var proxyRef = localHitRef.CreateReferenceInLink();
        var proxyDoc = anotherCondiLinkInstance.GetLinkDocument();
        var curvesInLink = GetElementLocalCurve(proxyDoc, proxyRef,
            totalLinkTransform.Inverse.OfPoint(hitGlobalPoint));
        var transformed = curvesInLink.Select(x => x.CreateTransformed(totalLinkTransform)).ToList();
        return transformed;
    }

    private IList<Curve> GetSimpleLocalCurve(Reference reference, Element element)
    {
        var geometryObject = element.GetGeometryObjectFromReference(reference);
        var transform = ExtractTransform(element, reference);

        var transformed = ToLoopableCurveFromGeomObj(geometryObject).Select(x => x.CreateTransformed(transform)).ToList();

        return transformed;
    }

    private IList<Curve> GetCondiLocalCurve(Document cordiDoc, Reference reference, XYZ hitGlobalPoint)
    {
        var revitGeomObj = _geometryFinder.FindGeometry(cordiDoc, reference, hitGlobalPoint);

        var localCurve = revitGeomObj is null ? new List<Curve>() : ToLoopableCurveFromGeomObj(revitGeomObj);
        return localCurve;
    }

    private bool IsImportCurve(Element element, Reference localHitRef)
    {
        // True only for import instances whose stable representation has more than two
        // ';'-separated parts. "a;b;c" gives 3 and qualifies, while "a;b" gives 2 and does not.
        var isImportCurve = element is ImportInstance &&
                            localHitRef.ConvertToStableRepresentation(element.Document).Split(';').Length > 2;
        return isImportCurve;
    }

    private Transform ExtractTransform(Element element, Reference localHitRef)
    {
        Transform transform;

        if (element is ImportInstance imp)
        {
            transform = imp.GetTotalTransform();
        }
        else if (element is DirectShape ds && localHitRef.ConvertToStableRepresentation(element.Document).Contains(";"))
        {
            var geomInstance = ds.get_Geometry(new Options()).FirstOrDefault(x => x is GeometryInstance) as GeometryInstance;
            if (geomInstance is null)
            {
                transform = Transform.Identity;
            }
            else
            {
                transform = geomInstance.Transform;
            }

        }
        else if (element is FamilyInstance instance)
        {
            transform = instance.GetTotalTransform();
        }
        else if (element is PropertyLine pLine)
        {
            // A property line uses the transform of its first GeometryInstance, with identity as
            // the fallback.
            transform = pLine.get_Geometry(new Options()).OfType<GeometryInstance>().FirstOrDefault()?.Transform ??
                        Transform.Identity;
        }
        else
        {
            transform = Transform.Identity;
        }

        return transform;
    }

    private IList<Curve> ToLoopableCurveFromGeomObj(GeometryObject revitGeomObj)
    {
        switch (revitGeomObj)
        {
            case Curve curve:
                return new List<Curve> { curve };
            case Edge edge:
                return new List<Curve> { edge.AsCurve() };
            case PolyLine remP:
                return ToCurveFromPolyLine(remP);
            case Face face:
                // All edge loops of a face are flattened into one list, so a face with holes
                // returns outer and inner edges together.
                return face.GetEdgesAsCurveLoops().SelectMany(x => x).ToList();
            default:
                return new List<Curve>();
        }
    }

    private IList<Curve> ToCurveFromPolyLine(PolyLine polyLine)
    {
        var retList = new List<Curve>();
        // Four coordinates give three candidate segments. Segments shorter than the application's
        // short curve tolerance are dropped without bridging, so the result can hold gaps.
        for (var i = 0; i < polyLine.NumberOfCoordinates - 1; i++)
        {
            var p = polyLine.GetCoordinate(i);
            var q = polyLine.GetCoordinate(i + 1);

            var tooShort = p.DistanceTo(q) < _shortCurveTolerance;
            if (tooShort)
            {
                continue;
            }

            retList.Add(Line.CreateBound(p, q));
        }

        return retList;
    }

    private IList<Curve>? GetCacheCurve(Reference pickedRef)
    {
        IList<Curve>? retVal;
        var isSnapedCurveCached = _allCurveCache.TryGetValue(pickedRef.ConvertToStableRepresentation(_document),
            out var snapedCurve);

        retVal = isSnapedCurveCached ? snapedCurve : null;

        return retVal;
    }

    /// <summary>
    /// Outside offset mode, or for non-PolyLine geometry, every curve is kept. Otherwise only the
    /// segment nearest the picked global point stays, so offsetting acts on one polyline segment.
    /// </summary>
    private IList<Curve> ChoosePickedCurves(IList<Curve>? lines, Reference reference)
    {
        if (!lines.Any())
        {
            return new List<Curve>();
        }

        if (!_useOffset)
        {
            return lines;
        }

        var isNotPolyLine = _document.GetElement(reference).GetGeometryObjectFromReference(reference) is not PolyLine;
        if (isNotPolyLine)
        {
            return lines;
        }

        var pickedLine = lines.Select(x => (Curve: x, Dis: x.Project(reference.GlobalPoint).XYZPoint.DistanceTo(reference.GlobalPoint))).Aggregate((l, r) => l.Dis < r.Dis ? l : r).Curve;

        return new List<Curve> { pickedLine };
    }

    private IList<Curve>? GetOrCacheLocalCurves(Reference nearestObject, IList<Curve> newAllCurves)
    {
        var pickedLocalElementCurve = GetCachedSelRefCurve(nearestObject) ??
                                      CacheElementLocalCurve(nearestObject, newAllCurves);

        return pickedLocalElementCurve;
    }

    private IList<Curve>? CacheElementLocalCurve(Reference nearestObject, IList<Curve> newSelRefCurves)
    {
        // The resolver converts the whole list at once; the result is cached on the same
        // flagged-reference rule as the raw curves.
        var result = _curveResolver.Resolve(newSelRefCurves);

        var previouslyHadStableRepresentation = !CheckIsLink(nearestObject);

        if (previouslyHadStableRepresentation)
        {
            _selRefCurveCache.Add(nearestObject.ConvertToStableRepresentation(_document), result);
        }

        return result;
    }


    private IList<Curve>? GetCachedSelRefCurve(Reference pickedRef)
    {
        IList<Curve>? retVal;
        var isSnapedCurveCached = _selRefCurveCache.TryGetValue(pickedRef.ConvertToStableRepresentation(_document),
            out var linkConvertedSelRefCurves);

        retVal = isSnapedCurveCached ? linkConvertedSelRefCurves : null;

        return retVal;
    }

    /// <summary>
    /// Each call advances the cached enumerator for the picked reference. While it reports IsReset,
    /// the element's own raw and converted curves are used; otherwise the current pair's start and
    /// end curves are used. With no picked reference it does nothing.
    /// </summary>
    public void ConfirmOffset()
    {
        if (_pickedReference is null)
        {
            return;
        }

        var selectByReference = _pickedReference;

        var tuple = GetOrCreateBoundary(selectByReference);

        // MoveNext runs before the IsReset checks, so the first call already moves off the initial
        // position.
        tuple.MoveNext();

        var newAllCurves = tuple.IsReset()
            ? GetOrCacheLocalCurves(selectByReference)
            : tuple.GetCurrentStart();

        _selectedCurves = newAllCurves;

        _updatedDashed?.Invoke(newAllCurves);

        _uiApp.ActiveUIDocument.UpdateAllOpenViews();

        // Kept so Reset can rewind this enumerator while it stays in the boundary cache.
        _currentBoundary = tuple;

        var newSelRefCurves = tuple.IsReset()
            ? GetOrCacheLocalCurves(selectByReference, newAllCurves)
            : tuple.GetCurrentEnd();

        _offsetCurves = newSelRefCurves;

        SetUpdatedSolid(newSelRefCurves);
    }

    private CurvePairEnumerator GetOrCreateBoundary(Reference selectByReference)
    {
        var result = GetCachedRectBoundary(selectByReference) ??
                     CacheRectBoundary(selectByReference);

        return result;
    }

    private CurvePairEnumerator CacheRectBoundary(Reference selectByReference)
    {
        var allCurves = _curveChainBuilder.BuildChains(_document, selectByReference, _useOnlyClosedCurve);

        // Each chain is paired with its resolver-converted form, and chains whose converted list
        // is empty are dropped.
        var toCache = allCurves.Select(ResolveCurvePair).Where(x => x.Item2.Any()).ToList();

        var newTuple = new CurvePairEnumerator(toCache);
        
        _boundaryCache.Add(selectByReference.ConvertToStableRepresentation(_document), newTuple);

        var retVal = newTuple;
        return retVal;
    }

    private CurvePairEnumerator? GetCachedRectBoundary(Reference selectByReference)
    {
        CurvePairEnumerator? retVal;
        var isSnapedCurveCached =
            _boundaryCache.TryGetValue(selectByReference.ConvertToStableRepresentation(_document), out var snapedCurve);

        retVal = isSnapedCurveCached ? snapedCurve : null;

        return retVal;
    }

    /// <summary>
    /// Clears the picked state and notifies both listener lists with empty lists; the solid one
    /// gets a null distance. The caches are left in place, so the next pick can reuse them.
    /// </summary>
    public void Reset()
    {
        _finalCurves = new List<Curve>();
        _offsetCurves = new List<Curve>();
        // Rewinds before releasing, so the enumerator cached for this reference starts over on the
        // next ConfirmOffset.
        _currentBoundary?.Reset();
        _currentBoundary = null;
        _pickedReference = null;

        _selectedCurves = new List<Curve>();

        _updatedDashed?.Invoke(new List<Curve>());

        // Uses ?. so Reset can run before Configure(UIApplication) has set the application.
        _uiApp?.ActiveUIDocument.UpdateAllOpenViews();

        _offsetCurves = new List<Curve>();
        _updatedSolid?.Invoke(new List<Curve>(), null);
        _offsetDistance = 0;
    }

    public void Register(bool useOffset)
    {
        _useOffset = useOffset;
    }

    public void Configure(bool isChecked)
    {
        // A value equal to the current flag returns at once. A changed flag drops the chain cache,
        // because those chains were built with the old closed-only setting.
        var needsReload = isChecked.Equals(_useOnlyClosedCurve);
        if (needsReload)
        {
            return;
        }

        _useOnlyClosedCurve = isChecked;
        _boundaryCache = new Dictionary<string, CurvePairEnumerator>();
        _currentBoundary = null;
    }

    /// <summary>
    /// Also drops both curve caches; the chain cache is cleared only when the closed-only flag
    /// changes.
    /// </summary>
    public void ClearCaches()
    {
        Reset();
        _allCurveCache = new Dictionary<string, IList<Curve>>();
        _selRefCurveCache = new Dictionary<string, IList<Curve>>();
    }

    public void Configure(int offsetDistance)
    {
        _offsetDistance = offsetDistance;
        // Recomputes the solid preview from the last final curves, so a new distance sign can flip
        // the side with no new pick.
        SetUpdatedSolid(_finalCurves);
    }

    private (IList<Curve>, IList<Curve>) ResolveCurvePair(IList<Curve> curves)
    {
        // Item1 holds the raw chain and Item2 its resolver-converted curves; CacheRectBoundary
        // filters on Item2.
        return (curves, _curveResolver.Resolve(curves));
    }
}
