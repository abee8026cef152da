using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using CheckMulti;
using ML;
using ML.Common;
using ML.Entities;
using ML.Entities.Updaters;
using ML.Resources;

namespace WELBEBEX;

/// <summary>
/// Представляет обновляющего элементов, отслеживающего модификацию объектов в контексте взаимодействия
/// с пользователем.
/// </summary>
internal sealed partial class ElementModificationUpdater : IElementUpdater, IUpdater
{
    /// <summary>
    /// Уникальный идентификатор данного обновляющего элементов.
    /// </summary>
    private readonly UpdaterId _id;

    /// <summary>
    /// Определяет фабрику предиката упорядочения.
    /// </summary>
    private readonly IModelQueryFactory _queryFactory;

    /// <summary>
    /// Cсылка на текущий открытый Revit-документ.
    /// </summary>
    private Document _document;

    /// <summary>
    /// Нужно ли всегда обновлять лесенки.
    /// </summary>
    private bool? _alwaysUpgrade;

    /// <summary>
    /// Определяет, идёт ли процесс синхронизации.
    /// </summary>
    private bool _isSynchronising;

    /// <summary>
    /// Выполняет инициализацию нового экземпляра класса
    /// <see cref="ElementModificationUpdater"/>.
    /// </summary>
    /// <param name="id">Уникальный идентификатор обновляющего объекта.</param>
    /// <param name="queryFactory">Фабрика предиката упорядочения.</param>
    public ElementModificationUpdater(
        AddInId id,
        IModelQueryFactory queryFactory)
    {
        _queryFactory = queryFactory;
        // The updater id is fixed per add-in id and resource GUID, so registration and later
        // lookups by the host refer to the same updater across sessions.
        _id = new UpdaterId(id, new Guid(LangItem.str_e8b8033b30a4468da384ee5cf2fdbab41));
        _isSynchronising = false;
    }

    /// <summary>
    /// Обновляет все объекты в реальном масштабе времени при их модификации.
    /// </summary>
    /// <param name="data">Данные со страницы отслеживаемых изменений.</param>
    public void Execute(UpdaterData data)
    {
        // Changes made while syncing with central are skipped entirely, so no dialog appears and
        // no floors are deleted during the sync.
        if (_isSynchronising)
        {
            return;
        }

        // A non-user mode only resets the flag and returns, so exactly one triggering change is
        // ignored after another part of the add-in sets a different mode.
        if (Data.Mode != Mode.User)
        {
            Data.Mode = Mode.User;
            return;
        }

        _document = data.GetDocument();
        // Only storages hosted on the active view that contain at least one InvalidElementId mark
        // count here; storages on other views go down the quiet path below.
        List<Element> crossLineDataStorages = GetModifiedCrossLineDataStorages(_document.ActiveView);
        if (!crossLineDataStorages.Any())
        {
            // With nothing modified in the active view, every storage with broken marks gets them
            // overwritten with int.MinValue ids and nothing is deleted. This stops the same
            // entries from being matched as InvalidElementId again later.
            List<Element> allSavedCrossLines = GetAllCrossLineDataStorages();
            foreach (Element crossLineDataStorage in allSavedCrossLines)
            {
                List<int> invalidElevationMarksIndexes = GetInvalidElevationMarksIndexes(crossLineDataStorage);
                SetInvalidSavedElevationMarkIndexes(
                    crossLineDataStorage,
                    invalidElevationMarksIndexes,
                    int.MinValue);
            }
        }
        else
        {
            // The dialog appears at most once per Execute call, and never again once the user has
            // ticked the verification box, because the answer is then cached in _alwaysUpgrade.
            bool alwaysUpgrade = _alwaysUpgrade ?? GetWarning();
            View3D temp3dView = null;
            foreach (Element element in crossLineDataStorages) 
            {
                List<int> invalidElevationMarksIndexes = GetInvalidElevationMarksIndexes(element);
                if (!alwaysUpgrade)
                {
                    SetInvalidSavedElevationMarkIndexes(element, invalidElevationMarksIndexes, int.MinValue);
                }
                else
                {
                    // The temporary 3D view is created lazily, so it exists only when at least one
                    // storage is actually cleaned up, and it is shared by every storage in this
                    // pass.
                    temp3dView = temp3dView ?? GetTemporaryFloor3DView(_document);
                    // Находим по индексам высоты.
                    List<XYZ> invalidElevationMarks
                        = GetInvalidElevationMarks(element, invalidElevationMarksIndexes);
                    // Получаем перекрытия.
                    List<ElementId> invalidFloorReferences
                        = GetInvalidFloorReferences(invalidElevationMarks, temp3dView);
                    // Чистим перекрытия.
                    List<int> invalidFloors
                        = GetInvalidFloors(element, invalidFloorReferences, temp3dView);
                    // Удаляем их из документа.
                    List<ElementId> invalidFloorIds
                        = GetInvalidFloorsIds(element, invalidFloors);
                    // An empty id list means nothing should be deleted, so the Delete call is
                    // skipped.
                    if (invalidFloorIds.Any())
                    {
                        _document.Delete(invalidFloorIds);
                    }

                    // Затем освобождаем их от хранимых индексов.
                    SetInvalidSavedElevationMarkIndexes(element, invalidFloors, int.MinValue);

                    // А также очищаем хранимые ссылки на перекрытия на вьюхах.
                    SetInvalidSavedReferences(element, invalidFloorReferences);
                }
            }
            
            // А затем удаляем временный 3д вид.
            if (temp3dView != null)
            {
                // The temporary view is deleted only after all ray casts are done, because
                // ReferenceIntersector needs it while the storages are processed.
                _document.Delete(temp3dView.Id);
            }
            
            // Mode is set to User after this pass's deletions and entity writes, so a change that
            // arrives later is processed normally.
            Data.Mode = Mode.User;
        }
    }

