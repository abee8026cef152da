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
/// Обработчик добавленных элементов
/// </summary>
internal sealed class AddedElementUpdater : IUpdater
{
    private readonly UpdaterId _id;
    private Document _doc;

    /// <summary>
    /// Обработчик добавленных элементов
    /// </summary>
    public AddedElementUpdater(AddInId id)
    {
        _id = new UpdaterId(id,
            new Guid(Common.Data.AddedElementUpdaterGuid));
    }

    /// <summary>
    /// Выполнение
    /// </summary>
    public void Execute(UpdaterData updaterData)
    {
        try
        {
            // Skips work while a synchronisation is in progress, so changes made by the add-in
            // itself do not trigger it again.
            if (SyncState.IsSynchronizing) return;
            if (DocumentGuard.IsDocumentDisabled(updaterData.GetDocument())) return;

            _doc = updaterData.GetDocument();
            // Only newly added elements are handled here; modified elements are left to other
            // updaters.
            var fIdList = updaterData.GetAddedElementIds().ToList();

            var fList = fIdList
                .Select(_doc.GetElement)
                .ToList();

            // Added elements such as copies drop their inherited identity records, so a copy is
            // not linked to the original's host. Any exception is swallowed, so one failing
            // element stops the rest without telling the user.
            IdentityStorage.DeleteIdentities(fList);
        }
        catch
        {
        }
    }


    /// <summary>
    /// Получить доп информацию
    /// </summary>
    public string GetAdditionalInformation() =>
        this.GetType().FullName +
        " — обновление  Штриховок при копировании.";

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
