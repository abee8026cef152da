/*
 * Reacts to changes of topography surfaces by moving the elements each surface hosts onto a filled
 * region type that matches the surface's material. For every modified surface it resolves a
 * material through a fallback chain and compares it with the material id stored on the surface.
 * Only when the two differ does it retype the hosted elements and store the new id. The filled
 * region type is found by name or by a stored link, or is duplicated and configured from the
 * material. The helpers share the document and an alert flag through fields during one Execute
 * call.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using FilledRegionMy.Common;
using static FilledRegionMy.Common.Data;
using Element = Autodesk.Revit.DB.Element;

internal sealed class TopoMaterialChangeUpdater : IUpdater
{
    private readonly UpdaterId _updaterId;
    private Document _document;
    private bool _filledRegionTypeWithDifferentMaterialExist;

    public TopoMaterialChangeUpdater(AddInId addInId)
    {
        _updaterId = new UpdaterId(addInId, new Guid(TopoMaterialChangeUpdaterGuid));
    }

    public void Execute(UpdaterData data)
    {
        try
        {
            // Skipped during synchronization with central and for documents the guard reports as
            // disabled.
            if(SyncState.IsSynchronizing) return;
            var document = data.GetDocument();
            if(DocumentGuard.IsDocumentDisabled(document)) return;
            
            try
            {
                _document = document;
                var changedElementIds = data.GetModifiedElementIds().ToList();
                if(!CollectionHelpers.Exists(changedElementIds)) return;
                
                // Cleared on each call, so the alert is shown at most once per Execute, after all
                // surfaces are handled.
                _filledRegionTypeWithDifferentMaterialExist = false;
                // Each modified element is cast to TopographySurface; if a cast throws, the catch
                // below ends processing for the rest of this call.
                changedElementIds.Select(changedElementId => _document.GetElement(changedElementId))
                                 .Cast<TopographySurface>().ToList().ForEach(UpdateFilledRegionTypeMaterial);
                if(_filledRegionTypeWithDifferentMaterialExist) ShowTypeWithDifferentMaterialExistAllertMessage();
            }
            catch(Exception)
            {
                // ignore
            }
        }
        catch
        {
            // ignore
        }
    }

    /// <summary>
    /// Sources are tried in order and the chain stops at the first non-null result. The order is:
    /// the surface's material, the Topography category material, the first material whose name
    /// contains the given text, and last a newly created material.
    /// </summary>
    private Material GetMaterial(TopographySurface topographySurface)
    {
        var material = GetMaterialFromTopographySurface(topographySurface) ?? GetDefaultMaterial() ?? GetFirstMaterialFromCollector() ?? CreateDefaultMaterial();
        return material;
    }

    private Material GetMaterialFromTopographySurface(TopographySurface topographySurface)
    {
        // Returns null when the surface's MaterialId does not resolve to a Material, which lets
        // the chain continue.
        var material = _document.GetElement(topographySurface.MaterialId) as Material;
        return material;
    }

    private Material GetDefaultMaterial()
    {
        var material = _document.Settings.Categories.get_Item(BuiltInCategory.OST_Topography).Material;
        return material;
    }

    private Material GetFirstMaterialFromCollector()
    {
        var material = new FilteredElementCollector(_document).OfClass(typeof(Material)).Cast<Material>().FirstOrDefault(x => x.Name.Contains("Deafult"));
        return material;
    }

    private Material CreateDefaultMaterial()
    {
        var defaultMaterialId = Material.Create(_document, DefaultMaterialName);
        var material = _document.GetElement(defaultMaterialId) as Material;
        // Prefers a fill pattern whose name is in GetSolidPatternNames, otherwise takes the first
        // fill pattern of any name. Both surface patterns use it, colored white (255, 255, 255).
        var fillPatternElement = new FilteredElementCollector(_document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>()
                                                                        .FirstOrDefault(x => GetSolidPatternNames().Any(y => y.Equals(x.Name))) ??
                                 new FilteredElementCollector(_document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault();

        material.SurfaceBackgroundPatternId = fillPatternElement.Id;
        material.SurfaceBackgroundPatternColor = new Color(byte.MaxValue, byte.MaxValue, byte.MaxValue);
        material.SurfaceForegroundPatternId = fillPatternElement.Id;
        material.SurfaceForegroundPatternColor = new Color(byte.MaxValue, byte.MaxValue, byte.MaxValue);
        MaterialStorage.SetMaterialId(material, defaultMaterialId);
        return material;
    }

    private void UpdateFilledRegionTypeMaterial(TopographySurface topographySurface)
    {
        // If the saved id is 501 and the resolved id is 501, the method returns at once. A
        // resolved id of 612 retypes the hosted elements and then saves 612.
        var materialId = GetMaterial(topographySurface).Id;
        var savedMaterialId = MaterialStorage.GetMaterialId(topographySurface);
        if(materialId.Equals(savedMaterialId)) return;

        var material = _document.GetElement(materialId) as Material;
        UpdateFilledRegionTypeMaterial(topographySurface, material);
        // Saved only after retyping, so if retyping throws, the previous id stays stored.
        MaterialStorage.SetMaterialId(topographySurface, material.Id);
    }

    private void UpdateFilledRegionTypeMaterial(TopographySurface elementTypeChanged, Material material)
    {
        // Every element that IdentityStorage lists as hosted by the surface is moved to the single
        // type chosen for the material.
        var filledRegionType = GetFilledRegionType(material);
        
        var dependentElements = IdentityStorage.GetHostedElements(elementTypeChanged);
        dependentElements.ForEach(dependElement => dependElement.ChangeTypeId(filledRegionType.Id));
    }
    
    private FilledRegionType GetFilledRegionType(Material material)
    {
        // Lookups run in order and stop at the first hit. First a type named exactly like the
        // material, then a type whose GetLineColor value equals the material id, then that test
        // limited to transparent types (which sets the alert flag), and finally a new type.
        var filledRegionType = GetFilledRegionTypeByMaterialName(material) ??
                              GetFilledRegionTypeByMaterialId(material) ??
                              GetFilledRegionTypeByMaterialIdWithShowAllertMessage(material) ??
                              GetNewFilledRegionType(material);
        return filledRegionType;
    }

    private FilledRegionType GetFilledRegionTypeByMaterialName(Material material)
    {
        var filledRegionType = new FilteredElementCollector(_document).OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>()
                                                                      .FirstOrDefault(x => x.Name.Equals(material.Name));
        return filledRegionType;
    }

    private FilledRegionType GetFilledRegionTypeByMaterialId(Material material)
    {
        var filledRegionType = new FilteredElementCollector(_document).OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>()
                                                                      .FirstOrDefault(x => x.GetLineColor()
                                                                        .Equals(material.Id));
        return filledRegionType;
    }

    private FilledRegionType GetFilledRegionTypeByMaterialIdWithShowAllertMessage(Material material)
    {
        var filledRegionType = new FilteredElementCollector(_document).OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>()
                                                                      .FirstOrDefault(x =>
                                                                                          x.GetLineColor().Equals(material.Id) && x.GetIsTransparent());
        if(filledRegionType != null)
        {
            _filledRegionTypeWithDifferentMaterialExist = true;
        }

        return filledRegionType;
    }

    private FilledRegionType GetNewFilledRegionType(Material material)
    {
        // The first filled region type in the document is the template and is duplicated under the
        // material's name; the name lookup earlier in the chain found no type with that name.
        var filledRegionTypeToDuplicate = new FilteredElementCollector(_document).OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>().FirstOrDefault();
        var filledRegionType = filledRegionTypeToDuplicate.Duplicate(material.Name) as FilledRegionType;
        ParametersSetter.SetParamsToFilledRegionType(filledRegionType, material.Name, "ExteriorSideName");
        ParametersSetter.SetTypeModifiable(filledRegionType, 1); // нужен доступ к параметрам и модификациям
        // Patterns and colors follow the floor type updater's rules: when the material has no
        // surface pattern, its own color is used with a solid pattern from GetPatternBy.
        filledRegionType.IsMasking = false;
        filledRegionType.BackgroundPatternId = GetPatternBy(material.SurfaceBackgroundPatternId);
        filledRegionType.BackgroundPatternColor = material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceBackgroundPatternColor;
        filledRegionType.ForegroundPatternId = GetPatternBy(material.SurfaceForegroundPatternId);
        filledRegionType.ForegroundPatternColor = material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceForegroundPatternColor;
        MaterialStorage.SetMaterialId(filledRegionType, material.Id);
        ParentTypeStorage.SetParentType(filledRegionType, ParentType.Topo);

        return filledRegionType;
    }

    /// <summary>
    /// A valid id yields the matching FillPatternElement's id or null. InvalidElementId yields the
    /// first solid-named pattern, or InvalidElementId if none matches.
    /// </summary>
    private ElementId GetPatternBy(ElementId patternId)
    {
        var hasPattern = patternId != ElementId.InvalidElementId;
        return hasPattern
                  ? (_document.GetElement(patternId) as FillPatternElement)?.Id
                  : new FilteredElementCollector(_document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>()
                                                             .FirstOrDefault(x => GetSolidPatternNames().Any(y => y.Equals(x.Name))) is FillPatternElement fillPattern
                     ? fillPattern.Id
                     : ElementId.InvalidElementId;
    }

    private void ShowAllerMessage()
    {
        TaskDialog.Show(Localizer.Translate("ATTETION!"), Localizer.Translate(
                                                                      "Данный тип штриховки подходит под конструктив поверхности, но при этом имеет параметр \"Прозрачность\" включеным. Выберете тип без этого параметра либо отключите его самостоятельно"));
    }

    #region DefaultInfoMethods

    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName()
    {
        return 
            "TopoMaterialChangeUpdater - обработчик событий изменения штриховки поверхности";
    }

    public string GetAdditionalInformation()
    {
        return "Будет заменен тип обычной области";
    }

    #endregion
}