    /// <summary>
    /// Возвращает идентификатор обновляющего объекта.
    /// </summary>
    /// <returns>Уникальный идентификатор данного обновляющего элементов.</returns>
    public UpdaterId GetUpdaterId()
    {
        return _id;
    }

    /// <summary>
    /// Возвращает приоритет обновляющего объекта.
    /// </summary>
    /// <returns>Значение, определяющее очерёдность обработки данного обновляющего элементов.</returns>
    public ChangePriority GetChangePriority()
    {
        return ChangePriority.Annotations;
    }

    /// <summary>
    /// Возвращает имя обновляющего объекта.
    /// </summary>
    /// <returns>Строковое имя данного обновляющего элементов.</returns>
    public string GetUpdaterName()
    {
        return LangItem.str_d17ebaeac632441ebb75c28a6f99b24d5;
    }

    /// <summary>
    /// Возвращает подробности обновляющего объекта.
    /// </summary>
    /// <returns>Строковое описание данного обновляющего элементов.</returns>
    public string GetAdditionalInformation()
    {
        return string.Empty.Locale(LangItem.str_117dd06de2f7483fa4c99bf1cca004061);
    }

    /// <summary>
    /// Возвращает фильтр элементов, на которые реагирует обновляющий объект.
    /// </summary>
    public ElementFilter GetFilter()
    {
        var filters = new List<ElementFilter>();
        filters.Add(_queryFactory.CreateIsogypsumElevationTextNotesFilter());
        filters.Add(_queryFactory.CreateIsogypsumWithTextNoteIdentityFilter());
        // Curve elements are watched only when they carry an entity of the curve schema. Any other
        // curve does not trigger the updater.
        filters.Add(new LogicalAndFilter(
            new ElementClassFilter(typeof(CurveElement)),
            new ExtensibleStorageFilter(new Guid(Resources.CurveSchemaId))));
        return new LogicalOrFilter(filters);
    }

    /// <summary>
    /// Возвращает тип изменений, которые влияют на работу обновляющего объекта.
    /// </summary>
    public ChangeType GetChangeType()
    {
        // Only additions and deletions trigger Execute. Geometry or parameter edits on the
        // filtered elements do not.
        return ChangeType.ConcatenateChangeTypes(
            Element.GetChangeTypeElementAddition(),
            Element.GetChangeTypeElementDeletion());
    }

    /// <summary>
    /// Обрабатывает событие начала синхронизации Revit документа с центральной моделью.
    /// </summary>
    /// <param name="doc">Документ Revit, предоставляющий данные события.</param>
    /// <param name="e">Аргументы события, содержащие действия с локальной моделью.</param>
    public void SynchronisationStarted(object doc, DocumentSynchronizingWithCentralEventArgs e)
    {
        _isSynchronising = true;
    }

    /// <summary>
    /// Обрабатывает событие окончания синхронизации Revit документа с центральной моделью.
    /// </summary>
    /// <param name="doc">Документ Revit, предоставляющий данные события.</param>
    /// <param name="e">Аргументы события, содержащие действия с локальной моделью.</param>
    public void SynchronisationFinished(object doc, DocumentSynchronizedWithCentralEventArgs e)
    {
        _isSynchronising = false;
    }

