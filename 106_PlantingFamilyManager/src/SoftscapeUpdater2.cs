/*
 * Watches for deleted planting family types and floor types, then brings the stored planting
 * groups in line with what is left in the document. Register creates the single shared instance
 * held in _instance, defines the three failure messages and adds two deletion triggers. Execute
 * reads the groups as JSON from document storage and drops type entries whose element is gone. It
 * removes whole groups whose floor or every type is gone, deletes their schedules and posts one
 * warning. It then writes the surviving groups back, and for groups that lost only some types,
 * rebalances their percents and rebuilds their placements and schedules.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common.Entities.ScatterBuild;
using Newtonsoft.Json;
using PlantingAreaSchedule.PublicClasses;
using PlantingFamilyManager;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Представляет внешний лисенер изменения для документа
/// </summary>
internal sealed class SoftscapeUpdater2 : IUpdater
{
    #region Static
    /// <summary>
    /// Non-null once Register has succeeded this far; Register and Unregister both test it first,
    /// so repeated calls do nothing.
    /// </summary>
    static SoftscapeUpdater2 _instance;

    /// <summary>
    /// Уникальный ключ лисенера
    /// </summary>
    private static readonly Guid _guid = new Guid("00000000-0000-0000-0000-000000000001");

    /// <summary>
    /// Идентификатор лисенера
    /// </summary>
    private readonly UpdaterId _updaterId;

    /// <summary>
    /// Создает экземпляр класса
    /// </summary>
    SoftscapeUpdater2(AddInId addInId)
    {
        // Revit identifies the updater by this add-in id and guid pair when adding triggers and
        // unregistering.
        _updaterId = new UpdaterId(addInId, _guid);
    }

    /// <summary>
    /// Регистрация элементов. Вызывается при старте плагина
    /// </summary>
    internal static void Register(AddInId addInId)
    {
        if (_instance != null) return;
        try
        {
            // Failure definitions are created before the updater can fire, so the later
            // ReportFailure calls find them. FailureReporter.ReportFailure returns silently if its
            // definition was never made.
            FailureReporter2.DefineFailure();
            FailureReporter.DefineFailure();
            FailureReporter3.RegisterFailureDefinition();
            _instance = new SoftscapeUpdater2(addInId);
            // The second argument registers the updater as optional.
            UpdaterRegistry.RegisterUpdater(_instance, true);

            //Реагировать на удаление семейств
            var filter = new LogicalAndFilter(
                    new ElementClassFilter(typeof(FamilySymbol)),
                    new ElementCategoryFilter(BuiltInCategory.OST_Planting));
            // Both filters must match, so only deletion of planting-category family symbols
            // triggers Execute.
            UpdaterRegistry.AddTrigger(_instance.GetUpdaterId(),
                    filter,
                    Element.GetChangeTypeElementDeletion());

            //Реагировать на удаление типа пола
            var classes = new List<Type>() { typeof(FloorType) };
            // Multiclass filter with a single class, so deleting any FloorType triggers Execute.
            var multiFilter = new ElementMulticlassFilter(classes);
            UpdaterRegistry.AddTrigger(_instance.GetUpdaterId(),
                    multiFilter,
                    Element.GetChangeTypeElementDeletion());
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Отмена регистрации лисенера
    /// </summary>
    internal static void Unregister()
    {
        if (_instance == null) return;
        try
        {
            // _instance is cleared only after unregistering succeeds; if the call throws, it stays
            // set.
            UpdaterRegistry.UnregisterUpdater(_instance.GetUpdaterId());
            _instance = null;
        }
        catch { }
    }

    /// <summary>
    /// Был вызван при отлеживаемом действии, соответствующего
    /// добавленному триггеру
    /// </summary>
    /// <param name="data">UpdaterData</param>
    public void Execute(UpdaterData data)
    {
        // No cleanup runs while a central synchronization is in progress.
        if (CentralSyncState.GetSynchronizing()) return;
        var doc = data.GetDocument();
        string str = DocumentStorageHelper.ReadString(doc, ClassificatorStrings.ADPRJContainerParameter);
        // Если пустой, то все закончилось
        if (string.IsNullOrEmpty(str)) return;
        List<JsonGroup> groups;
        try
        {
            // Malformed JSON ends Execute without changing anything.
            groups = JsonConvert.DeserializeObject<List<JsonGroup>>(str);
        }
        catch
        {
            return;
        }
        // Не удалось прочесть из хранилища
        if (groups == null || groups.Count == 0) return;
        var isNeedUpdate = false;
        // Set when a group is removed because its floor or all its types are gone; it chooses the
        // warning posted when no placements were found.
        var isOldPlantingGroupsForceCleanup = false;
        var updatedGroups = new List<JsonGroup>();
        var elemntsForDeleteIds = new List<ElementId>();
        var schedulesIds = new List<ElementId>();
        // Guids of groups that lost some but not all types; only these are rebalanced and rebuilt.
        var guids = new List<string>();
        foreach (var group in groups)
        {
            var isNeedRemove = false;
            Autodesk.Revit.DB.Element floor = null;
            // A group with no FloorId skips the floor check, and floor stays null.
            if (!string.IsNullOrEmpty(group.FloorId))
            {
                floor = doc.GetElement(group.FloorId);
                if (floor == null)
                {
                    isNeedRemove = true;
                    isOldPlantingGroupsForceCleanup = true;
                }
            }

            if (!isNeedRemove)
            {
                // Null Types becomes an empty list, so the group is removed below.
                if (group.Types == null) group.Types = new List<JsonType>();
                var typesBuf = new List<JsonType>();
                var isEmptyType = false;
                foreach (var type in group.Types)
                {
                    // A type entry survives only if its id is non-empty and the element still
                    // exists.
                    if (!string.IsNullOrEmpty(type.TypeId) && doc.GetElement(type.TypeId) != null)
                    {
                        typesBuf.Add(type);
                    }
                    else
                    {
                        isEmptyType = true;
                    }
                }

                if (isEmptyType)
                {
                    isNeedUpdate = true;
                    group.Types = typesBuf;
                    if (group.Types.Count > 0)
                    {
                        // Example: survivors at 30, 30 and 30 percent give 34, 33 and 33.
                        CorrectRatios(group.Types);
                        guids.Add(group.GuidValue);
                    }
                }

                // Covers groups that lost every type and groups that had none.
                if (group.Types.Count == 0)
                {
                    isNeedRemove = true;
                    isOldPlantingGroupsForceCleanup = true;
                }
            }

            if (isNeedRemove)
            {
                isNeedUpdate = true;
                if (floor != null)
                {
                    // Only a floor that still exists has its mix parameters cleared.
                    SoftscapeParametersBL.ClearMixParameterValues(floor);
                }

                if (!string.IsNullOrEmpty(group.ScheduleId))
                {
                    Autodesk.Revit.DB.Element schedule = doc.GetElement(group.ScheduleId);
                    if (schedule != null)
                    {
                        // Schedules are only collected here and are deleted together after the
                        // loop.
                        schedulesIds.Add(schedule.Id);
                    }
                }

                // Удалена группа типов и все её размещения
                List<ElementId> elementsToDelete = ElementFinder.FindElementsByStoredText(doc, group.GuidValue);
                // Placements tagged with the group guid are collected, not deleted here; their ids
                // go to FailureReporter2.
                if (elementsToDelete.Any())
                {
                    elemntsForDeleteIds.AddRange(elementsToDelete);
                }
            }
            else
            {
                updatedGroups.Add(group);
            }
        }

        // Если что-то обновили, то в хранилище записываем обновленный список
        if (isNeedUpdate)
        {
            // Удаляем зависимые расписании
            if (schedulesIds.Any())
            {
                try
                {
                    // All collected schedules are deleted in one call, and a failure is ignored.
                    doc.Delete(schedulesIds);
                }
                catch { }
            }

            if (elemntsForDeleteIds.Any())
            {
                // One warning is posted per run: FailureReporter2 with the ids if placements were
                // found, otherwise FailureReporter when a group was removed, otherwise
                // FailureReporter3 when types were only pruned.
                FailureReporter2.ReportFailure(doc, elemntsForDeleteIds);
            }
            else
            {
                if (isOldPlantingGroupsForceCleanup)
                {
                    FailureReporter.ReportFailure(doc);
                }
                else
                {
                    FailureReporter3.PostFailureMessage(doc);
                }
            }

            // Сохранение обновленной коллекции групп
            string json = JsonConvert.SerializeObject(updatedGroups, Formatting.Indented);
            // Removed groups are left out, and pruned groups are saved with their corrected
            // percents.
            DocumentStorageHelper.WriteString(doc, ClassificatorStrings.ADPRJContainerParameter, json);

            if (guids.Any())
            {
                // Placements and schedules are rebuilt now. Raise then queues the external event
                // with the comma-joined guids to run after this update.
                RebuildViewSchedules(doc, guids);
                var externalEvent = new SoftscapeRebuilderExternalEvent();
                var rebuilder = ExternalEvent.Create(externalEvent);
                externalEvent.Request.Make(string.Join(",", guids));
                rebuilder.Raise();
            }
        }
    }

    /// <summary>
    /// Пересчитывает размещения softscape
    /// </summary>
    /// <param name="doc">Документ Revit</param>
    /// <param name="elements">Элементы для перестроения</param>
    private void RebuildViewSchedules(Document doc, List<string> elements)
    {
        // Needed only by the schedule service call below.
        var uiApp = new UIApplication(doc.Application);

        // Перестроение softscape
        foreach (var elementGuid in elements)
        {
            try
            {
                // Each group is rebuilt on its own, so one failure does not stop the others.
                AreaScatterBuilder.RebuildScatterElements(doc, elementGuid);
            }
            catch (Exception)
            {
            }
        }

        // Перестроение спецификаций
        if (elements.Any())
        {
            try
            {
                var rebuilder = PlantingAreaSchedule.ServiceLocator.GetService<PlantingAreaSchedule.IMessagePresenter>();
                rebuilder.UpdateSchedules(uiApp, elements);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Приводит проценты к целому числу
    /// </summary>
    /// <param name="groupTypes">Типы в группе</param>
    private void CorrectRatios(List<JsonType> groupTypes)
    {
        // Spreads the gap from 100 evenly over the types, and the remainder one point at a time
        // from the first. Example: 40, 40 and 25 sum to 105, giving delta -5. Then adjust is -1
        // (C# integer division truncates), remainder is -2, and the result is 38, 38 and 24.
        if (groupTypes == null || !groupTypes.Any()) return;
        var percents = groupTypes.Select(t => new Pair<JsonType, int>(t, t.RatioPercentInt)).ToList();
        var sum = percents.Sum(t => t.GetSecond());
        int delta = 100 - sum;
        if (delta == 0) return;
        int typesCount = percents.Count;
        int adjustPerType = delta / typesCount;
        int remainder = delta % typesCount;

        for (int i = 0; i < typesCount; i++)
        {
            int newPercent = percents[i].GetSecond() + adjustPerType;
            if (remainder > 0)
            {
                newPercent++;
                remainder--;
            }
            else if (remainder < 0)
            {
                newPercent--;
                remainder++;
            }
            // Each share is clamped to 0..100 before it is stored.
            newPercent = Math.Max(0, Math.Min(100, newPercent));
            // Stored as a fraction, so 34 becomes 0.34.
            percents[i].GetFirst().RatioPercent = (double)newPercent / 100;
        }
    }

    /// <summary>
    /// Текстовое описание лисенера
    /// </summary>
    /// <returns>PfM Family Updater</returns>
    public string GetAdditionalInformation()
    {
        return "PfM Family Updater";
    }

    /// <summary>
    /// Приоритет
    /// </summary>
    /// <returns>Приоритет изменения</returns>
    public ChangePriority GetChangePriority()
    {
        // Revit runs updaters in priority order; this one is in the massing and site group.
        return ChangePriority.MassingAndSite;
    }

    /// <summary>
    /// Идентификатор лисенера
    /// </summary>
    /// <returns></returns>
    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    /// <summary>
    /// Имя лисенера
    /// </summary>
    /// <returns></returns>
    public string GetUpdaterName()
    {
        return "PfM Name";
    }
    #endregion
}
