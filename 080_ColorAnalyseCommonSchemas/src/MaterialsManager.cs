/*
 * Caches the document's materials by name, and creates, recolors and deletes analysis materials
 * through that cache. Init must run before any other member: it stores the document, fills the
 * dictionary from GetAllMaterials and looks up a fill pattern id. GetOrCreateMaterialId adds new
 * materials under a computed key. DeleteUnusedMaterials removes cached materials that no face of a
 * filtered DirectShape uses. Dispose drops the cache.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Entities.ParametersManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.Misc.ExstensionsNS;

internal sealed partial class MaterialsManager : IMaterialsManager
{
    private readonly IElementFilterProvider _materialsManagerRepository;
    private readonly IParametersManager _parametersManager;
    private readonly IElementFilterSource _esFilter;
    /// <summary>
    /// Material cache keyed by name. It is null before Init and after Dispose.
    /// </summary>
    private Dictionary<string, Material> _dict3;
    private Document _doc;
    private ElementId _fillPatternId;

    public MaterialsManager(IElementFilterProvider materialsManagerRepository, IParametersManager parametersManager, IElementFilterSource esFilter)
    {
        _materialsManagerRepository = materialsManagerRepository;
        _parametersManager = parametersManager;
        _esFilter = esFilter;
    }

    public void Init(Document doc)
    {
        _doc = doc;
        var mArr = GetAllMaterials();

        // ToDictionary throws ArgumentException if two materials share a name.
        _dict3 = mArr.ToDictionary(mat => mat.Name, mat => mat);
        _fillPatternId = GetFillPatternElementId();
    }
    public ElementId GetOrCreateMaterialId(EnvRangeElementNew envRangeElement, AnalysType analsType, ElementId connectedElementId)
    {
        // The key is built from the document, analysis type, range element and connected element.
        // A key already in the cache reuses its material, so each distinct key creates at most one
        // material.
        var key = GetKeyStr(_doc, analsType, envRangeElement, connectedElementId);
        if (!_dict3.ContainsKey(key))
        {
            // The connected element must exist in the document, because its UniqueId is read
            // straight from GetElement's result.
            var mat = GetNewMaterial(_doc, envRangeElement, key, analsType, _doc.GetElement(connectedElementId).UniqueId);
            _dict3.Add(key, mat);

        }
        return _dict3[key].Id;


    }

    public void Dispose()
    {
        _dict3 = null;
    }

    public void DeleteUnusedMaterials()
    {
        // Gathers the distinct material ids on every face of every solid in DirectShapes that pass
        // the extensible storage filter.
        var es = _esFilter.GetFilter();
        var shapes = new FilteredElementCollector(_doc)
            .OfClass(typeof(DirectShape))
            .WherePasses(es)
            .Cast<DirectShape>()
            .SelectMany(x => x.GetShapes().Cast<Solid>())
            .SelectMany(x => x.Faces.Cast<Face>().Select(y => y.MaterialElementId)).Distinct().ToList();
        // Only materials held in the cache are considered, so materials outside the cache are
        // never deleted here.
        var matsUnused = _dict3.Select(x => x.Value).Where(x => !shapes.Contains(x.Id)).Select(x => x.Id).ToList();
        // Delete is skipped when every cached material is still in use.
        if (matsUnused.Any())
        {
            _doc.Delete(matsUnused);
        }
    }

    public void SetMaterialsAppearanceColorToMaterialsInUse()
    {
        // Only materials with a valid appearance asset that also pass IsInUse get recolored.
        // ToList materializes that selection before any asset is changed.
        foreach (var item in _dict3.Select(x => x.Value).Where(x => x.HasValidAppearanceAssetId()).Where(IsInUse()).ToList())
        {
            // The appearance asset color is set to the material's surface foreground pattern
            // color.
            SetAppearanceAssetColor(item, item.SurfaceForegroundPatternColor);
        }
    }

    public IList<Element> GetConnectedMaterials(Element elem)
    {
        // Scans every Material in the element's own document rather than the cache, keeping those
        // tied to the element that also pass the usage filter.
        return new FilteredElementCollector(elem.Document)
            .OfClass(typeof(Material))
            .Where(x => x.CheckIfElementMaterial(elem))
            .Where(IsMaterialUsedFitlter())
            .ToList();
    }
    public IList<Material> GetMaterialsConnectedToColorAnalysElement(string colorAnalyseElementUniqueTd)
    {
        // Filters only cached materials, so a material created after Init outside
        // GetOrCreateMaterialId is not found.
        return _dict3
            .Select(x => x.Value)
            .Where(IsMaerialCa(colorAnalyseElementUniqueTd))
            .ToList();
    }
}
