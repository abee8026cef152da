/*
 * Keeps the set of crease elements shown in the document in step with a fresh list of creases,
 * holding each shown EnvCrease both in a dictionary keyed by its integer id and in an R-tree keyed
 * by its rectangle, so lookups by id, by area or by line coverage are quick. Init binds the
 * document and creates empty containers and must run before anything else; ResetFromDocument
 * rebuilds both containers from marked DirectShape elements. RebaseCreases deletes creases missing
 * from the new list, moves those whose line changed, then shows and adds the new ones, keeping
 * dictionary and tree holding the same objects.
 */
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;

internal class CreaseManager : ICreaseManager
{
    private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;

    private readonly IRectangleCreator _rectangleCreator;
    /// <summary>
    /// Maps Id.Value to the same EnvCrease instance that is stored in the tree.
    /// </summary>
    private Dictionary<int, EnvCrease> _currentlyShowedEnvCreasesDict;
    private Document _doc;
    /// <summary>
    /// Entries are found by the rectangle they were added with, so a crease must be deleted under
    /// its old rectangle before its line changes.
    /// </summary>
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
    /// Order matters: CheckCurrentCreases only touches ids already in the dictionary and
    /// CreateNewEnvCreases only adds ids not in it, so a crease is either updated or added, never
    /// both.
    /// </summary>
    public void RebaseCreases(IList<EnvCrease> newCreases)
    {
        DeleteOrphanedEnvCreases(newCreases);
        CheckCurrentCreases(newCreases);
        CreateNewEnvCreases(newCreases);
    }

    public IList<Line> GetCreasesAsLines()
    {
        return _currentlyShowedEnvCreasesDict.Select(s => s.Value.Line).ToList();
    }

    public void ClearAll()
    {
        // An empty list makes every shown crease orphaned, so their elements are deleted from the
        // document and both containers are emptied.
        RebaseCreases(new List<EnvCrease>());
    }

    public void ResetFromDocument()
    {
        // ToDictionary throws if two valid elements yield the same id.
        _currentlyShowedEnvCreasesDict = GetEnvCreasesFromDocument();

        _tree = new RTree<EnvCrease>();
        foreach (var pair in _currentlyShowedEnvCreasesDict)
        {
            var crease = pair.Value;
            _tree.Add(crease.Rectangle, crease);
        }
    }

    public void UpdatePreviewCreases()
    {
        var topoManager = IoCContainer.ResolveMain<ITopoManager>();
        var newCreases = topoManager.GetEnvCreases();
        RebaseCreases(newCreases);
    }

    public IList<ElementId> GetShowedCreasesIds()
    {
        var creaseIds = _currentlyShowedEnvCreasesDict.Select(s => s.Value.GetMainElemId()).ToList();
        return creaseIds;
    }

    /// <summary>
    /// Resolves the reference to its crease line, searches the tree with that line's rectangle, and
    /// keeps only the candidate whose element id matches the reference.
    /// </summary>
    public IHighlightElement GetCreaseFromReference(Reference reference)
    {
        var curve = GetCurveFromReference(reference);
        if (curve is null) return null;

        var rectangle = _rectangleCreator.GetRectangle(curve);
        // Rectangles of neighbouring creases can overlap, so the id check picks the right one
        // among the hits.
        return _tree.Intersects(rectangle).FirstOrDefault(x => x.GetMainElemId().Equals(reference.ElementId));
    }

    /// <summary>
    /// Coarse step finds creases whose XY area overlaps the lines at any elevation; fine step keeps
    /// only those lying on a flattened line.
    /// </summary>
    public IList<IHighlightElement> GetCreasesLyingOnLines(IList<Line> lines)
    {
        if (!_currentlyShowedEnvCreasesDict.Any()) return new List<IHighlightElement>();

        var possibleCreases = GetPossibleCreases(lines);
        if (!possibleCreases.Any()) return new List<IHighlightElement>();

        var flatLines = lines.Select(GeomUtils.FlatCurve).Where(x => x != null).ToList();
        var flatTree = _rectangleCreator.GetTree(flatLines, 0.1);

        return possibleCreases.Where(x => IsFlatLye(x, flatTree)).Cast<IHighlightElement>().ToList();
    }

