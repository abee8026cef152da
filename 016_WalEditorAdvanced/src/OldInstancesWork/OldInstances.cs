/*
 * Replaces opening instances hosted in walls with instances of a new family and records the result
 * in per-wall storage. Each old instance's name holds a host wall id and a top or bottom flag,
 * which getId parses. The id is used to find the wall and to drop instances whose wall is not in
 * the caller's set. For each kept instance, the old void cut is removed and a new instance is
 * created with the same sill height. The new instance cuts the same wall and is grouped by wall
 * into bottom and top lists. Old instances or families are then deleted and each wall's lists are
 * saved to storage.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
#nullable disable
namespace WalEditorAdvanced.OldInstancesWork;

public static class OldInstances
{
    /// <summary>
    /// Only the wall of each tuple is read; walls for which GetInstanceIds returns null add
    /// nothing, and an empty input gives an empty list.
    /// </summary>
    public static List<ElementId> GetOldInstances(List<(Wall wall, List<Solid> upper, List<Solid> lower)> lst)
    {
        var list = new List<ElementId>();
        if (lst.Count == 0)
        {
            return list;
        }

        _ = lst[0].wall.Document;
        foreach (var (val, t, val3) in lst)
        {
            var instanceIds = WallEditorAdvanced.GetInstanceIds(val);
            if (instanceIds != null)
            {
                list.AddRange(instanceIds);
            }
        }

        return list;
    }

    /// <summary>
    /// Replaces every instance of the named old families whose host wall appears in sec, inside a
    /// single transaction, so creation, deletion and storage writes commit together.
    /// </summary>
    public static void ChangeOldInstancesToNew(Document doc, List<(Wall, List<Solid>, List<Solid>)> sec, Family newfam, List<Family> oldfams)
    {
        var list = new List<FamilyInstance>();
        foreach (var oldfam in oldfams)
        {
            // Families are matched by name, so every instance of any family sharing an old
            // family's name is gathered.
            var familyInstancesWithSpecificFamily = GetFamilyInstancesWithSpecificFamily(doc, oldfam.Name);
            if (familyInstancesWithSpecificFamily.Count > 0)
            {
                list.AddRange(familyInstancesWithSpecificFamily);
            }
        }

        var list2 = new List<(Wall, List<FamilyInstance>, List<FamilyInstance>)>();
        var transaction = new Transaction(doc, "Замена параметрических проемов");
        transaction.Start();
        new List<FamilyInstance>();
        for (var i = 0; i < list.Count; i++)
        {
            // The new type is the one in newfam whose name equals the old instance's Name;
            // instances with no such type are skipped and left in place.
            var familySymbol = FindFamilySymbolByFamilyName(doc, newfam.Name, list[i].Name);
            if (familySymbol == null)
            {
                continue;
            }

            // A symbol must be active before an instance of it can be placed.
            if (!familySymbol.IsActive)
            {
                familySymbol.Activate();
            }

            var isTop = false;
            // For a name containing "Y: " such as "42T…", getId returns id 42 with isTop true;
            // names that parse to nothing are skipped.
            var id = getId(list[i].Name, ref isTop);
            if (!(id != null))
            {
                continue;
            }

            var wall = doc.GetElement(id) as Wall;
            if (wall == null || !sec.Select((a) => a.Item1).ToList().ToIds()
                    .Contains(wall.Id))
            {
                continue;
            }

            // Sill height is read before the old cut is removed and the old families are deleted,
            // so the new instance can take the same height.
            var value = list[i].get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).AsDouble();
            if (InstanceVoidCutUtils.InstanceVoidCutExists(wall, list[i]))
            {
                InstanceVoidCutUtils.RemoveInstanceVoidCut(doc, wall, list[i]);
            }

            var faminst = doc.Create.NewFamilyInstance(XYZ.Zero, familySymbol,
                Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            faminst.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).Set(value);
            // Results are grouped by wall: Item2 collects bottom instances and Item3 collects top
            // ones, creating the entry on the first instance seen for a wall.
            var num = list2.FindIndex(a => a.Item1.Id == wall.Id);
            if (num != -1)
            {
                if (isTop)
                {
                    list2[num].Item3.Add(faminst);
                }
                else
                {
                    list2[num].Item2.Add(faminst);
                }
            }
            else if (isTop)
            {
                list2.Add((wall, new List<FamilyInstance>(), new List<FamilyInstance> { faminst }));
            }
            else
            {
                list2.Add((wall, new List<FamilyInstance> { faminst }, new List<FamilyInstance>()));
            }

            // Regenerating first gives the new instance up-to-date geometry before it is set to
            // cut the wall.
            doc.Regenerate();
            InstanceVoidCutUtils.AddInstanceVoidCut(doc, wall, faminst);
        }

        if (oldfams.Count > 0)
        {
            var objectIds = oldfams.ToIds();
            doc.Delete(objectIds);
        }

        foreach (var (item, list3, list4) in list2)
        {
            // Run receives the top list before the bottom list, the reverse of the tuple order.
            WalEditorAdvanced.General.SaveToStorageAfterCreateInstanceNewOrExist.Run(item, list4, list3);
            WalEditorAdvanced.General.SaveWallTrackerParametersToStorage.SaveToStorage(item);
        }

        transaction.Commit();
    }

    /// <summary>
    /// Replaces the given instances one at a time: each old type is copied into newfam and the
    /// copied type is placed. Families are then reloaded, and finally old instances and in-place
    /// families are deleted and walls saved in one closing transaction.
    /// </summary>
    public static void ChangeOldInstancesToNew(Document doc, List<Wall> walls, Family newfam, List<FamilyInstance> OldfamilyInstances)
    {
        var list = new List<(Wall, List<FamilyInstance>, List<FamilyInstance>)>();
        var replaced = new List<FamilyInstance>();
        var list2 = new List<Family>();
        for (var i = 0; i < OldfamilyInstances.Count; i++)
        {
            var symbol = OldfamilyInstances[i].Symbol;
            if (symbol == null)
            {
                continue;
            }

            var isTop = false;
            var id = getId(OldfamilyInstances[i].Name, ref isTop);
            if (!(id != null))
            {
                continue;
            }

            var wall = doc.GetElement(id) as Wall;
            if (wall == null || !walls.ToList().ToIds().Contains(wall.Id))
            {
                continue;
            }

            // newfam is passed by ref and may come back as a different family. Each result is
            // recorded so the families can be loaded afterwards, with duplicates removed.
            Copier.CopySymbolToAnotherFamily(doc, ref newfam, symbol);
            list2.Add(newfam);
            // First throws if newfam holds no type named like the old one.
            var familySymbol = GetSymbol(newfam, symbol);
            // Each replacement has its own transaction, so it is committed before the next copy;
            // only committed instances are added to replaced.
            var transaction = new Transaction(doc, "Замена параметрических проемов");
            Fn.SetSwallowOption(transaction);
            transaction.Start();
            if (!familySymbol.IsActive)
            {
                familySymbol.Activate();
            }

            var value = OldfamilyInstances[i].get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).AsDouble();
            if (InstanceVoidCutUtils.InstanceVoidCutExists(wall, OldfamilyInstances[i]))
            {
                InstanceVoidCutUtils.RemoveInstanceVoidCut(doc, wall, OldfamilyInstances[i]);
            }

            var faminst = doc.Create.NewFamilyInstance(XYZ.Zero, familySymbol,
                Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            faminst.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).Set(value);
            var num = list.FindIndex(a => a.Item1.Id == wall.Id);
            if (num != -1)
            {
                if (isTop)
                {
                    list[num].Item3.Add(faminst);
                }
                else
                {
                    list[num].Item2.Add(faminst);
                }
            }
            else if (isTop)
            {
                list.Add((wall, new List<FamilyInstance>(), new List<FamilyInstance> { faminst }));
            }
            else
            {
                list.Add((wall, new List<FamilyInstance> { faminst }, new List<FamilyInstance>()));
            }

            doc.Regenerate();
            InstanceVoidCutUtils.AddInstanceVoidCut(doc, wall, faminst);
            replaced.Add(OldfamilyInstances[i]);
            transaction.Commit();
        }

        try
        {
            list2.Where((item) => item != null)
                .Distinct(new FamilyEqualityComparer()).ToList()
                .ForEach(delegate(Family x)
                {
                    doc.LoadFamily(x.GetPath(), new FamilyLoadOptions(), out _);
                });
        }
        catch (Exception ex)
        {
            ex.Message.ToString();
        }

        var transaction2 = new Transaction(doc, "Замена параметрических проемов");
        transaction2.Start();
        // Families are read from the replaced instances before those instances are deleted, since
        // deleted elements can no longer be queried.
        var list3 = replaced.Select((f) => f.Symbol.Family)
            .Where((item) => item != null).ToList();
        if (replaced.Count > 0)
        {
            var objectIds = (from item in replaced
                select item.Id).ToList();
            doc.Delete(objectIds);
        }

        // In-place families are removed only after their instances have been deleted.
        list3.Where((item) => item != null)
            .Where((Family f) => f.IsInPlace).ToList().ForEach(delegate(Family x)
        {
            doc.Delete(x.Id);
        });
        foreach (var (wall2, list4, list5) in list)
        {
            WalEditorAdvanced.General.SaveToStorageAfterCreateInstanceNewOrExist.Run(wall2, list5, list4);
            WalEditorAdvanced.General.SaveWallTrackerParametersToStorage.SaveToStorage(wall2);
        }

        transaction2.Commit();
    }

    /// <summary>
    /// Looks up the copied type by name among the family's symbols in the family's own document.
    /// </summary>
    private static FamilySymbol GetSymbol(Family family, FamilySymbol symbolnew)
    {
        return family.GetFamilySymbolIds().ToList()
            .Select((id) => family.Document.GetElement(id)).ToList()
            .Where((g) => ((Element)g).Name == symbolnew.Name).Cast<FamilySymbol>().First();
    }

    /// <summary>
    /// Scans every family instance in the document and keeps those whose type's family name matches
    /// exactly. The result is empty when nothing matches.
    /// </summary>
    public static List<FamilyInstance> GetFamilyInstancesWithSpecificFamily(Document doc, string familyName)
    {
        var filteredElementCollector = new FilteredElementCollector(doc);
        filteredElementCollector.OfClass(typeof(FamilyInstance));
        var list = new List<FamilyInstance>();
        foreach (var item in filteredElementCollector)
        {
            if (item is FamilyInstance { Symbol: not null } familyInstance && familyInstance.Symbol.Family != null &&
                ((Element)familyInstance.Symbol.Family).Name == familyName)
            {
                list.Add(familyInstance);
            }
        }

        return list;
    }

    /// <summary>
    /// Returns the first symbol matching both family name and type name, or null when none exists.
    /// </summary>
    public static FamilySymbol FindFamilySymbolByFamilyName(Document doc, string familyName, string symbolName)
    {
        var filteredElementCollector = new FilteredElementCollector(doc);
        foreach (var item in filteredElementCollector.OfClass(typeof(FamilySymbol)).ToElements())
        {
            if (item is FamilySymbol { Family: not null } familySymbol &&
                ((Element)familySymbol.Family).Name == familyName && ((Element)familySymbol).Name == symbolName)
            {
                return familySymbol;
            }
        }

        return null;
    }

    /// <summary>
    /// The id is the text before the first 'T' (top) or 'B' (bottom). A "Y: " name is tried first,
    /// so a name containing both markers is taken as top when its 'T' prefix parses.
    /// </summary>
    public static ElementId getId(this string name, ref bool isTop)
    {
        if (name.Contains("Y: ") && long.TryParse(name.Split('T')[0], out long result))
        {
            isTop = true;
            return new ElementId(result);
        }

        if (name.Contains("X: ") && long.TryParse(name.Split('B')[0], out var result2))
        {
            isTop = false;
            return new ElementId(result2);
        }

        return null;
    }
}
