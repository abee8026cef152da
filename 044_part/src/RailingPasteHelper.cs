/*
 * Caches the railings tied to a set of walls and later re-runs the railing command so each cached
 * railing also covers another wall. LoadRailings must run first: it keeps the walls' document and
 * gathers railings from two sources, unique ids stored in each wall's extensible-storage entity
 * and the wall's dependent Railing elements. It then groups them and records each one with its
 * stored options and source wall ids in railingEntries. PasteRailings reads those entries and, for
 * each one, runs TestCommand.MainCommand in its own transaction on the surviving source walls plus
 * the given wall. An error for one wall or railing skips only that item.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteRailing.MainLogic;
using PasteRailing.Storages;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Класс кеширования Railing для выделенных стен
/// </summary>
internal sealed partial class RailingPasteHelper
{
    /// <summary>
    /// Документ
    /// </summary>
    private Document document = null;

    /// <summary>
    /// Кешированные ограждения для выделенных стен
    /// </summary>
    public List<(Railing Railing, List<string> WallIds, WallRailingOptions Options)> railingEntries = new
        List<(Railing Railing, List<string> WallIds, WallRailingOptions Options)>();

    public RailingPasteHelper()
    {
    }

    /// <summary>
    /// Кеширование
    /// </summary>
    /// <param name="walls">Список с выделенными стенами для кеширования</param>
    public void LoadRailings(List<Wall> walls)
    {
        // If CollectionUtil.mc rejects the walls, document stays null and nothing is cached, so a
        // later PasteRailings finds no entries and does nothing.
        if (!CollectionUtil.mc(walls))
        {
            return;
        }

        // The first wall's document is used for every wall and later for ToElement,
        // IsValidElement, GetElementId and the paste transactions.
        document = walls.First().Document;
        // If the schema is not registered in this document, the method returns before the loop, so
        // dependent railings are not collected either.
        var schema = Schema.Lookup(new Guid(StringDecoder.aza(117541970)));
        if (schema == null)
        {
            return;
        }

        var railings = new List<Railing>();
        // The enumerator is walked by hand and disposed in the finally block below, even if an
        // exception escapes the loop.
        var enumerator = walls.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                // The current wall is held in a WallHolder, whose selector is passed to Select for
                // the dependent-element ids below.
                var wallHolder = new WallHolder { Wall = enumerator.Current };
                var entity = wallHolder.Wall.GetEntity(schema);
                var isValidObject = entity?.IsValidObject;
                // GetValueOrDefault turns a null entity into false, so the entity is read only
                // when it exists, is a valid object and reports IsValid.
                var hasEntity = isValidObject.GetValueOrDefault() && entity.IsValid();
                if (hasEntity)
                {
                    try
                    {
                        // The stored strings are unique ids resolved through ToElement. The two
                        // cached filters run before Cast<Railing>. An exception here drops only
                        // this wall's stored ids, and the dependent-element lookup below still
                        // runs.
                        var railingIds = entity.Get<IList<string>>(StringDecoder.aza(117542333)).ToList();
                        railings.AddRange(railingIds.Select(ToElement)
                            .Where(LambdaCache.IsNotNullFilter ??= LambdaCache.Instance.bbu)
                            .Where(LambdaCache.IsValidFilter ??= LambdaCache.Instance.bbv)
                            .Cast<Railing>().ToList());
                    }
                    catch (Exception)
                    {
                    }
                }

                try
                {
                    // Railings that Revit lists as dependents of the wall are also collected.
                    // OfType keeps only results that really are Railing.
                    var dependentRailings = wallHolder.Wall.GetDependentElements(new ElementClassFilter(typeof(Railing)))
                        .Select(wallHolder.bbx).OfType<Railing>().ToList();
                    railings.AddRange(dependentRailings);
                }
                catch
                {
                }
            }
        }
        finally
        {
            enumerator.Dispose();
        }

        // A railing can be reached both from storage and as a dependent. The list is grouped with
        // the cached key selector, and one railing is taken per group.
        railings = railings.GroupBy(LambdaCache.GetRailingId ??= LambdaCache.Instance.bbu)
            .Select(LambdaCache.FirstRailingGroup ??= LambdaCache.Instance.bbu).ToList();
        foreach (var railing in railings)
        {
            try
            {
                // Options and source wall ids are read from the railing's own storage. If either
                // read throws, that railing gets no entry.
                var options = RailingOptionsStorage.Get(railing);
                var wallIds = RailingIdentityStorageV2.Get(railing).ToList();
                // railingEntries is never cleared, so calling LoadRailings again appends to the
                // earlier entries.
                railingEntries.Add((railing, wallIds, options));
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Обновить источники ограждений для выделенной стены по ID ограждения
    /// </summary>
    /// <param name="wall">Стена для обновления источника ограждения</param>
    public void PasteRailings(Wall wall)
    {
        // A null wall or a cache that CollectionUtil.mc rejects means there is nothing to paste.
        if (wall == null || !CollectionUtil.mc(railingEntries))
        {
            return;
        }

        foreach (var entry in railingEntries)
        {
            try
            {
                // Stored wall ids whose elements no longer resolve are dropped before the target
                // wall is appended. For example, stored ids A and B with B deleted, pasted onto
                // wall W, give [A, W].
                var wallIds = entry.WallIds.Where(IsValidElement).Select(GetElementId).ToList();
                wallIds.Add(wall.Id);
                // Each entry gets its own transaction, so an exception in one entry skips its
                // Commit without affecting the others.
                using var transaction = new Transaction(document);
                // The failure handler is attached to the transaction before it starts.
                PasteRailing.Common.FailureProcesors.ErrorSwallower.Set(transaction);
                transaction.Start(StringDecoder.aza(117542317));
                var testCommand = new PasteRailing.Command.TestCommand();
                // MainCommand receives the document, the combined wall id list and the options
                // stored with this railing.
                testCommand.MainCommand(document, wallIds, entry.Options);
                transaction.Commit();
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Преобразовать string в Element
    /// </summary>
    /// <param name="uniqueId">String для преобразования</param>
    private Element ToElement(string uniqueId)
    {
        // Revit's GetElement returns null for a unique id that is not in the document. Such
        // results are then passed to the filters in LoadRailings.
        return document.GetElement(uniqueId);
    }

    /// <summary>
    /// Проверка на допустимость элемента Revit
    /// </summary>
    /// <param name="uniqueId">Проверяемый элемент</param>
    /// <returns>True - если элемент существует и действителен</returns>
    private bool IsValidElement(string uniqueId)
    {
        // The element is looked up twice, and GetElementId looks it up a third time. Only ids that
        // pass this check reach GetElementId.
        return document.GetElement(uniqueId) != null && document.GetElement(uniqueId).IsValidObject;
    }

    /// <summary>
    /// Получить ID элемента
    /// </summary>
    /// <param name="uniqueId">Элемент для получения ID</param>
    private ElementId GetElementId(string uniqueId)
    {
        return document.GetElement(uniqueId).Id;
    }

    [Serializable]
    private sealed partial class LambdaCache
    {
        /// <summary>
        /// Each delegate field starts null and is assigned with ??= at its first use, so later
        /// calls reuse the same delegate.
        /// </summary>
        public static readonly LambdaCache Instance = new LambdaCache();
        public static Func<Element, bool> IsNotNullFilter;
        public static Func<Element, bool> IsValidFilter;
        public static Func<Railing, ElementId> GetRailingId;
        public static Func<IGrouping<ElementId, Railing>, Railing> FirstRailingGroup;
    }

    private sealed partial class WallHolder
    {
        public Wall Wall;
    }
}