    public IList<EnvCrease> GetCreasesIntersectRectangle(Rectangle rectangle)
    {
        var creases = _tree.Intersects(rectangle);
        return creases;
    }

    /// <summary>
    /// Uses the rectangle's X and Y with the Z range of the whole tree, so elevation is ignored;
    /// when the tree gives no bounds the result is empty.
    /// </summary>
    public IList<EnvCrease> GetCreasesIntersectRectangleForgetElevation(Rectangle rectangle)
    {
        var extendedRectangle = ExtendElevations(rectangle, _tree.getBounds());
        if (extendedRectangle is null) return new List<EnvCrease>();

        var creases = _tree.Intersects(extendedRectangle);
        return creases;
    }

    public IList<EnvCrease> GetAllCreases()
    {
        // Querying for entries contained in the tree's own bounds returns every stored crease.
        var bounds = _tree.getBounds();
        return _tree.Contains(bounds);
    }

    /// <summary>
    /// Samples both endpoints and the midpoint, dropped to elevation 0; all three must be within
    /// 0.1 of some flattened line, e.g. a crease from (0,0,5) to (10,0,7) tests (0,0,0), (10,0,0)
    /// and (5,0,0).
    /// </summary>
    private bool IsFlatLye(EnvCrease envCrease, RTree<Curve> flatTree)
    {
        var curve = envCrease.Line;
        var points = new List<XYZ>
        {
            curve.GetEndPoint(0),
            curve.GetEndPoint(1),
            0.5 * (curve.GetEndPoint(0) + curve.GetEndPoint(1))
        };
        return points.Select(s => GeomUtils.SetElevation(s, 0)).All(x => LieOnAnyLine(x, flatTree));
    }

    private bool LieOnAnyLine(XYZ point, RTree<Curve> flatTree)
    {
        var rectangle = _rectangleCreator.GetRectangle(point, 0.1);
        // The tree query narrows candidates by a box around the point; projecting onto each
        // candidate curve gives the exact distance.
        return flatTree.Intersects(rectangle).Any(x => x.Project(point).XYZPoint.DistanceTo(point) < 0.1);
    }

    private IList<EnvCrease> GetPossibleCreases(IList<Line> lines)
    {
        if (!lines.Any()) return new List<EnvCrease>();

        var flatLines = lines.Select(GeomUtils.FlatCurve).Where(x => x != null).ToList();
        var lineRectangle = _rectangleCreator.GetRectangle(flatLines);
        var extendedRectangle = ExtendElevations(lineRectangle, _tree.getBounds());
        if (extendedRectangle is null) return new List<EnvCrease>();

        var creases = _tree.Intersects(extendedRectangle).ToList();
        return creases;
    }

    /// <summary>
    /// Returns null when there are no bounds to take the Z range from.
    /// </summary>
    private Rectangle ExtendElevations(Rectangle rectangle, Rectangle rectangleForBounds)
    {
        if (rectangleForBounds is null) return null;

        var minX = rectangle.get(0).Value.min;
        var maxX = rectangle.get(0).Value.max;
        var minY = rectangle.get(1).Value.min;
        var maxY = rectangle.get(1).Value.max;

        var minZ = rectangleForBounds.get(2).Value.min;
        var maxZ = rectangleForBounds.get(2).Value.max;

        var extendedRectangle = new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
        return extendedRectangle;
    }

    private Curve GetCurveFromReference(Reference reference)
    {
        var curve = _envCreaseMarkStorage.GetCrease(_doc.GetElement(reference)).Line;
        return curve;
    }

    private Dictionary<int, EnvCrease> GetEnvCreasesFromDocument()
    {
        var creaseElements = GetElements();
        var envCreases = CreateCreasesFromElements(creaseElements);

        var dictionary = envCreases.ToDictionary(s => s.Id.Value, s => s);

        return dictionary;
    }

