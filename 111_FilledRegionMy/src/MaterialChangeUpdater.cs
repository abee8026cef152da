/*
 * Dynamic updater that pushes material changes onto filled region types tied to those materials
 * through extensible storage. For each modified material it finds the types whose stored material
 * id matches and writes the material name into a parameter. Unless a type's update flag is 0, it
 * also copies the material's surface fill patterns and colours. Types skipped by the flag set
 * _invoke, and one alert is shown after the whole batch.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;
#endregion

/// <summary>
/// Обновление образцов и цветов типов заливки при изменении материала
/// </summary>
internal sealed class MaterialChangeUpdater : IUpdater
{
    #region Private fields
    private readonly UpdaterId _updaterId;
    private Document _doc;
    /// <summary>
    /// True when at least one matched type was left unchanged because of its update flag; reset at
    /// the start of every Execute.
    /// </summary>
    private bool _invoke;
    #endregion

    #region Constructor
    public MaterialChangeUpdater(AddInId id)
    {
        _updaterId = new UpdaterId(id,
            new Guid(Data.MaterialChangeUpdaterGuid)); 
    }
    #endregion

    #region Public methods
    public void Execute(UpdaterData data)
    {
        try
        {
            if (SyncState.IsSynchronizing) return;                           
            if (DocumentGuard.IsDocumentDisabled(data.GetDocument())) return;                   

            _doc = data.GetDocument();

            var elements = data.GetModifiedElementIds()
                .ToList();

            if (!CollectionHelpers.HasItems(elements)) return;

            _invoke = false;
            // The cast expects each modified element to be a Material; an element of another kind
            // throws and ends the batch in the catch below.
            elements.Select(_doc.GetElement)
                .Cast<Material>()
                .ToList()
                .ForEach(UpdateFills);

            if (_invoke)
                Data.ShowTypeWithDifferentMaterialExistAllertMessage();
        }
        catch { }
    }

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
        return "Update_FilledRegionMy_OnMaterialState";
    }

    public string GetAdditionalInformation()
    {
        return "Скрипт обновления величины защитного слоя забетонированных областей при изменении материала основы или его защитного слоя";
    }        
    #endregion

    #region Private methods
    private void UpdateFills(Material material)
    {
        var fillTypes = GetFilltypeByMaterials(material);

        fillTypes.ForEach(f => SetFillTypeParameters(f, material));
    }

    private List<FilledRegionType> GetFilltypeByMaterials(Material material)
    {
        // The storage filter narrows the collector to types carrying an entity of the material
        // schema before their stored id is compared.
        var collector = new FilteredElementCollector(_doc)
            .OfClass(typeof(FilledRegionType))
            .WherePasses(new ExtensibleStorageFilter(new Guid(Data.MaterialStorageGuid)));

        var fillTypes = collector
            .Where(f => material.Id.Equals(MaterialStorage.GetMaterialId(f)))
            .Cast<FilledRegionType>()
            .ToList();

        return fillTypes;
    }

    private void SetFillTypeParameters(FilledRegionType filledRegionType, Material material)
    {
        filledRegionType.LookupParameter(Data.ParamHostedMaterialName)?.Set(material.Name);

        // A missing flag parameter gives null, which is not 0, so the type is still updated; only
        // an explicit 0 skips it. The name is written before this check, so skipped types get it
        // too.
        if (filledRegionType.LookupParameter(Data.ParamUpdatePatternName)?.AsInteger() == 0)
        {
            _invoke = true;
            return;
        }

        filledRegionType.BackgroundPatternId = 
            GetValidPatternId(material.SurfaceBackgroundPatternId);

        // With no background pattern the plain material colour is used, otherwise the pattern's
        // own colour; the foreground below follows the same rule.
        filledRegionType.BackgroundPatternColor =
            material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId)
                ? material.Color
                : material.SurfaceBackgroundPatternColor;

        filledRegionType.ForegroundPatternId =
            GetValidPatternId(material.SurfaceForegroundPatternId);

        filledRegionType.ForegroundPatternColor =
            material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId)
                ? material.Color
                : material.SurfaceForegroundPatternColor;
    }

    /// <summary>
    /// A set id is kept only when it resolves to a FillPatternElement. An unset id is replaced by
    /// the document's first solid fill pattern, or by InvalidElementId when there is none.
    /// </summary>
    private ElementId GetValidPatternId(ElementId id)
    {
        return id != ElementId.InvalidElementId
            ? (_doc.GetElement(id) as FillPatternElement)?.Id
            : GetFillPatternElementId(
                new FilteredElementCollector(_doc)
                    .OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>()
                    .FirstOrDefault(p => p.GetFillPattern().IsSolidFill));
    }

    private ElementId GetFillPatternElementId(FillPatternElement fillPatternElement)
    {

        return fillPatternElement != null 
            ? fillPatternElement.Id 
            : ElementId.InvalidElementId;
    }
    #endregion
}
