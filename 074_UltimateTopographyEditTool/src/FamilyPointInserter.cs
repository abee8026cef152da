/*
 * Gets two points from a family instance that the user places. If no family symbol passes the
 * category filter, the family is first loaded from a path chosen by the running version number.
 * The user then places the symbol, and the placement points of the instance whose id
 * _familyLineProvider holds are read. A pair is kept only if its points are at least a fixed
 * distance apart; that instance is then deleted, and both points are returned at the first point's
 * height. Shared mode state in ServiceLocator decides whether any points are read at all.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using Common = UltimateTopographyEditTool.Common;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FamilyPointInserter : IFamilyInserter
{
    private readonly ILocalizer _pathFamilyProvider;
    private readonly IAppInitializer2 _familyLineProvider;
    private readonly ISelectionFilterFactory _categoryExtractor;
    private Document _document;
    private UIDocument _uiDocument;
    private UIApplication _app;

    public FamilyPointInserter(ILocalizer pathFamilyprovider, IAppInitializer2 familyLineProvider, ISelectionFilterFactory categoryExtractor)
    {
        _pathFamilyProvider = pathFamilyprovider;
        _familyLineProvider = familyLineProvider;
        _categoryExtractor = categoryExtractor;
    }

    /// <summary>
    /// Each failed step returns an empty list instead of throwing: a symbol still missing after
    /// loading, or a rejected point set.
    /// </summary>
    public IList<XYZ> InsertPoints(UIApplication app)
    {
        _document = app.ActiveUIDocument.Document;
        _uiDocument = app.ActiveUIDocument;
        _app = app;
        var familySymbol = LoadFamilyAndGetSymbol();
        if (familySymbol is null)
        {
            return new List<XYZ>();
        }
        
        InsertFamily(familySymbol);
        var points = GetFamilyInstancePoints();
        if (IsValidInstance(points))
        {
            return new List<XYZ>();
        }
        DeleteMarkers();
        return ChangeZ(points);
    }

    /// <summary>
    /// Returns true when the set must be rejected: when there are not exactly two points, or when
    /// the two points are closer than the fixed threshold.
    /// </summary>
    private bool IsValidInstance(IList<XYZ> points)
    {
        if (points.Count != 2)
        {
            return true;
        }

        return points[0].DistanceTo(points[1]) < 0.0036089238845144356;
    }

    /// <summary>
    /// Sets every point to the first point's Z; for example, (0,0,3) and (4,0,7) become (0,0,3) and
    /// (4,0,3). An empty list is returned unchanged because First would throw on it.
    /// </summary>
    private IList<XYZ> ChangeZ(IList<XYZ> points)
    {
        if (!points.Any())
        {
            return points;
        }

        var z = points.First().Z;
        return points.Select(x => new XYZ(x.X, x.Y, z)).ToList();
    }

    private FamilySymbol LoadFamilyAndGetSymbol()
    {
        // The symbol is looked up again after loading, so it can still be null if the loaded
        // family has no symbol that passes the filter.
        if (GetFamilySymbol() is null)
        {
            LoadFamilySymbol();
        }

        return GetFamilySymbol();
    }

    private void DeleteMarkers()
    {
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(Common.LocalizationString.InsertLineTransactionName);
            // A failed delete is ignored, and the transaction still commits.
            try
            {
                _document.Delete(_familyLineProvider.FamilyId);
            }
            catch (System.Exception)
            {
            }
            transaction.Commit();
        }
    }

    private IList<XYZ> GetFamilyInstancePoints()
    {
        // Points are read only when the shared ElevationMode is Line; in any other mode
        // InsertPoints ends up returning an empty list.
        if (!ServiceLocator.GetVersionHandler().ElevationMode.Equals(ElevationMode.Line))
        {
            return new List<XYZ>();
        }

        var id = _familyLineProvider.FamilyId;
        if (id.Equals(ElementId.InvalidElementId))
        {
            return new List<XYZ>();
        }
        
        var family = _document.GetElement(id) as FamilyInstance;
        return family?.GetFamilyPointPlacementReferences().Select(x => x.Location.Origin).ToList() ?? new List<XYZ>();
    }

    private FamilySymbol GetFamilySymbol()
    {
        var familySymbols = new FilteredElementCollector(_document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>();
        var symbol = familySymbols.FirstOrDefault(x => _categoryExtractor.SelectionFilter(x));
        return symbol;
    }

    /// <summary>
    /// PromptForFamilyInstancePlacement returns true on both of its paths, so the loop makes a
    /// single call.
    /// </summary>
    private void InsertFamily(FamilySymbol symbol)
    {
        while (!PromptForFamilyInstancePlacement(symbol)) ;
    }

    private bool PromptForFamilyInstancePlacement(FamilySymbol symbol)
    {
        try
        {
            // Shared state is switched before the prompt opens; the finally block sets
            // SelectionType back to Enabled whether the prompt returns or throws.
            ServiceLocator.GetVersionHandler().SelectionType = CacheStore.Null;
            ServiceLocator.GetVersionHandler().ElevationMode = ElevationMode.ThinCurve;
            _uiDocument.PromptForFamilyInstancePlacement(symbol, new PromptForFamilyInstancePlacementOptions { FaceBasedPlacementType = FaceBasedPlacementType.Default });
            return true;
        }
        catch (System.Exception)
        {
            // An exception from the prompt resets MiddleDistance and is then treated as a
            // completed placement.
            ServiceLocator.GetDistanceSettings().MiddleDistance = 0;
            return true;
        }
        finally
        {
            ServiceLocator.GetVersionHandler().SelectionType = CacheStore.Enabled;
        }
    }

    private void LoadFamilySymbol()
    {
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(Common.LocalizationString.InsertLineTransactionName);
            var path = _pathFamilyProvider.Localize(_app.Application.VersionNumber);
            _document.LoadFamily(path);
            transaction.Commit();
        }
    }
}
