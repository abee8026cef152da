/*
 * Keeps filled regions in step with the floors that host them whenever a floor is modified.
 * Execute takes the modified ids and passes each floor to ParameterChanged. ParameterChanged finds
 * or builds a filled region type with the floor type's name and first layer material, then gives
 * that type to every filled region tied to the floor. The _doc and _hasAllert fields are set in
 * Execute and read by the helpers during that same run. A single warning is shown at the end if
 * any region type matched by name only.
 */
using System.Linq;

#region Usings

// ReSharper disable IdentifierTypo
// ReSharper disable RedundantUsingDirective
// ReSharper disable UseAccelerators
// ReSharper disable UseDeconstructionOnParameter
// ReSharper disable UseIndexFromEndExpression
// ReSharper disable UseNullPropagation
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable ReplaceWithSingleAssignment.True

using System;
using Autodesk.Revit.DB;
using Common = FilledRegionMy.Common;
using FilledRegionMy.Common;

#endregion

/// <summary>
/// Обработчик события по измению типоразмера родительского пола
/// </summary>
internal sealed class FloorTypeChangeUpdater : IUpdater
{
    private readonly UpdaterId _id;

    private Document _doc;

    /// <summary>
    /// Set when a region type is found by name alone, meaning its stored material differs. Reset at
    /// the start of each Execute run.
    /// </summary>
    private bool _hasAllert;

    /// <summary>
    /// Обработчик события по измению типоразмера родительского пола
    /// </summary>
    public FloorTypeChangeUpdater(AddInId id)
    {
        _id = new UpdaterId(id,
            new Guid(Common.Data.FloorTypeChangeUpdaterGuid));
    }