    /// <summary>
    /// Возвращает идентификаторы перекрытий, привязанных к недействительным индексам.
    /// </summary>
    /// <param name="infoStoringAnnotation">Аннотация, хранящая связи отметок и перекрытий.</param>
    /// <param name="invalidFloors">Индексы недействительных привязок.</param>
    /// <returns>Id перекрытий для удаления.</returns>
    private List<ElementId> GetInvalidFloorsIds(
        Element infoStoringAnnotation,
        List<int> invalidFloors)
    {
        var schema = Schema.Lookup(new Guid(Resources.CrossLineSchemaId));
        var entity = infoStoringAnnotation.GetEntity(schema);
        // A storage without this schema's entity returns an empty list, so nothing gets deleted
        // for it.
        if (entity.Schema == null)
        {
            return new List<ElementId>();
        }

        var floorIds = entity.Get<IList<ElementId>>(LangItem.str_4f4ae1b732464fb6bb8919324bd331e41).ToList();
        // Index i in the stored id list matches index i in invalidFloors, so both lists must stay
        // the same length and order. Entries that are InvalidElementId are left out so that Delete
        // only receives real ids.
        return floorIds
            .Where((id, index) => invalidFloors.Contains(index))
            .Where(id => !id.Equals(ElementId.InvalidElementId))
            .ToList();
    }

    /// <summary>
    /// Удаляет из хранилища данных ссылки на перекрытия, которые больше не актуальны.
    /// </summary>
    /// <param name="element">Аннотация, относящаяся к хранилищу данных.</param>
    /// <param name="invalidReferences">Недействительные ссылки на перекрытия.</param>
    private void SetInvalidSavedReferences(Element element, List<ElementId> invalidReferences)
    {
        var schema = Schema.Lookup(new Guid(Resources.CrossLineSchemaId));
        var entity = element.GetEntity(schema);
        if (entity == null)
        {
            return;
        }

        // Except also removes duplicate ids, so the saved list can shrink by more than the number
        // of invalid references.
        var savedReferences = entity.Get<IList<ElementId>>(LangItem.str_26bce41ec57c4c71b5dfe9644feee780).ToList();
        IList<ElementId> validReferences = savedReferences
            .Except(invalidReferences)
            .ToList();
        entity.Set<IList<ElementId>>(LangItem.str_26bce41ec57c4c71b5dfe9644feee780, validReferences);
        element.SetEntity(entity);
    }

    /// <summary>
    /// Возвращает аннотации, связанные с модифицированными хранилищами данных,
    /// содержащих маркеры высот
    /// для привязки перекрытий, изоотметок и лесенок к маркам высот.
    /// </summary>
    /// <param name="activeView">Активный вид в Revit</param>
    /// <returns>Список аннотаций.</returns>
    private List<Element> GetModifiedCrossLineDataStorages(View activeView)
    {
        var filter = _queryFactory.CreateCrossLineDataStoragesFilter();
        var result = new FilteredElementCollector(_document)
            .WherePasses(filter)
            .Where(element => IsModifiedCrossLineDataStorage(element, activeView))
            .ToList();
        return result;
    }

    /// <summary>
    /// Определяет, относится ли хранилище данных к активному виду и содержит ли недействительные отметки.
    /// </summary>
    /// <param name="element">Аннотация, относящаяся к хранилищу данных.</param>
    /// <param name="activeView">Активный вид в Revit.</param>
    /// <returns>True, если хранилище модифицировано, иначе false.</returns>
    private bool IsModifiedCrossLineDataStorage(Element element, View activeView)
    {
        var storage = element.GetEntity(Schema.Lookup(new Guid(Resources.CrossLineSchemaId)));
        if (storage.Schema == null)
        {
            return false;
        }

        var elevationMarkIds = storage.Get<IList<ElementId>>(LangItem.str_4f4ae1b732464fb6bb8919324bd331e41).ToList();
        var hostView = storage.Get<ElementId>(LangItem.str_8b463d217af34d7ba289b7880946cbab1);

        // A storage hosted on any view other than the active one is never treated as modified
        // here, even when its marks are broken.
        if (hostView != activeView.Id)
        {
            return false;
        }

        return elevationMarkIds.Any(id => id.Equals(ElementId.InvalidElementId));
    }
    
