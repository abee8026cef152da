namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Windows;
using PlantingFamilyManager.Main;

/// <summary>
/// Обновлятор массовок озеленения. Реагирует на изменение эскизов (контуров) полов и топо-масс.
/// </summary>
internal sealed class SketchUpdater : Autodesk.Revit.DB.IUpdater
{
    /// <summary>
    /// Экземпляр обновлятора. 
    /// </summary>
    private static SketchUpdater _instance;

    /// <summary>
    /// ID обновлятора.
    /// </summary>
    private readonly Autodesk.Revit.DB.UpdaterId _updaterId;

    /// <summary>
    /// Конструктор приватный, т.к. экземпляр обновлятора должен создаваться внутри класса.
    /// </summary>
    /// <param name="addInId"></param>
    private SketchUpdater(Autodesk.Revit.DB.AddInId addInId)
    {
        // The updater id is a fixed GUID, so Revit recognizes this updater as the same one across
        // sessions and documents.
        _updaterId = new Autodesk.Revit.DB.UpdaterId(addInId, new Guid(ResourceStrings.Get(-1037880774)));
    }

    /// <summary>
    /// Регистрация обновлятора в Revit.
    /// </summary>
    /// <param name="addInId"></param>
    internal static void Register(Autodesk.Revit.DB.AddInId addInId)
    {
        // Обработчик обновления уже создан
        if (_instance != null)
        {
            return;
        }

        // Failures from any registration step are swallowed, so add-in startup continues without
        // the updater.
        try
        {
            // The failure definition is registered before the updater, because Execute posts that
            // failure.
            FailureReporter.RegisterDefinition();

            _instance = new SketchUpdater(addInId);
            // Passing true registers the updater as optional, so documents it has touched can open
            // without this add-in and without a warning.
            Autodesk.Revit.DB.UpdaterRegistry.RegisterUpdater(_instance, true);

            // Внутри обновлятора можно принимать только объекты Эскиза (Sketch)
            var sketchClassFilter = new Autodesk.Revit.DB.ElementClassFilter(typeof(Sketch));

            // Фильтр на прикрепленный эскиз
            var itemFilter = new Autodesk.Revit.DB.LogicalAndFilter(sketchClassFilter, SchemaStorage.CreateFilter());

            // The trigger fires only for Sketch elements that also pass the storage filter, on any
            // kind of change.
            Autodesk.Revit.DB.UpdaterRegistry.AddTrigger(_instance.GetUpdaterId(),
                itemFilter,
                Autodesk.Revit.DB.Element.GetChangeTypeAny());
        }
        catch (Exception)
        {
        }
    }

    internal static void Unregister()
    {
        // Обработчик обновления уже удален
        if (_instance == null)
        {
            return;
        }

        try
        {
            Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(_instance.GetUpdaterId());
            // The instance is cleared only after a successful unregister, so a later Register call
            // can run again.
            _instance = null;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Реакция на изменение контуров массовок.
    /// </summary>
    /// <param name="data"></param>
    public void Execute(Autodesk.Revit.DB.UpdaterData data)
    {
        // Если идет синхронизация с центральной моделью - не продолжаем работу
        if (CentralSyncState.IsSyncing())
        {
            // No stored data or values are cleared while synchronizing with the central model.
            return;
        }

        if (AppConfig.IsEnabled())
        {
            return;
        }

        // Работаем только при активной вкладке ленты
        if (IsActiveTab() == false)
        {
            return;
        }

        // The failure is posted before the areas are cleared, so it belongs to the same
        // transaction as those changes.
        Autodesk.Revit.DB.Document doc = data.GetDocument();
        FailureReporter.PostDeletionFailure(doc);
        Execute(doc, data.GetModifiedElementIds());
    }

    /// <summary>
    /// Обработка изменения контуров топографических масс.
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="ids"></param>
    private void Execute(Autodesk.Revit.DB.Document doc, ICollection<Autodesk.Revit.DB.ElementId> ids)
    {
        // Modified ids are turned into their owning host objects. Missing elements, non-sketch
        // elements and owners that are not HostObject are dropped. Several sketches with the same
        // owner give that owner more than once.
        var hostObjects = ids
            .Select(doc.GetElement)
            .Where(element => element is Autodesk.Revit.DB.Sketch)
            .Cast<Autodesk.Revit.DB.Sketch>()
            .Select(sketch => doc.GetElement(sketch.OwnerId))
            .Where(element => element is Autodesk.Revit.DB.HostObject)
            .Cast<Autodesk.Revit.DB.HostObject>()
            .ToList();

        // Each area loses its own stored entity, its sketch's entity and its calculated parameter
        // values, because they all describe the old outline.
        foreach (var area in hostObjects)
        {
            SchemaStorage.DeleteEntity((Autodesk.Revit.DB.Element)area);
            DeleteSketchEntity(area);
            SoftscapeParametersBL.ClearInstanceParametersValues((Autodesk.Revit.DB.Element)area);
        }
    }

    /// <summary>
    /// Удаляет сохраненные данные эскиза пола или топо-массы.
    /// </summary>
    /// <param name="area">Пол или топографический объект.</param>
    private void DeleteSketchEntity(Autodesk.Revit.DB.HostObject area)
    {
        Autodesk.Revit.DB.Element sketch = null;
        // Only floors and toposolids expose a SketchId here.
        switch (area)
        {
            case Autodesk.Revit.DB.Floor floor:
            {
                sketch = floor.Document.GetElement(floor.SketchId);
                break;
            }
            case Autodesk.Revit.DB.Toposolid solid:
            {
                sketch = solid.Document.GetElement(solid.SketchId);
                break;
            }
        }

        // For any other host type the sketch stays null and is passed on as it is.
        SchemaStorage.DeleteEntity(sketch);
    }

    /// <summary>
    /// Интерфейс IUpdater.
    /// </summary>
    /// <returns></returns>
    public string GetAdditionalInformation()
    {
        return ResourceStrings.Get(-1037880809);
    }

    /// <summary>
    /// Интерфейс IUpdater.
    /// </summary>
    /// <returns></returns>
    public Autodesk.Revit.DB.ChangePriority GetChangePriority()
    {
        // This priority makes the updater run in the group Revit keeps for floors, roofs and
        // structural walls.
        return Autodesk.Revit.DB.ChangePriority.FloorsRoofsStructuralWalls;
    }

    /// <summary>
    /// Интерфейс IUpdater.
    /// </summary>
    /// <returns></returns>
    public Autodesk.Revit.DB.UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    /// <summary>
    /// Интерфейс IUpdater.
    /// </summary>
    /// <returns></returns>
    public string GetUpdaterName()
    {
        return ResourceStrings.Get(-1037880340);
    }

    /// <summary>
    /// Проверка того, находится ли используемая вкладка Revit'а в активном режиме.
    /// </summary>
    private bool IsActiveTab()
    {
        return ComponentManager.Ribbon.Tabs.Any(t => t.IsActive);
    }
}