    private IList<EnvCrease> CreateCreasesFromElements(IList<Element> elements)
    {
        // Elements the storage cannot turn into a valid crease are dropped.
        var creases = elements.Select(CreateEnvCreaseFromElement).Where(x => x?.IsValid == true).ToList();
        return creases;
    }

    private EnvCrease CreateEnvCreaseFromElement(Element element)
    {
        var envCrease = _envCreaseMarkStorage.GetCrease(element);
        return envCrease;
    }

    private IList<Element> GetElements()
    {
        var elements = new FilteredElementCollector(_doc)
            .OfClass(typeof(DirectShape))
            .Where(_envCreaseMarkStorage.IsMarked).ToList();

        return elements;
    }

    private void CheckCurrentCreases(IList<EnvCrease> newCreases)
    {
        var idInt = default(int);
        foreach (var envCrease in newCreases)
        {
            var id = envCrease.Id;
            // Creases without an id cannot be matched against the dictionary.
            if (id is null) continue;

            if (!_currentlyShowedEnvCreasesDict.ContainsKey(idInt = id.Value))
                continue;

            var env = _currentlyShowedEnvCreasesDict[idInt];
            // The tree entry is removed under the old rectangle, the line is replaced, then it is
            // reinserted under the new rectangle; the dictionary needs no change since it holds
            // the same object.
            if (!env.AreSame(envCrease))
            {
                _tree.Delete(env.Rectangle, env);
                env.SetNewLine(envCrease.Line);
                _tree.Add(env.Rectangle, env);
            }
        }
    }

    private void CreateNewEnvCreases(IList<EnvCrease> newCreases)
    {
        // Keeps only creases with an id that is not yet shown.
        var creasesFromPreview = newCreases
            .Where(x => x.Id.HasValue)
            .Where(x => !_currentlyShowedEnvCreasesDict.ContainsKey(x.Id.Value)).ToList();

        var pairsToAdd = creasesFromPreview.Where(x => x.IsValid).ToList();

        foreach (var envCrease in pairsToAdd)
        {
            // Shown before being registered, so the containers list only creases already
            // displayed.
            envCrease.Show();
            AddToDictionaryAndTree(envCrease);
        }
    }

    private void AddToDictionaryAndTree(EnvCrease envCrease)
    {
        _currentlyShowedEnvCreasesDict.Add(envCrease.Id.Value, envCrease);
        _tree.Add(envCrease.Rectangle, envCrease);
    }

    private void DeleteOrphanedEnvCreases(IList<EnvCrease> newCreases)
    {
        // Any shown crease whose id is absent from this set is orphaned.
        var currentIds = newCreases.Where(x => x.Id.HasValue).Select(s => s.Id.Value).ToHashSet();
        var orphanedPairs = _currentlyShowedEnvCreasesDict.Where(x => !currentIds.Contains(x.Key)).Select(s => s.Value).ToList();

        // Only ids that still resolve to valid elements are deleted from the document; orphans
        // whose elements are already gone are still removed from the containers below.
        var orphanedIds = orphanedPairs.Select(x => x.GetMainElemId()).Where(IsValidId).ToList();
        if (orphanedIds.Any())
            _doc.Delete(orphanedIds);

        foreach (var envCrease in orphanedPairs)
        {
            if (!envCrease.Id.HasValue) continue;
            // Guards against removing an entry that is no longer in the dictionary.
            if (!_currentlyShowedEnvCreasesDict.ContainsKey(envCrease.Id.Value)) continue;
            DeleteFromDictionaryAndTree(envCrease);
        }
    }

    private void DeleteFromDictionaryAndTree(EnvCrease envCrease)
    {
        _currentlyShowedEnvCreasesDict.Remove(envCrease.Id.Value);
        _tree.Delete(envCrease.Rectangle, envCrease);
    }

    /// <summary>
    /// False for InvalidElementId, for an id with no element, and for an element that is no longer
    /// a valid object.
    /// </summary>
    private bool IsValidId(ElementId elementId)
    {
        if (!elementId.Equals(ElementId.InvalidElementId))
        {
            var element = _doc.GetElement(elementId);
            if (element is null)
                return false;

            return element.IsValidObject;
        }

        return false;
    }
}
