/*
 * Supports a Revit topography editing tool with four independent classes. DryRunValidator tests
 * whether elements can be deleted by deleting them inside a transaction group that is then rolled
 * back. ToposolidGeometryFactory builds ToposolidSlabEditor instances with API availability flags.
 * DirectShapeIndex keeps crease-line DirectShapes both in a dictionary keyed by integer element id
 * and in an R-tree of bounding boxes, so it can sync them against incoming lists and find them
 * spatially. MainWindowPresenter creates, places and shows the main window, restoring its last
 * position when reopened in Restart mode.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Immutable holder for a single string fixed in the constructor.
/// </summary>
internal sealed class NameHolder
{
    private readonly string name;

    public NameHolder(string value)
    {
        name = value;
    }

    public string Name => name;
}

/// <summary>
/// Answers whether the elements could be deleted without keeping the deletion: the inner
/// transaction's commit status is the answer, and the outer group is then rolled back.
/// </summary>
internal sealed class DryRunValidator(IElementCopier elementCopier, IElementDeleter elementDeleter) : IElementValidator
{
    private readonly IElementCopier copier = elementCopier;
    private readonly IElementDeleter deleter = elementDeleter;
    private Document? document;

    public bool ValidateElements(Document doc, System.Collections.Generic.IList<ElementId> ids)
    {
        // An empty list counts as valid and opens no transaction at all.
        if (!ids.Any())
        {
            return true;
        }

        SetDocument(doc);
        var group = new TransactionGroup(doc);
        try
        {
            group.Start(StringResolver.Lookup2(-1193622724));
            var result = TryDelete(ids);
            // Rolling back the group also undoes the inner transaction that already committed, so
            // the deleted elements come back.
            group.RollBack();
            return result;
        }
        finally
        {
            group.Dispose();
        }
    }

    private bool TryDelete(System.Collections.Generic.IList<ElementId> ids)
    {
        // Relies on the document stored by SetDocument, so it must run after ValidateElements has
        // set it.
        var transaction = new Transaction(document!);
        try
        {
            transaction.Start(StringResolver.Lookup2(-1193622779));
            deleter.DeleteElements(document!, ids);
            var status = transaction.Commit();
            // Any status other than Committed, such as a rollback raised by failure handling,
            // yields false; exceptions from the deleter propagate.
            return status.Equals(TransactionStatus.Committed);
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private void SetDocument(Document doc)
    {
        document = doc;
    }
}

/// <summary>
/// Queries the availability service for each editor built; CreateSolidWithFlags takes the delete
/// flag from the caller but still queries plural point adding.
/// </summary>
internal sealed class ToposolidGeometryFactory(IApiAvailability apiAvailability) : ISolidFactory
{
    private readonly IApiAvailability availability = apiAvailability;

    public ITopographyElement CreateSolid(Document document, Toposolid toposolid, bool option)
    {
        var deleteAvailable = availability.IsDeleteThrowAPIAvailable();
        var pluralPointsAvailable = availability.IsPluralAddingPointsAvailable();
        return new ToposolidSlabEditor(document, toposolid, option, deleteAvailable, pluralPointsAvailable);
    }

    public ITopographyElement CreateSolidWithFlags(Document document, Toposolid toposolid, bool option, bool deleteAvailable)
    {
        var pluralPointsAvailable = availability.IsPluralAddingPointsAvailable();
        return new ToposolidSlabEditor(document, toposolid, option, deleteAvailable, pluralPointsAvailable);
    }
}

/// <summary>
/// Both items and tree must hold the same CreaseLine objects: every add, remove and endpoint change
/// below updates the dictionary and the R-tree together.
/// </summary>
internal sealed class DirectShapeIndex(IElementDataWriter elementDataWriter, ISpatialIndexer spatialIndexer) : ICurveIndex
{
    private readonly IElementDataWriter dataWriter = elementDataWriter;
    private readonly ISpatialIndexer indexer = spatialIndexer;
    private System.Collections.Generic.Dictionary<int, CreaseLine>? items;
    private Document? document;
    private RTree.RTree<CreaseLine>? tree;
    private System.Collections.Generic.IList<Curve>? curves;

    /// <summary>
    /// Starts with an empty index; existing DirectShapes are only loaded by ResetIndex. One of
    /// these two must run first, since the other members dereference items, tree and document.
    /// </summary>
    public void IndexDocument(Document doc)
    {
        document = doc;
        items = [];
        tree = new RTree.RTree<CreaseLine>();
    }

    /// <summary>
    /// Syncs the index to the given list. Example: index {1, 2}, lines with ids {2, 3}: item 1 is
    /// removed and its element deleted, item 3 is added, and item 2 is re-boxed if its endpoints
    /// moved. Lines without an Id are ignored by all three steps.
    /// </summary>
    public void UpdateItems(System.Collections.Generic.IList<CreaseLine> lines)
    {
        RemoveMissing(lines);
        AddNew(lines);
        UpdateChanged(lines);
    }

    public System.Collections.Generic.IList<Line> GetLines()
    {
        return items!.Select(static x => x.Value.GetSourceLine()).ToList();
    }

    /// <summary>
    /// An empty list makes every indexed item missing, so each one is removed and its still-valid
    /// element is deleted from the document.
    /// </summary>
    public void Clear()
    {
        UpdateItems([]);
    }

    /// <summary>
    /// Rebuilds both the dictionary and the R-tree from the DirectShapes currently in the document.
    /// </summary>
    public void ResetIndex()
    {
        items = LoadShapes();
        tree = new RTree.RTree<CreaseLine>();
        foreach (var item in items)
        {
            tree.Add(item.Value.GetBoundingBox(), item.Value);
        }
    }

    public System.Collections.Generic.IList<ElementId> GetElementIds()
    {
        return items!.Select(static x => new ElementId(x.Key)).ToList();
    }

    /// <summary>
    /// Finds the element's curve, boxes it, and among the R-tree hits picks the one whose Id equals
    /// the reference's integer id.
    /// </summary>
    public IEditCommand? GetItem(Reference reference)
    {
        var curve = GetCurve(reference);
        if (curve is null)
        {
            return null;
        }

        RTree.Rectangle bounds = indexer.CreateBounds(curve, null);
        return tree!.Intersects(bounds).FirstOrDefault(x => x.Id == reference.ElementId.IntegerValue);
    }

    /// <summary>
    /// Returns indexed lines lying wholly on the given lines in plan: candidates come from a box
    /// search, then each is checked point by point.
    /// </summary>
    public System.Collections.Generic.IList<IEditCommand> GetItems(System.Collections.Generic.IList<Line> lines)
    {
        if (!items!.Any())
        {
            return [];
        }

        var candidates = FindCandidates(lines);
        if (!candidates.Any())
        {
            return [];
        }

        var flatCurves = lines.Select<Line, Curve>(UltimateTopographyEditTool.Tools.GeomUtils.FlatCurve).Where(static x => x is not null)
            .ToList();
        var curveIndex = indexer.BuildCurveTree2(flatCurves, 0.001);
        return candidates.Where(x => IsCoveredBy(x, curveIndex)).Cast<IEditCommand>().ToList();
    }

    public System.Collections.Generic.IList<CreaseLine> QueryBounds(RTree.Rectangle bounds)
    {
        return tree!.Intersects(bounds);
    }

    /// <summary>
    /// Returns items whose boxes meet the given plan area over the tree's full height; the index
    /// itself is left unchanged.
    /// </summary>
    public System.Collections.Generic.IList<CreaseLine> RemoveInBounds(RTree.Rectangle bounds)
    {
        var searchBounds = WithFullHeight(bounds, tree!.getBounds());
        if (searchBounds is null)
        {
            return [];
        }

        return tree.Intersects(searchBounds);
    }

    /// <summary>
    /// Queries the items contained in the tree's own overall bounds.
    /// </summary>
    public System.Collections.Generic.IList<CreaseLine> GetAllItems()
    {
        var bounds = tree!.getBounds();
        return tree.Contains(bounds);
    }

    /// <summary>
    /// Stored separately from the index; GetCurves returns null until this is called.
    /// </summary>
    public void SetCurves(System.Collections.Generic.IList<Curve> value)
    {
        curves = value;
    }

    public System.Collections.Generic.IList<Curve>? GetCurves()
    {
        return curves;
    }

    /// <summary>
    /// Samples both endpoints and the midpoint, flattened. Example: a line from (0,0) to (10,0)
    /// tests (0,0), (10,0) and (5,0); a curve covering only 0 to 6 fails at (10,0).
    /// </summary>
    private bool IsCoveredBy(CreaseLine shape, RTree.RTree<Curve> curveIndex)
    {
        var line = shape.GetSourceLine();
        var points = new System.Collections.Generic.List<XYZ>
        {
            ((Curve)line).GetEndPoint(0), ((Curve)line).GetEndPoint(1), 0.5 * (((Curve)line).GetEndPoint(0) + ((Curve)line).GetEndPoint(1))
        }.Select(static x => UltimateTopographyEditTool.Tools.GeomUtils.FlatXYZ(x)).ToList();

        return points.All(x => IsOnCurves(x, curveIndex));
    }

    private bool IsOnCurves(XYZ point, RTree.RTree<Curve> curveIndex)
    {
        // A 0.001 box selects nearby curves cheaply; the 0.0001 distance test then decides, and
        // null entries count as not matching.
        var bounds = indexer.CreateBounds(point, 0.001);
        return curveIndex.Intersects(bounds).Any(x => x?.Distance(point) < 0.0001);
    }

    private System.Collections.Generic.IList<CreaseLine> FindCandidates(System.Collections.Generic.IList<Line> lines)
    {
        if (!lines.Any())
        {
            return [];
        }

        var flatCurves = lines.Select<Line, Curve>(UltimateTopographyEditTool.Tools.GeomUtils.FlatCurve).Where(static x => x is not null)
            .ToList();
        var bounds = indexer.CreateBounds(flatCurves);
        var searchBounds = WithFullHeight(bounds, tree!.getBounds());
        if (searchBounds is null)
        {
            return [];
        }

        return tree.Intersects(searchBounds).ToList();
    }

    /// <summary>
    /// Keeps x and y from the query but takes z from the whole tree, so matches ignore elevation;
    /// returns null when the tree reports no bounds.
    /// </summary>
    private RTree.Rectangle? WithFullHeight(RTree.Rectangle bounds, RTree.Rectangle? treeBounds)
    {
        if (treeBounds is null)
        {
            return null;
        }

        var xRange = bounds.get(0).Value;
        var yRange = bounds.get(1).Value;
        var zRange = treeBounds.get(2).Value;
        return new RTree.Rectangle(xRange.min, yRange.min, xRange.max, yRange.max, zRange.min, zRange.max);
    }

    private Curve GetCurve(Reference reference)
    {
        return dataWriter.__n2817c1ab501caba2b86c432e(document!.GetElement(reference)).GetSourceLine();
    }

    private System.Collections.Generic.Dictionary<int, CreaseLine> LoadShapes()
    {
        var elements = CollectDirectShapes();
        // Keys are the CreaseLine ids; two shapes with the same Id would make ToDictionary throw.
        return ToCreaseLines(elements).ToDictionary(static x => x.Id!.Value, static x => x);
    }

    private System.Collections.Generic.IList<CreaseLine> ToCreaseLines(System.Collections.Generic.IList<Element> elements)
    {
        return elements.Select(ToCreaseLine).Where(static x => x is not null).ToList();
    }

    private CreaseLine ToCreaseLine(Element element)
    {
        return dataWriter.__n2817c1ab501caba2b86c432e(element)!;
    }

    private System.Collections.Generic.IList<Element> CollectDirectShapes()
    {
        // Each DirectShape is converted once here to filter and again in ToCreaseLines.
        return new FilteredElementCollector(document).OfClass(typeof(DirectShape))
            .Where(x => dataWriter.__n2817c1ab501caba2b86c432e(x) is not null).ToList();
    }

    /// <summary>
    /// Only lines already indexed whose endpoints differ from the stored copy are touched.
    /// </summary>
    private void UpdateChanged(System.Collections.Generic.IList<CreaseLine> lines)
    {
        foreach (var line in lines)
        {
            if (!line.Id.HasValue)
            {
                continue;
            }

            var id = line.Id.Value;
            if (!items!.ContainsKey(id))
            {
                continue;
            }

            var existing = items[id];
            if (existing.HasSameEndpoints(line))
            {
                continue;
            }

            // The old box must be deleted before SetLine changes the line, because the R-tree
            // deletes by the box the entry was added under.
            tree!.Delete(existing.GetBoundingBox(), existing);
            existing.SetLine(line.GetSourceLine());
            tree.Add(existing.GetBoundingBox(), existing);
        }
    }

    private void AddNew(System.Collections.Generic.IList<CreaseLine> lines)
    {
        // ToList materialises the filter before the loop, since AddItem changes the items that
        // IsNew reads.
        foreach (var line in lines.Where(static x => x.Id.HasValue).Where(IsNew).Where(static x => x.GetSourceLine() is not null).ToList())
        {
            line.Commit2();
            AddItem(line);
        }
    }

    private void AddItem(CreaseLine line)
    {
        items!.Add(line.Id!.Value, line);
        tree!.Add(line.GetBoundingBox(), line);
    }

    private void RemoveMissing(System.Collections.Generic.IList<CreaseLine> lines)
    {
        var existingIds = lines.Where(static x => x.Id.HasValue)
            .Select(static x => x.Id!.Value).ToHashSet();
        var removed = items!.Where(x => !existingIds.Contains(x.Key)).Select(static x => x.Value).ToList();
        // Only ids that still resolve to valid elements are passed to Delete, so elements already
        // gone from the document are skipped.
        var elementIds = removed.Select(static x => new ElementId(x.Id!.Value)).Where(IsExistingElement).ToList();
        if (!CollectionHelper.IsNullOrEmpty(elementIds))
        {
            document!.Delete(elementIds);
        }

        foreach (var line in removed)
        {
            // Rechecked so an item already dropped from the dictionary is not removed twice.
            if (line.Id.HasValue && items.ContainsKey(line.Id.Value))
            {
                RemoveItem(line);
            }
        }
    }

    private void RemoveItem(CreaseLine line)
    {
        items!.Remove(line.Id!.Value);
        tree!.Delete(line.GetBoundingBox(), line);
    }

    private bool IsExistingElement(ElementId id)
    {
        // False for InvalidElementId, for ids with no element, and for elements no longer valid.
        return !id.Equals(ElementId.InvalidElementId) && document!.GetElement(id)?.IsValidObject == true;
    }

    private bool IsNew(CreaseLine line)
    {
        return !items!.ContainsKey(line.Id!.Value);
    }
}

/// <summary>
/// Builds a new MainWindow on each ExecuteCommand, owned by Revit and placed by the context's mode:
/// Ini uses the location provider and creates a new view model, Restart reuses the previous view
/// model and the position saved by Undo.
/// </summary>
internal sealed class MainWindowPresenter(IToolViewController viewController, UltimateTopographyEditTool.Entities.WindowLocationProviderNS.IWindowLocationProvider windowLocationProvider, IToolContext toolContext) : IToolCommandHandler2
{
    private readonly IToolViewController controller = viewController;
    private UltimateTopographyEditTool.Entities.WindowLocationProviderNS.IWindowLocationProvider locationProvider = windowLocationProvider;
    private readonly IToolContext context = toolContext;
    private UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View.MainWindow? window;
    /// <summary>
    /// Left and Top saved by Undo and reapplied by RestorePosition.
    /// </summary>
    private (double, double) lastPosition;
    private MainViewModel? viewModel;

    public void ExecuteCommand(UIApplication application)
    {
        window = new UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View.MainWindow();
        SetOwner(window, application);
        PlaceWindow(window, application);
        viewModel = ReferenceMatchMode.Ini.Equals(context.__n2a479b471759d092a54c01ab()) ? new MainViewModel(application.ActiveUIDocument) : viewModel;
        // The view model's refresh action closes this window.
        viewModel!.AddRefreshAction(CloseWindow);
        controller.SetView(viewModel);
        window.DataContext = viewModel;
        window.Show();
        ServiceContainer.GetActiveUIDocument().__nc95246dedb1b720b1e8769d7(true);
    }

    public void RefreshPosition()
    {
        window!.Left = window.Left;
        window.Top = window.Top;
    }

    public void ActivateWindow()
    {
        window?.Activate();
    }

    /// <summary>
    /// The position is captured before closing so a later Restart run reopens at the same spot.
    /// </summary>
    public void Undo()
    {
        lastPosition = new ValueTuple<double, double>(window!.Left, window.Top);
        window?.Close();
    }

    public nint GetWindowHandle()
    {
        return new System.Windows.Interop.WindowInteropHelper(window).Handle;
    }

    public System.Drawing.Point GetWindowPosition()
    {
        // Left and Top are doubles and are truncated toward zero by the int casts.
        return new System.Drawing.Point((int)window!.Left, (int)window.Top);
    }

    private void SetOwner(UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View.MainWindow mainWindow, UIApplication application)
    {
        locationProvider.SetRevitAsFather(mainWindow, application);
    }

    private void PlaceWindow(UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View.MainWindow mainWindow, UIApplication application)
    {
        switch (context.__n2a479b471759d092a54c01ab())
        {
            case ReferenceMatchMode.Ini:
                PlaceAtDefaultLocation(mainWindow, application);
                return;
            case ReferenceMatchMode.Restart:
                RestorePosition(mainWindow);
                return;
            default:
                // Any mode other than Ini or Restart is rejected.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void RestorePosition(UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View.MainWindow mainWindow)
    {
        // Manual startup location makes WPF honour the Left and Top set next instead of choosing
        // its own position.
        mainWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
        mainWindow.Left = lastPosition.Item1;
        mainWindow.Top = lastPosition.Item2;
    }

    private void PlaceAtDefaultLocation(UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View.MainWindow mainWindow, UIApplication application)
    {
        var location = locationProvider.GetLocationPoint(application);
        mainWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
        mainWindow.Left = location.X;
        mainWindow.Top = location.Y;
    }

    private void CloseWindow()
    {
        window!.Close();
    }
}
