/*
 * Keeps the crease markers shown in a Revit document in step with a supplied list of creases.
 * Shown creases are indexed twice: in a dictionary keyed by integer id, and in an R-tree keyed by
 * each crease's rectangle for spatial queries. Init must run before anything else, because it
 * creates both indexes that every other method reads. RebaseCreases deletes the elements of shown
 * creases missing from the new list, shows and indexes new valid ones, then re-indexes shown
 * creases whose line changed. ResetFromDocument rebuilds both indexes from marked DirectShape
 * elements. The query methods narrow candidates through the tree before doing exact checks.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;

internal class CreaseManager : ICreaseManager
{
    private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
    private readonly IRectangleCreator _rectangleCreator;
    /// <summary>
    /// Must hold the same creases as _tree; the paired add and delete helpers below keep the two in
    /// step.
    /// </summary>
    private Dictionary<int, EnvCrease> _currentlyShowedEnvCreasesDict;
    private Document _doc;
    private RTree<EnvCrease> _tree;


    public CreaseManager(IEnvCreaseMarkStorage envCreaseMarkStorage, IRectangleCreator rectangleCreator)
    {
        _envCreaseMarkStorage = envCreaseMarkStorage;
        _rectangleCreator = rectangleCreator;
    }


    public void Init(Document doc)
    {
        _doc = doc;
        _tree = new RTree<EnvCrease>();
        _currentlyShowedEnvCreasesDict = new Dictionary<int, EnvCrease>();
    }


    /// <summary>
    /// Orphans are removed first and new creases added next. CheckCurrentCreases then updates only
    /// creases whose id was already shown, so the three steps touch disjoint cases for a given
    /// list.
    /// </summary>
    public void RebaseCreases(IList<EnvCrease> newCreases)
    {
        DeleteOrphanedEnvCreases(newCreases);
        CreateNewEnvCreases(newCreases);
        CheckCurrentCreases(newCreases);
    }


    public IList<Line> GetCreasesAsLines()
    {
        return _currentlyShowedEnvCreasesDict
            .Select(s => s.Value.Line)
            .ToList();
    }


    public void ClearAll()
    {
        // With an empty list every shown crease counts as orphaned, so its document element is
        // deleted and both indexes end up empty.
        RebaseCreases([]);
    }


    /// <summary>
    /// Rebuilds only the in-memory indexes and shows or deletes nothing. ToDictionary throws if two
    /// marked elements yield the same id.
    /// </summary>
    public void ResetFromDocument()
    {
        _currentlyShowedEnvCreasesDict = GetEnvCreasesFromDocument();
        _tree = new RTree<EnvCrease>();
        foreach (var kvp in _currentlyShowedEnvCreasesDict)
        {
            _tree.Add(kvp.Value.Rectangle, kvp.Value);
        }
    }


    /// <summary>
    /// Takes the current creases from the main topo manager and applies them through the same
    /// rebase path.
    /// </summary>
    public void UpdatePreviewCreases()
    {
        var topoManager = IoCContainer.ResolveMain<ITopoManager>();
        var envCrease = topoManager.GetEnvCreases();
        RebaseCreases(envCrease);
    }


    public IList<ElementId> GetShowedCreasesIds()
    {
        return _currentlyShowedEnvCreasesDict
               .Select(s => s.Value.GetMainElemId())
               .ToList();
    }


    /// <summary>
    /// The tree gives creases whose rectangle overlaps the picked curve's rectangle, and the
    /// element id picks the exact one. The result is null when the reference yields no curve or
    /// nothing matches.
    /// </summary>
    public IHighlightElement? GetCreaseFromReference(Reference reference)
    {
        var curve = GetCurveFromReference(reference);
        if (curve is null)
            return null;
        var rectangle = _rectangleCreator.GetRectangle(curve);
        return _tree.Intersects(rectangle)
            .FirstOrDefault(x => x.GetMainElemId().Equals(reference.ElementId));
    }


    /// <summary>
    /// Keeps only candidate creases whose two endpoints and midpoint, after SetElevation, each lie
    /// within GeomUtils.SMALL of some flattened input line.
    /// </summary>
    public IList<IHighlightElement> GetCreasesLyingOnLines(IList<Line> lines)
    {
        if (!_currentlyShowedEnvCreasesDict.Any())
            return new List<IHighlightElement>();
        var possibleCreases = GetPossibleCreases(lines);
        if (!possibleCreases.Any())
            return new List<IHighlightElement>();
        var flatCurves = lines
            .Select(GeomUtils.FlatCurve)
            .Where(x => x is not null);
        // Null results of FlatCurve are filtered out just above, so the null-forgiving operator
        // only silences the compiler.
        var flatCurvesList = flatCurves.ToList()!;
        var flatTree = _rectangleCreator.GetTree(flatCurvesList);
        return possibleCreases
            .Where(x => IsFlatLye(x, flatTree))
            .Cast<IHighlightElement>()
            .ToList();
    }


    public IList<EnvCrease> GetCreasesIntersectRectangle(Rectangle rectangle)
    {
        return _tree.Intersects(rectangle);
    }


    /// <summary>
    /// Keeps X and Y from the input rectangle but takes Z from the whole tree's bounds, so creases
    /// at any stored elevation can match. The result is empty when the tree has no bounds.
    /// </summary>
    public IList<EnvCrease> GetCreasesIntersectRectangleForgetElevation(Rectangle rectangle)
    {
        var extendedRetangle = ExtendElevations(rectangle, _tree.getBounds());
        if (extendedRetangle is null)
            return new List<EnvCrease>();
        return _tree.Intersects(extendedRetangle);
    }


    /// <summary>
    /// Querying with the tree's own bounds returns every indexed crease.
    /// </summary>
    public IList<EnvCrease> GetAllCreases()
    {
        var rectangle = _tree.getBounds();
        if (rectangle is null)
            return new List<EnvCrease>();
        return _tree.Contains(rectangle);
    }


    private bool IsFlatLye(EnvCrease envCrease, RTree<Curve> flatTree)
    {
        var curve = envCrease.Line;
        // Despite its name, the list holds three sample points: both ends and the midpoint.
        List<XYZ> four =
        [
            curve.GetEndPoint(0),
            curve.GetEndPoint(1),
            0.5 * (curve.GetEndPoint(0) + curve.GetEndPoint(1))
        ];
        var transformedFour = four.Select(s => GeomUtils.SetElevation(s)).ToList();
        bool result = transformedFour.All(x => LieOnAnyLine(x, flatTree));
        return result;
    }


    private bool LieOnAnyLine(XYZ point, RTree<Curve> flatTree)
    {
        // The point's rectangle narrows the flat curves to nearby ones before the exact projection
        // test.
        var rectangle = _rectangleCreator.GetRectangle(point);
        var results = flatTree.Intersects(rectangle);
        // A point counts as lying on a curve when its projection onto that curve is closer than
        // GeomUtils.SMALL.
        var result = results.Any(x => x.Project(point).XYZPoint.DistanceTo(point) < GeomUtils.SMALL);
        return result;
    }


    private IList<EnvCrease> GetPossibleCreases(IList<Line> lines)
    {
        if (!lines.Any())
            return new List<EnvCrease>();
        var flatCurves = lines
            .Select(GeomUtils.FlatCurve)
            .Where(x => x is not null);
        var flatCurvesList = flatCurves.ToList()!;
        // One rectangle covering all the flattened lines is used, so a crease near any of them
        // becomes a candidate.
        var rectangle = _rectangleCreator.GetRectangle(flatCurvesList);
        var extendedRetangle = ExtendElevations(rectangle, _tree.getBounds());
        if (extendedRetangle is null)
            return new List<EnvCrease>();
        return _tree.Intersects(extendedRetangle).ToList();
    }


    /// <summary>
    /// For example, an input of x 0..10, y 0..5 with tree bounds z 2..8 gives x 0..10, y 0..5, z
    /// 2..8.
    /// </summary>
    private Rectangle? ExtendElevations(Rectangle rectangle, Rectangle? rectangleForBounds)
    {
        if (rectangleForBounds is null)
            return null;
        var xMin = rectangle.get(0)!.Value.min;
        var xMax = rectangle.get(0)!.Value.max;
        var yMin = rectangle.get(1)!.Value.min;
        var yMax = rectangle.get(1)!.Value.max;

        var zMin = rectangleForBounds.get(2)!.Value.min;
        var zMax = rectangleForBounds.get(2)!.Value.max;
        return new Rectangle(xMin, yMin, xMax, yMax, zMin, zMax);
    }


    private Curve? GetCurveFromReference(Reference reference)
    {
        var element = _doc.GetElement(reference);
        var envCrease = _envCreaseMarkStorage.GetCrease(element);
        var curve = envCrease.Line;
        return curve;
    }


    private Dictionary<int, EnvCrease> GetEnvCreasesFromDocument()
    {
        var elements = GetElements();
        var coloredPoints = CreateCreasesFromElements(elements);

        // Assumes every crease from the storage has an id, and the lambda's Value would throw
        // otherwise.
        var dictionary = coloredPoints.ToDictionary(s => s.Id!.Value, s => s);
        return dictionary;
    }


    private IList<EnvCrease> CreateCreasesFromElements(IList<Element> elements)
    {
        var envCreases = elements.Select(CreateEnvCreaseFromElement);
        // Drops null results and creases reporting IsValid false.
        return envCreases.Where(s => s?.IsValid ?? false).ToList()!;
    }


    private EnvCrease? CreateEnvCreaseFromElement(Element element)
    {
        var envCrease = _envCreaseMarkStorage.GetCrease(element);
        return envCrease;
    }


    private IList<Element> GetElements()
    {
        // Only DirectShape elements that the mark storage reports as marked are read back as
        // creases.
        return new FilteredElementCollector(_doc)
            .OfClass(typeof(DirectShape))
            .Where(_envCreaseMarkStorage.IsMarked)
            .ToList();
    }
    /// <summary>
    /// For a crease already shown with a different line, the old object is kept and its line is
    /// replaced. It is removed from the tree before SetNewLine and re-added after it, so the tree
    /// key follows the new line's rectangle.
    /// </summary>
    private void CheckCurrentCreases(IList<EnvCrease> newCreases)
    {
        foreach (var envCrease in newCreases)
        {
            var id = envCrease.Id;
            if (id is null)
                continue;
            if (!_currentlyShowedEnvCreasesDict.ContainsKey(id.Value))
                continue;
            var currentEnvCrease = _currentlyShowedEnvCreasesDict[id.Value];
            if (currentEnvCrease.AreSame(envCrease))
                continue;
            _tree.Delete(currentEnvCrease.Rectangle, currentEnvCrease);
            currentEnvCrease.SetNewLine(envCrease.Line);
            _tree.Add(currentEnvCrease.Rectangle, currentEnvCrease);
        }
    }


    private void CreateNewEnvCreases(IList<EnvCrease> newCreases)
    {
        // Creases without an id, already shown, or reporting invalid are skipped. Only the rest
        // are shown and indexed.
        var envCreaseWithIds = newCreases
            .Where(x => x.Id.HasValue)
            .Where(x => !_currentlyShowedEnvCreasesDict.ContainsKey(x.Id!.Value))
            .Where(x => x.IsValid)
            .ToList();

        foreach (var envCrease in envCreaseWithIds)
        {
            envCrease.Show();
            AddToDictionaryAndTree(envCrease);
        }
    }
    private void AddToDictionaryAndTree(EnvCrease envCrease)
    {
        // The dictionary Add throws on a duplicate id. The ContainsKey filter in
        // CreateNewEnvCreases is what prevents that.
        _currentlyShowedEnvCreasesDict.Add(envCrease.Id!.Value, envCrease);
        _tree.Add(envCrease.Rectangle, envCrease);
    }


    private void DeleteOrphanedEnvCreases(IList<EnvCrease> newCreases)
    {
        // Shown creases whose id is absent from this set are treated as orphaned.
        var currentIds = newCreases
            .Where(x => x.Id.HasValue)
            .Select(s => s.Id!.Value)
            .ToHashSet();
        var creasesAsList = _currentlyShowedEnvCreasesDict
            .Where(x => !currentIds.Contains(x.Key))
            .Select(s => s.Value)
            .ToList();
        var idsAsList = creasesAsList
            .Select(s => s.GetMainElemId())
            .Where(IsValidId).ToList();
        // Only ids passing IsValidId go to Document.Delete, and the call is skipped when none
        // remain.
        if (idsAsList.Any())
            _doc.Delete(idsAsList);

        // Index entries are removed even for creases whose element id was filtered out above.
        foreach (var envCrease in creasesAsList)
        {
            if (!envCrease.Id.HasValue)
                continue;
            if (!_currentlyShowedEnvCreasesDict.ContainsKey(envCrease.Id.Value))
                continue;
            DeleteFromDictionaryAndTree(envCrease);
        }
    }
    private void DeleteFromDictionaryAndTree(EnvCrease envCrease)
    {
        _currentlyShowedEnvCreasesDict.Remove(envCrease.Id!.Value);
        _tree.Delete(envCrease.Rectangle, envCrease);
    }


    /// <summary>
    /// Rejects the invalid id constant, ids with no element in the document, and elements whose
    /// object is no longer valid.
    /// </summary>
    private bool IsValidId(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
            return false;
        var element = _doc.GetElement(elementId);
        if (element is null)
            return false;
        return element.IsValidObject;
    }
}
