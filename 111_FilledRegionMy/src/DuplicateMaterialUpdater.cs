using System.Collections.Generic;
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

#endregion

/// <summary>
/// Обработчик параметра и пустых штриховок
/// </summary>
internal sealed class DuplicateMaterialUpdater : IUpdater
{
    private readonly UpdaterId _id;
    private Document _doc;

    /// <summary>
    /// Обработчик параметра и пустых штриховок
    /// </summary>
    public DuplicateMaterialUpdater(AddInId id)
    {
        _id = new UpdaterId(id,
            new Guid(Common.Data.DuplicateMaterialUpdaterGuid));
    }


    /// <summary>
    /// Работа обработчика
    /// </summary>
    public void Execute(UpdaterData updaterData)
    {
        try
        {
            if (SyncState.IsSynchronizing) return;
            if (DocumentGuard.IsDocumentDisabled(updaterData.GetDocument())) return;

            _doc = updaterData.GetDocument();
            var fIdList = updaterData.GetAddedElementIds().ToList();

            // Nothing is queried when no elements were added.
            if (CollectionHelpers.HasItems(fIdList))
            {
                var materialElementIdList
                    = DurtyMaterialIdList(fIdList);

                if (CollectionHelpers.HasItems(materialElementIdList))
                {
                    var materialFromEmptyRegionList
                        = materialElementIdList.Cast<Element>().ToList();


                    // Materials that match an existing hatch type by name lose their stored
                    // material id, so they do not keep pointing at data copied from another
                    // material.
                    MaterialStorage.ClearMaterialIds(materialFromEmptyRegionList);
                }
            }
        }
        catch
        {
        }
    }


    /// <summary>
    /// Получить материалы, вызывающие штриховки с тем же именем
    /// </summary>
    private List<Material> DurtyMaterialIdList(List<ElementId> fIdList)
    {
        // Empty hatch types are excluded, so only hatch types with content count as name matches.
        var fRTypeList = new FilteredElementCollector(_doc)
            .OfClass(typeof(FilledRegionType))
            .Where(e => !(e as FilledRegionType).IsEmpty)
            .Cast<FilledRegionType>().ToList();

        var mList = fIdList
            .Select(_doc.GetElement)
            .Where(e =>
            {
                var m = e as Material;
                if (m is null)
                    return false;

                // Only materials that use the render appearance for shading are considered.
                if (!m.UseRenderAppearanceForShading)
                    return false;

                // Drops the last character of the name, since a duplicated material's name can
                // differ from its source by a trailing character, e.g. "Concrete1" becomes
                // "Concrete". A name of length zero would throw here, and the outer catch swallows
                // it.
                var name
                    = m.Name.Remove(m.Name.Length - 1);


                return fRTypeList.Any(f =>
                    f.Name.Equals(name) || f.Name.Equals(m.Name));
            });

        return mList.Cast<Material>().ToList();
    }


    /// <summary>
    /// Получить доп информацию
    /// </summary>
    public string GetAdditionalInformation() =>
        this.GetType().FullName +
        " — обработчик шраховок с одинаковым именем'некоторые события'";

    /// <summary>
    /// Приоритет
    /// </summary>
    public ChangePriority GetChangePriority() => ChangePriority.Structure;


    /// <summary>
    /// Идентификатор
    /// </summary>
    public UpdaterId GetUpdaterId() => _id;


    /// <summary>
    /// Имя обработчика
    /// </summary>
    public string GetUpdaterName() => this.GetType().FullName;
}

#pragma warning disable 8321
#pragma warning disable 8605