    /// <summary>
    /// Возвращает все аннотации, связанные с хранилищами данных,
    /// содержащих маркеры высот
    /// для привязки перекрытий, изоотметок и лесенок к маркам высот.
    /// </summary>
    /// <returns>Список аннотаций.</returns>
    private List<Element> GetAllCrossLineDataStorages()
    {
        var filter = _queryFactory.CreateCrossLineDataStoragesFilter();
        var result = new FilteredElementCollector(_document)
            .WherePasses(filter)
            .Where(HasInvalidElevationMarks)
            .ToList();
        return result;
    }

    /// <summary>
    /// Определяет, содержит ли хранилище данных недействительные отметки.
    /// </summary>
    /// <param name="element">Аннотация, относящаяся к хранилищу данных.</param>
    /// <returns>True, если есть недействительные отметки, иначе false.</returns>
    private bool HasInvalidElevationMarks(Element element)
    {
        var storage = element.GetEntity(Schema.Lookup(new Guid(Resources.CrossLineSchemaId)));
        if (storage.Schema == null)
        {
            return false;
        }

        var elevationMarkIds = storage.Get<IList<ElementId>>(LangItem.str_4f4ae1b732464fb6bb8919324bd331e41).ToList();
        storage.Get<ElementId>(LangItem.str_8b463d217af34d7ba289b7880946cbab1);
        return elevationMarkIds.Any(id => id.Equals(ElementId.InvalidElementId));
    }

    /// <summary>
    /// Отображает пользователю диалоговое окно с предупреждением об обновлении под центровочными маркерами.
    /// </summary>
    /// <returns>
    /// True, если пользователь подтвердит своё намерение об обновлении под центровочными маркерами,
    /// иначе false.
    /// </returns>
    public bool GetWarning()
    {
        // The dialog defaults to No and cannot be cancelled, so closing it without choosing still
        // returns a definite yes or no.
        var dialog = new TaskDialog(string.Empty.Locale(LangItem.str_f88cbb2e0c5c46939774eb147196f7d91))
        {
            MainContent = string.Empty.Locale(LangItem.str_47a8363a02fe453aa14860aef09135251),
            MainIcon = TaskDialogIcon.TaskDialogIconWarning,
            CommonButtons = TaskDialogCommonButtons.Yes
                            | TaskDialogCommonButtons.No,
            DefaultButton = TaskDialogResult.No,
            AllowCancellation = false,
            VerificationText =
                string.Empty.Locale(LangItem.str_e5cd7c51a64b45bc8f53d9bbec3d906d1),
            TitleAutoPrefix = false
        };

        var result = dialog.Show();
        var updateResult = result == TaskDialogResult.Yes;
        // The answer is stored only when the verification box is ticked. Otherwise the user is
        // asked again on the next pass with modified storages.
        var storeSettings = dialog.WasVerificationChecked();
        if (storeSettings)
        {
            _alwaysUpgrade = updateResult;
        }

        return updateResult;
    }

    /// <summary>
    /// Сохраняет информацию о том, что следующие элементы с хранилищами данных
    /// с привязками отметок высот удалены.
    /// </summary>
    /// <param name="element">Аннотация относящаяся к хранилищу данных с индексами отметок высот.</param>
    /// <param name="indexes">Индексы повраждённых высот.</param>
    /// <param name="replacementValue">Значение, которым помечаются обработанные индексы.</param>
    private void SetInvalidSavedElevationMarkIndexes(Element element, IEnumerable<int> indexes, int replacementValue)
    {
        var schema = Schema.Lookup(new Guid(Resources.CrossLineSchemaId));
        var entity = element.GetEntity(schema);
        if (entity.Schema == null)
        {
            return;
        }

        var floorIndexes = entity.Get<IList<ElementId>>(LangItem.str_4f4ae1b732464fb6bb8919324bd331e41).ToList();

        // Positions stay fixed: only the listed indexes are replaced, so the index links kept by
        // the other lists stay aligned. For example, ids [5, -1, 7] with index 1 become [5,
        // MinValue, 7].
        IList<ElementId> invalidFloorIndexes = floorIndexes
            .Select((value, index) => indexes.Contains(index) ? new ElementId(replacementValue) : value)
            .ToList();
        entity.Set<IList<ElementId>>(LangItem.str_4f4ae1b732464fb6bb8919324bd331e41, invalidFloorIndexes);
        element.SetEntity(entity);
    }