    /// <summary>
    /// Запуск обработчика
    /// </summary>
    public void Execute(UpdaterData updaterData)
    {
        try
        {
            // Changes made while a sync is running, or in a disabled document, are left alone.
            if (SyncState.IsSynchronizing) return;
            if (DocumentGuard.IsDocumentDisabled(updaterData.GetDocument())) return;

            _doc = updaterData.GetDocument();
            var fIdList = updaterData.GetModifiedElementIds().ToList();

            if (!CollectionHelpers.HasItems(fIdList)) return;

            // Reset for each run, so only this batch's name-only matches can raise the warning.
            _hasAllert = false;

            var fList = fIdList
                .Select(_doc.GetElement)
                .ToList();

            // Floor handling runs only when the first modified element is a Floor, and the whole
            // list is then cast to Floor.
            if (fList.First() is Floor)
            {
                var floorsFromModifiedElementsList
                    = fList.Cast<Floor>().ToList();

                floorsFromModifiedElementsList.ForEach(ParameterChanged);
            }

            // Shown once, after all floors are processed, not once per floor.
            if (_hasAllert)
                Common.Data
                    .ShowTypeWithDifferentMaterialExistAllertMessage();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Параметры полов изменены
    /// </summary>
    private void ParameterChanged(Element e)
    {
        if (!(e is Floor f)) return;

        var fType
            = _doc.GetElement(f.GetTypeId()) as FloorType;

        // Stores the floor type's own id on the type, so a later stored-versus-current check can
        // spot a type change.
        SchemaStore.SetStoredElementId(fType, fType.Id);

        // Only the first material of the floor type's layers decides the region type.
        var mType
            = CreateFilledRegionFromSurface_2019.Command.GetLayer.MaterialList(_doc, fType).First();

        var fillRegionType
            = FindOrCreateFilledRegionByMaterial(fType.Name, mType, fType.Id);

        // The regions to retype come from the identity links, not from geometry.
        var dependentList = IdentityStorage.GetHostedElements(f);

        dependentList.ForEach(ChangeFilledRegionType);

        void ChangeFilledRegionType(Element d)
        {
            if (!(d is FilledRegion r)) return;

            r.ChangeTypeId(fillRegionType.Id);
        }
    }

    /// <summary>
    /// Найти или создать штриховку по заданному типу
    /// </summary>
    private FilledRegionType FindOrCreateFilledRegionByMaterial(string name,
        Material m, ElementId floorTypeId)
    {
        // Order matters. First an exact name and material match. Then a name-only match, which
        // also raises the warning. Only then is a new type made. For a floor type "A" with
        // material 5, and an existing region type "A" storing material 7, the second lookup
        // returns it and the warning fires.
        var fType = FilledRegionTypeByNameAndMaterial(name, m) ??
                    FilledRegionTypeByName(name) ??
                    DublicateFilledRegionType(name, m, floorTypeId);

        return fType;
    }

    /// <summary>
    /// Найти штриховку по названию и материалу
    /// </summary>
    private FilledRegionType FilledRegionTypeByNameAndMaterial(string name,
        Material m)
    {
        var rtypes = new FilteredElementCollector(_doc)
            .OfClass(typeof(FilledRegionType))
            .Cast<FilledRegionType>().ToList();

        // A type with no stored material gives InvalidElementId, so it never matches here.
        var type = rtypes
            .FirstOrDefault(f
                => f.Name.Equals(name) &&
                   m.Id.Equals(MaterialStorage.GetMaterialId(f)));
        return type;
    }

    /// <summary>
    /// Найти штриховку по названию
    /// </summary>
    private FilledRegionType FilledRegionTypeByName(string name)
    {
        var rtypes = new FilteredElementCollector(_doc)
            .OfClass(typeof(FilledRegionType))
            .Cast<FilledRegionType>().ToList();

        var type = rtypes
            .FirstOrDefault(f => f.Name.Equals(name));

        // Reached only after the name and material lookup failed, so a hit means the stored
        // material differs.
        if (type != null) _hasAllert = true;

        return type;
    }

    /// <summary>
    /// Создать копию штриховки
    /// </summary>
    private FilledRegionType DublicateFilledRegionType(string name,
        Material m, ElementId floorTypeId)
    {
        // Any existing region type will do as the source to copy. Its settings are then
        // overwritten below.
        var targetFRegion = new FilteredElementCollector(_doc)
            .OfClass(typeof(FilledRegionType))
            .Cast<FilledRegionType>().ToList().FirstOrDefault();

        var regionType
            = targetFRegion.Duplicate(name) as FilledRegionType;

        Common.ParametersSetter
            .SetParamsToFilledRegionType(
                regionType,
                m.Name,
                name);

        Common.ParametersSetter
            .SetTypeModifiable(regionType, 1);


        regionType.IsMasking = false;

        regionType.BackgroundPatternId
            = GetFillPattern(m.SurfaceBackgroundPatternId);

        // With no surface background pattern, the material's own colour is used instead of the
        // pattern colour.
        regionType.BackgroundPatternColor
            = m.SurfaceBackgroundPatternId
                .Equals(ElementId.InvalidElementId)
                ? m.Color
                : m.SurfaceBackgroundPatternColor;


        regionType.ForegroundPatternId
            = GetFillPattern(m.SurfaceForegroundPatternId);

        regionType.ForegroundPatternColor =
            m.SurfaceForegroundPatternId
                .Equals(ElementId.InvalidElementId)
                ? m.Color
                : m.SurfaceForegroundPatternColor;

        // Writes the material id that FilledRegionTypeByNameAndMaterial reads on later runs.
        MaterialStorage.SetMaterialId(regionType, m.Id);

        ParentTypeStorage.SetParentType(regionType, Common.ParentType.Topo);

        var type = _doc.GetElement(floorTypeId) as ElementType;

        // The floor type id is stored only when the id still resolves to a FloorType.
        if (type is FloorType)
            SchemaStore.SetStoredElementId(regionType, floorTypeId);

        return regionType;
    }


    /// <summary>
    /// Получить штриховку по Id
    /// </summary>
    private ElementId GetFillPattern(ElementId patternId)
    {
        // A valid id gives back that element's id only if it is a FillPatternElement, and null
        // otherwise.
        if (patternId != ElementId.InvalidElementId)
            return (_doc.GetElement(patternId) as FillPatternElement)?.Id;

        // With no pattern set, the first solid fill pattern is used. If there is none,
        // InvalidElementId is returned.
        var pattern
            = new FilteredElementCollector(_doc)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .FirstOrDefault(f => f.GetFillPattern().IsSolidFill);

        return pattern != null ? pattern.Id : ElementId.InvalidElementId;
    }


    /// <summary>
    /// Получить доп информацию
    /// </summary>
    public string GetAdditionalInformation() =>
        this.GetType().FullName +
        " — обновление параметра 'тип' штриховок по сменившемуся типу родительского пола";

    /// <summary>
    /// Приоритет
    /// </summary>
    public ChangePriority GetChangePriority() =>
        ChangePriority.Structure;

    /// <summary>
    /// Идентификатор
    /// </summary>
    public UpdaterId GetUpdaterId() => _id;

    /// <summary>
    /// Имя обработчика
    /// </summary>
    public string GetUpdaterName() => this.GetType().FullName;

    /// <summary>
    /// Правка параметра штриховки по типу родительского пола
    /// при условии изменения типа родительского пола
    /// Если типы пола совпадают - выход без обработки
    /// Если нет, то штриховке присваивается одбежствующей ему по материалу тип
    /// </summary>
    private void ParameterChangeTypeIdOfFloor(Floor fFromObserved)
    {
        var floorTypeId
            = fFromObserved.GetTypeId();

        var typeIdFromParameter
            = SchemaStore.GetStoredElementId(fFromObserved);

        // An unchanged type, checked against the id stored on the floor, exits without touching
        // any regions.
        if (floorTypeId.Equals(typeIdFromParameter)) return;

        // The new type id is stored before the regions are reprocessed, so the next call with the
        // same type stops at the check above.
        SchemaStore.SetStoredElementId(fFromObserved, floorTypeId);

        ParameterChanged(fFromObserved);
    }
}

#pragma warning disable 8321
#pragma warning disable 8605
