/*
 * Manages the document's colour-analysis materials. On Init it indexes by name every material that
 * carries an extensible-storage record. It then hands out one material per distinct combination of
 * analysis element, analysis type, range bounds and colour, creating the material on its first
 * request. A created material gets a solid fill in the range colour, range parameters, and the
 * owning element's unique id in storage. Other calls delete indexed materials no longer used by
 * filtered direct shapes, give in-use materials an appearance asset in their pattern colour, and
 * find materials linked to an analysis element. Init must run first; Dispose drops the index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using ColorAnalyseCommonSchemas;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Entities.ParametersManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SelectionFiltersNS;
using ColorAnalyseCommonSchemas.Misc;

internal sealed class MaterialsManager : IMaterialsManager
{
    private readonly IElementFilterProvider _extensibleStorageUtilities;
    private readonly IParametersManager _parametersManager;
    private readonly IElementFilterFactory _filtersProvider;

    /// <summary>
    /// Name-keyed index of stored and created materials; GetBimAnalysisMaterial finds existing
    /// materials only through names built the same way.
    /// </summary>
    private Dictionary<string, Material> _materialsDictionary;
    private Document _doc;
    /// <summary>
    /// Id of the first solid fill pattern, or InvalidElementId when the document has none, in which
    /// case new materials keep their default pattern ids.
    /// </summary>
    private ElementId _defaultPattern;

    public MaterialsManager(IElementFilterProvider extensibleStorageUtilities, IParametersManager parametersManager, IElementFilterFactory filtersProvider)
    {
        _extensibleStorageUtilities = extensibleStorageUtilities;
        _parametersManager = parametersManager;
        _filtersProvider = filtersProvider;
    }

    public void Init(Document doc)
    {
        _doc = doc;
        var materials = GetMaterials();
        _materialsDictionary = materials.ToDictionary(m => m.Name, m => m);
        _defaultPattern = GetDefaultPattern();
    }

    private ElementId GetDefaultPattern()
    {
        var patternFilter = new FilteredElementCollector(_doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>()
            .FirstOrDefault(p => p.GetFillPattern().IsSolidFill);
        if (patternFilter != null)
        {
            return patternFilter.Id;
        }
        return ElementId.InvalidElementId;
    }

    private IList<Material> GetMaterials()
    {
        var coll = new FilteredElementCollector(_doc).OfClass(typeof(Material));
        var materials = coll.OfType<Material>().Where(IsMaterialWithStorage).ToList();
        return materials;
    }

    public ElementId GetBimAnalysisMaterial(EnvRangeElementNew rangeElement, AnalysType legendAnalysType,
        ElementId colorAnalysisElementId)
    {
        // The name encodes the whole request, so equal requests map to the same entry and a
        // material is created only once per key.
        var materialName = GetMaterialName(_doc,legendAnalysType, rangeElement, colorAnalysisElementId);
        if (!_materialsDictionary.ContainsKey(materialName))
        {
            // Material.Create needs an open transaction on the document, which the caller must
            // provide.
            var mat = CreateAnalysisMaterial(_doc, rangeElement, materialName, legendAnalysType,
                _doc.GetElement(colorAnalysisElementId).UniqueId);
            _materialsDictionary.Add(materialName, mat);
        }

        return _materialsDictionary[materialName].Id;
    }

    private Material CreateAnalysisMaterial(Document doc, EnvRangeElementNew rangeElement, string id, AnalysType analysType
    , string elementUniqueId)
    {
        var material = doc.GetElement(Material.Create(doc, id)) as Material;
        var color = rangeElement.GetColor();
        material.SurfaceBackgroundPatternColor = color;
        material.SurfaceForegroundPatternColor = color;
        if (!_defaultPattern.Equals(ElementId.InvalidElementId))
        {
            material.SurfaceBackgroundPatternId = _defaultPattern;
            material.SurfaceForegroundPatternId = _defaultPattern;
        }

        var rangeString = rangeElement.GetStringRange(doc,analysType);
        // Parameter values in order: the range text, an empty string, then the range index.
        _parametersManager.SetParametersToMaterial(material, new List<string>
        {
            rangeString,
            string.Empty,
            rangeElement.GetIndex().ToString()
        }, analysType);
        // Stores the analysis element's unique id on the material; IsMaterialOfProgramm later
        // reads it back to check that the element still exists.
        _extensibleStorageUtilities.SetElementValue(material, elementUniqueId);

        return material;
    }

    private string GetMaterialName(Document document, AnalysType analysTypeAnalysType, EnvRangeElementNew rangeElementNew, ElementId colorAnalysisElementId)
    {
        var color = rangeElementNew.GetColor();
        var strings = new List<string>
        {
            colorAnalysisElementId.ToString(),
            analysTypeAnalysType.ToString(),
            rangeElementNew.GetStartValueToMaterialName(document, analysTypeAnalysType),
            rangeElementNew.GetEndValueToMaterialName(document, analysTypeAnalysType),
            color.Red.ToString(),
            color.Green.ToString(),
            color.Blue.ToString()
        };

        // Parts are element id, type, start, end, and then red, green and blue, joined by the
        // delimiter; colons then become slashes and the Forbidden constant is replaced by
        // Substitute.
        return string.Join(Constants.Initializer.DefaultFillSchemaNameDelimiter, strings).Replace(':', '/')
            .Replace(Constants.ElementsConstants.Forbidden, Constants.ElementsConstants.Substitute);
    }

    public void Dispose()
    {
        _materialsDictionary = null;
    }

    public void DeleteUnusedMaterials()
    {
        var filter = _filtersProvider.CreateFilter();
        // Gathers the material id of every face of every solid in the direct shapes that pass the
        // filter; this is the set of materials still in use.
        var usedMaterialIds = new FilteredElementCollector(_doc).OfClass(typeof(DirectShape)).WherePasses(filter)
            .Cast<DirectShape>().SelectMany(ds => ds.get_Geometry(new Options()).OfType<Solid>())
            .SelectMany(s => s.Faces.OfType<Face>().Select(f => f.MaterialElementId))
            .Distinct().ToList();

        // Only indexed materials are candidates, so materials outside the index are never deleted
        // here.
        var idsToDelete = _materialsDictionary.Select(m => m.Value).Where(m => !usedMaterialIds.Contains(m.Id))
            .Select(m => m.Id).ToList();
        if (idsToDelete.AnyGoodElement())
        {
            _doc.Delete(idsToDelete);
            // The index is pruned after deletion so that a later request recreates the material
            // instead of returning a deleted id.
            foreach (var key in _materialsDictionary.Where(m => idsToDelete.Contains(m.Value.Id)).Select(m => m.Key).ToList())
            {
                _materialsDictionary.Remove(key);
            }
        }
    }

    private bool IsMaterialOfProgramm(Material arg)
    {
        // Resolves the stored unique id; a material whose analysis element is gone or invalid
        // fails the check.
        var uniqId = _extensibleStorageUtilities.ReadValue(arg);
        return IsActualElement(_doc.GetElement(uniqId));
    }

    private bool IsActualElement(Element el)
    {
        return el != null && el.IsValidObject;
    }

    public void SetMaterialsAppearanceColorToMaterialsInUse()
    {
        // Skips materials that were deleted or whose owning element no longer exists, then copies
        // each remaining material's surface foreground colour into a new appearance.
        var materials = _materialsDictionary.Select(m => m.Value).Where(IsActualElement).Where(IsMaterialOfProgramm)
            .ToList();
        foreach (var material in materials)
        {
            var color = material.SurfaceForegroundPatternColor;
            SetAppearanceColor(material, color);
        }
    }

    public IList<Element> GetConnectedMaterials(Element analysElement)
    {
        // Scans the analysis element's document directly instead of the index.
        var materials = new FilteredElementCollector(analysElement.Document).OfClass(typeof(Material))
            .Where(m => _extensibleStorageUtilities.HasStorage(m))
            .Where(m => _extensibleStorageUtilities.IsConnectedAnalysColorSlopeIncludedInExtensibleStorage(m, analysElement.UniqueId))
            .ToList();
        return materials;
    }

    private void SetAppearanceColor(Material m, Color color)
    {
        var doc = m.Document;
        // Uses the application's appearance asset named "Generic" as the template; each call
        // creates a new asset element, named so it differs from every asset already in the
        // document.
        var template = doc.Application.GetAssets(AssetType.Appearance).FirstOrDefault(a => a.Name == "Generic");
        var existedAssets = new FilteredElementCollector(doc).OfClass(typeof(AppearanceAssetElement))
            .Cast<AppearanceAssetElement>().Select(a => a.Name).ToList();
        var newName = GetUniqueName("AppearanceName", existedAssets);
        var apElement = AppearanceAssetElement.Create(doc, newName, template);
        var editScope = new AppearanceAssetEditScope(apElement.Document);

        // The finally disposes the edit scope even if an edit step throws; in that case the
        // exception propagates and the material is not repointed.
        try
        {
            var apl = editScope.Start(apElement.Id);
            // The diffuse property is given the colour, and the asset connected to it has its
            // bitmap path emptied.
            var diff = apl.FindByName(Generic.GenericDiffuse) as AssetPropertyDoubleArray4d;
            var connectedElement =
                diff.GetSingleConnectedAsset();
            diff.SetValueAsColor(color);
            ((AssetPropertyString) connectedElement.FindByName(UnifiedBitmap.UnifiedbitmapBitmap)).Value =
                string.Empty; // it`s cleaning the image
            editScope.Commit(true);
        }
        finally
        {
            editScope.Dispose();
        }

        m.AppearanceAssetId = apElement.Id;
    }

    private string GetUniqueName(string startName, List<string> existedAssets)
    {
        if (existedAssets.Any(a => a == startName))
        {
            // Example: with "AppearanceName" and "AppearanceName0" taken, n=0 is rejected and n=1
            // is free, giving "AppearanceName1".
            var next = Enumerable.Range(0, Int32.MaxValue).FirstOrDefault(n => !existedAssets.Any(a => a == startName + n));
            return startName + next;
        }

        return startName;
    }

    private bool IsMaterialWithStorage(Material material)
    {
        return _extensibleStorageUtilities.HasStorage(material);
    }

    public IList<Material> GetMaterialsConnectedToColorAnalysElement(string elementUniqueId)
    {
        // Searches only the index, meaning the materials found at Init plus those created since.
        var materials = _materialsDictionary.Select(k => k.Value).Where(m =>
            _extensibleStorageUtilities.IsConnectedAnalysColorSlopeIncludedInExtensibleStorage(m, elementUniqueId))
            .ToList();
        return materials;
    }
}