    /// <summary>
    /// Возвращает 3д вид для обнаружения лучом пересечений перекрытий.
    /// </summary>
    /// <param name="doc">Файл Revit.</param>
    /// <returns>3в вид.</returns>
    private View3D GetTemporaryFloor3DView(Document doc)
    {
        var viewFamilyType = new FilteredElementCollector(doc)
            .OfClass(typeof(ViewFamilyType))
            .Cast<ViewFamilyType>()
            .FirstOrDefault(v => v.ViewFamily == ViewFamily.ThreeDimensional);
        // This assumes the document has a 3D view family type. With none, FirstOrDefault returns
        // null and reading .Id on it throws.
        var temp3dView = View3D.CreateIsometric(doc, viewFamilyType.Id);
        return temp3dView;
    }

    /// <summary>
    /// Возвращает точки на высотных отметках, совпавших с индексами плохих индексов.
    /// </summary>
    /// <param name="infoStoringAnnotation">Аннотация, хранящая связи отметок и перекрытий.</param>
    /// <param name="invalidElevationMarksIndexes">Плохие индексы.</param>
    /// <returns>Точки хай-лайта отметок.</returns>
    private List<XYZ> GetInvalidElevationMarks(
        Element infoStoringAnnotation,
        List<int> invalidElevationMarksIndexes)
    {
        var schema = Schema.Lookup(new Guid(Resources.CrossLineSchemaId));
        var entity = infoStoringAnnotation.GetEntity(schema);
        var pointsOrigin = new List<XYZ>();
        // A missing entity or field yields an empty point list, so no ray is cast and no floor is
        // found for that storage.
        try
        {
            var invalidElevationMarks = entity.Get<IList<XYZ>>(
                LangItem.str_8e20623fa3824828a6fb4e1bef313efb1,
                UnitTypeId.Feet)
                .ToList();

            // Points are picked by the same indexes as the broken mark ids, so the point list and
            // the id list must stay in the same order.
            pointsOrigin = invalidElevationMarks
                .Where((mark, index) => invalidElevationMarksIndexes.Contains(index))
                .ToList();
        } catch
        {
            pointsOrigin = new List<XYZ>();
        }
        return pointsOrigin;
    }

    /// <summary>
    /// Возвращает референсы перекрытий, которые больше не актуальны.
    /// </summary>
    /// <param name="invalidElevationMarks">Недействительные высотные метки.</param>
    /// <param name="temp3dView">3д вид, привязанный к лучу.</param>
    /// <returns>Id перекрытий для удаления.</returns>
    private List<ElementId> GetInvalidFloorReferences(
        List<XYZ> invalidElevationMarks,
        View3D temp3dView)
    {
        var filter = new ElementClassFilter(typeof(Floor));
        var referenceIntersector = new ReferenceIntersector(
            filter,
            FindReferenceTarget.Face,
            temp3dView);

        var invalidFloorReferences = new List<ElementId>();
        foreach (var invalidMark in invalidElevationMarks)
        {
            // Пускаем луч вниз от точки метки.
            var result = referenceIntersector.FindNearest(
                invalidMark,
                XYZ.BasisZ.Negate());
            if (result == null || !result.IsValidObject)
            {
                continue;
            }

            invalidFloorReferences.Add(result.GetReference().ElementId);
        }

        return invalidFloorReferences;
    }
    
    /// <summary>
    /// Возвращает индексы недействительных отметок высот в хранилище данных.
    /// </summary>
    /// <param name="infoStoringAnnotation">Аннотация данных.</param>
    /// <returns>Список индексов.</returns>
    private List<int> GetInvalidElevationMarksIndexes(Element infoStoringAnnotation)
    {
        var schema = Schema.Lookup(new Guid(Resources.CrossLineSchemaId));
        var entity = infoStoringAnnotation.GetEntity(schema);
        if (entity.Schema == null)
        {
            return new List<int>();
        }

        // Отличаем нужное по индексам.
        var buildMarkIndexes = entity.Get<IList<ElementId>>(LangItem.str_4f4ae1b732464fb6bb8919324bd331e41).ToList();
        var invalidElevationMarksIndexes = new List<int>();
        for (int h = 0;
            h < buildMarkIndexes.Count;
            h++)
        {
            // Only entries equal to InvalidElementId count. Entries already overwritten with
            // int.MinValue are skipped, so a handled index is not reported again.
            if (!buildMarkIndexes[h].Equals(ElementId.InvalidElementId))
            {
                continue;
            }

            invalidElevationMarksIndexes.Add(h);
        }

        return invalidElevationMarksIndexes;
    }
}
