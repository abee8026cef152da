/*
 * Responds to changes of element types by updating the filled region types tied to each one. For
 * every modified type it finds filled region types whose GetLayerName value equals the type's
 * name. It picks a material from the type's layer list according to the side stored on each filled
 * region type. It then rewrites that filled region type's parameters, side-suffixed name and
 * stored material id, and its fill patterns and colors unless a parameter turns that off. Last, it
 * records the type's current name. The helpers share the document and an alert flag through fields
 * during one Execute call.
 */
using Autodesk.Revit.DB;
using CreateFilledRegionFromSurface_2019.Command;
using FilledRegionMy.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using static FilledRegionMy.Common.Data;
using Element = Autodesk.Revit.DB.Element;

internal sealed class FloorTypeModifyUpdater : IUpdater
{
    private readonly UpdaterId _updaterId;
    private Document _document;
    /// <summary>
    /// Reset at the start of each Execute; when set, one alert is shown after all types have been
    /// processed.
    /// </summary>
    private bool _typeWithDifferentMaterialExist;

    public FloorTypeModifyUpdater(AddInId addInId)
    {
        _updaterId = new UpdaterId(addInId, new Guid(FloorTypeModifyUpdaterGuid));
    }

    public void Execute(UpdaterData data)
    {
        try
        {
            // Changes that arrive during synchronization with central, or from a document the
            // guard reports as disabled, are ignored.
            if(SyncState.IsSynchronizing) return;
            if(DocumentGuard.IsDocumentDisabled(data.GetDocument())) return;
            _document = data.GetDocument();
            var changedElementIds = data.GetModifiedElementIds().ToList();
            if(!CollectionHelpers.Exists(changedElementIds)) return;
            _typeWithDifferentMaterialExist = false;

            try
            {
                // Every modified id is cast to ElementType; an element of another kind throws
                // here, and the catch below skips the remaining types in this call.
                var elementTypes = changedElementIds.Select(_document.GetElement).Cast<ElementType>().ToList();
                elementTypes.ForEach(UpdateFilledRegionTypes);
                if(_typeWithDifferentMaterialExist) ShowTypeWithDifferentMaterialExistAllertMessage();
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
    /// Errors for one element type are swallowed, so the other types in the same Execute are still
    /// processed.
    /// </summary>
    private void UpdateFilledRegionTypes(ElementType elementType)
    {
        try
        {
            var filledRegionTypes = GetFilledRegionType(elementType);

            foreach(var filledRegionType in filledRegionTypes)
            {
                var material = GetMaterial(elementType, filledRegionType);
                MaterialStorage.SetMaterialId(material, material.Id);
                SetNameToFilledRegionType(filledRegionType, material, elementType.Name);
            }

            // Runs after the loop, so the name is recorded even when no filled region type
            // matched.
            TypeNameStorage.SetTypeName(elementType, elementType.Name);
        }
        catch(Exception)
        {
            // ignore
        }
    }

    /// <summary>
    /// Chooses the layer material by side: Interior takes the last entry and Exterior or Undefined
    /// takes the first, so for layers [A, B, C] Interior gives C and otherwise A. An empty list
    /// throws, and UpdateFilledRegionTypes catches it.
    /// </summary>
    private Material GetMaterial(ElementType elementType, FilledRegionType filledRegionType)
    {
        var side = MaterialSideStorage.GetSide(filledRegionType);
        var materials = GetLayer.MaterialList(elementType.Document, elementType).ToList();
        var material = side.Equals(Side.Interior) ? materials.Last() : materials.First();
        return material;
    }

    #region ElementRenameWindow
    
    private void SetNameToFilledRegionType(FilledRegionType filledRegionType, string name)
    {
        var sideName = GetSideName(filledRegionType);
        name += sideName;
        var existType = GetType(name);

        if(existType == null)
        {
            filledRegionType.Name = name;
        }
        else
        {
            _typeWithDifferentMaterialExist = !HasSameMaterialId(filledRegionType, existType);
            new FilteredElementCollector(_document).OfClass(typeof(FilledRegion)).Where(x => x.GetTypeId().Equals(filledRegionType.Id)).ToList()
                .ForEach(x => x.ChangeTypeId(existType.Id));
        }
    }

    /// <summary>
    /// Undefined adds no suffix, Exterior adds ExteriorSideName, and any other side adds
    /// InteriorSideName.
    /// </summary>
    private string GetSideName(FilledRegionType filledRegionType)
    {
        var side = MaterialSideStorage.GetSide(filledRegionType);

        var sideName = side.Equals(Side.Undefined) ? string.Empty : (side.Equals(Side.Exterior) ? ExteriorSideName : InteriorSideName);

        return sideName;
    }

    private FilledRegionType GetType(string name)
    {
        var type = new FilteredElementCollector(_document).OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>().FirstOrDefault(x => x.Name.Equals(name));
        return type;
    }

    private bool HasSameMaterialId(FilledRegionType filledRegionType, FilledRegionType existType)
    {
        var filledRegionTypeMaterialId = MaterialStorage.GetMaterialId(filledRegionType);
        var existTypeMaterialId = MaterialStorage.GetMaterialId(existType);
        var equals = filledRegionTypeMaterialId.Equals(existTypeMaterialId);
        return equals;
    }

    #endregion
    
    #region SetFilledRegionTypeParameters

    /// <summary>
    /// Заполнение параметров типа
    /// </summary>
    private void SetNameToFilledRegionType(FilledRegionType filledRegionType, Material material, string name)
    {
        // The side suffix is appended before the parameters are written. An Exterior type for an
        // element type named Floor therefore gets Floor followed by ExteriorSideName.
        var sideName = GetSideName(filledRegionType);

        name += sideName;
        ParametersSetter.SetParamsToFilledRegionType(filledRegionType, material.Name, name);
        // The material id is stored before the pattern check below, so it is updated even when
        // that parameter stops the rest.
        MaterialStorage.SetMaterialId(filledRegionType, material.Id);

        // если параметр скрытия вставки в модификациях оставляем мат и паттерны
        if(filledRegionType.LookupParameter(ParamUpdatePatternName)?.AsInteger() == 0) return;

        // When the material has no surface pattern, the color falls back to the material's own
        // color, and GetPatternBy picks a solid pattern.
        filledRegionType.BackgroundPatternId = GetPatternBy(material.SurfaceBackgroundPatternId);
        filledRegionType.BackgroundPatternColor = material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceBackgroundPatternColor;
        filledRegionType.ForegroundPatternId = GetPatternBy(material.SurfaceForegroundPatternId);
        filledRegionType.ForegroundPatternColor = material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceForegroundPatternColor;
    }

    /// <summary>
    /// A valid id yields the id of the element only if it is a FillPatternElement, otherwise null.
    /// InvalidElementId yields the first fill pattern named in GetSolidPatternNames, or
    /// InvalidElementId if none matches.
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

    #endregion

    #region GetFilter

    /// <summary>
    /// The result may be empty, and then only the type name is recorded for this element type.
    /// </summary>
    private List<FilledRegionType> GetFilledRegionType(ElementType elementType)
    {
        var filledRegionTypes = new FilteredElementCollector(_document).OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>()
                                                                       .Where(x => x.GetLayerName().Equals(elementType.Name)).ToList();
        return filledRegionTypes;
    }
    
    #endregion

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
            "FilledRegionTypeModifyUpdater - обработчик событий изменения типа стены, модификации сноски и штриховки области";
    }

    public string GetAdditionalInformation()
    {
        return "В связи с актуализацией имени типа штриховки, имя штриховки также будет обновлено";
    }
}
