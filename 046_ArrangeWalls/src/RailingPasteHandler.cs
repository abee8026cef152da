/*
 * Saves railings tied to walls together with their settings, and later reapplies them to a wall.
 * CollectRailings must run first, because it sets the document and fills the list that
 * PasteRailingsToWall walks. Railings come from unique ids stored in a wall's extensible-storage
 * entity and from the wall's dependent elements. Failures at each step are swallowed and only
 * leave railings out.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteRailing.Command;
using PasteRailing.Common.FailureProcesors;
using PasteRailing.MainLogic;
using PasteRailing.Storages;
using System;
using System.Collections.Generic;
using System.Linq;

sealed class RailingPasteHandler
{
    private Document doc = null;
    /// <summary>
    /// Each entry holds the railing, the unique ids from its identity storage and its options.
    /// Entries are appended, so repeated calls add to earlier ones.
    /// </summary>
    private List<(Railing Railing, List<string> Ids, WallRailingOptions Options)> railings = new List<(Railing Railing, List<string> Ids, WallRailingOptions Options)>();

    /// <summary>
    /// 收集墙上关联的栏杆及其设置
    /// </summary>
    public void CollectRailings(IEnumerable<Wall> walls)
    {
        try
        {
            if (!walls.Any())
            {
                return;
            }
            doc = walls.First().Document;
            // Without the schema nothing is collected, although the document has already been set.
            Schema schema = Schema.Lookup(new Guid(StringPool.Get2(-430928353)));
            if (schema == null)
            {
                return;
            }
            List<Railing> found = new List<Railing>();
            foreach (Wall wall in walls)
            {
                Entity entity = wall.GetEntity(schema);
                if ((entity?.IsValidObject ?? false) && entity.IsValid())
                {
                    try
                    {
                        List<string> ids = entity.Get<IList<string>>(StringPool.Get2(-430928184)).ToList();
                        // The cast throws if a stored id resolves to a non-railing, and the catch
                        // then skips that wall's whole stored list.
                        found.AddRange(ids.Select(GetElement).Where(u => u != null).Where(u => u.IsValidObject).Cast<Railing>().ToList());
                    }
                    catch (Exception)
                    {
                    }
                }
                try
                {
                    List<Railing> dependents = wall.GetDependentElements(new ElementClassFilter(typeof(Railing)))
                        .Select(id => wall.Document.GetElement(id)).OfType<Railing>().ToList();
                    found.AddRange(dependents);
                }
                catch
                {
                }
            }
            // A railing found both in storage and as a dependent is kept once, by element id.
            found = found.GroupBy(u => u.Id).Select(g => g.First()).ToList();
            foreach (Railing railing in found)
            {
                try
                {
                    WallRailingOptions options = RailingOptionsStorage.Get(railing);
                    List<string> ids = RailingIdentityStorageV2.Get(railing).ToList();
                    railings.Add((railing, ids, options));
                }
                catch (Exception)
                {
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// 将收集的栏杆重新布置到墙上
    /// </summary>
    public void PasteRailingsToWall(Wall wall)
    {
        if (!(wall?.IsValidObject ?? false) || !CollectionHelper.HasItems(railings))
        {
            return;
        }
        foreach (var item in railings)
        {
            Transaction t = null;
            try
            {
                // Stored ids that no longer resolve to a valid element are dropped, and the wall
                // id is appended last.
                List<ElementId> ids = item.Ids.Where(IsValidElement).Select(GetElementId).ToList();
                ids.Add(wall.Id);
                t = new Transaction(doc);
                ErrorSwallower.Set(t);
                // A transaction is started only when the document is not already modifiable, and
                // it is committed only if it was started here.
                if (!doc.IsModifiable)
                {
                    t.Start(StringPool.Get2(-430928168));
                }
                TestCommand command = new TestCommand();
                command.MainCommand(doc, ids, item.Options);
                if (t.HasStarted())
                {
                    t.Commit();
                }
            }
            catch (Exception)
            {
                // On failure, only a transaction started here and still open is rolled back, and
                // the loop moves on to the next railing.
                if (t != null && t.HasStarted() && !t.HasEnded())
                {
                    t.RollBack();
                }
            }
            finally
            {
                t?.Dispose();
            }
        }
    }

    private Element GetElement(string uniqueId)
    {
        return doc.GetElement(uniqueId);
    }

    private bool IsValidElement(string uniqueId)
    {
        return doc.GetElement(uniqueId) != null && doc.GetElement(uniqueId).IsValidObject;
    }

    /// <summary>
    /// This is called only on ids that passed IsValidElement, so Id is read without a null check.
    /// </summary>
    private ElementId GetElementId(string uniqueId)
    {
        return doc.GetElement(uniqueId).Id;
    }
}
