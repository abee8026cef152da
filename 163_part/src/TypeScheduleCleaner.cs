/*
 * Prepares a document before types are copied into it. In one transaction it deletes every
 * material. Then, for floors, roofs and, where supported, toposolids, it deletes every element
 * type of the category except the last one collected, and renames that survivor so its name
 * differs from the source elements of that category.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class TypeScheduleCleaner
    : IElementBatchUpdater
{
    private readonly ApplicationBase _application;
    public TypeScheduleCleaner(ApplicationBase application)
    {
        _application = application;
    }
    public void CleanupElements(Document smartDocument, Element[] plantElements)
    {
        // Both steps share one transaction and commit together; an exception before Commit leaves
        // the transaction uncommitted when it is disposed.
        using (var transaction = new Transaction(smartDocument))
        {
            transaction.Start("DataManager : delete Uniformat Code Parameter Values");

            DeleteAllUniformatDefinitions(smartDocument);
            RemoveRedundantTypes(smartDocument, plantElements);

            transaction.Commit();
        }
    }

    private void RemoveRedundantTypes(
        Document document,
        Element[] plantElements)
    {
        var categories = GetCategories();
        // Source element names are grouped by category; GetUniqueName avoids these names when
        // renaming.
        var namesByCategory = plantElements
            .GroupBy(z => z.Category.BuiltInCategory)
            .ToDictionary(z => z.Key, z => new HashSet<string>(z.Select(e => e.Name)));

        foreach (var category in categories)
        {
            var categoryTypes = new FilteredElementCollector(document)
                .WhereElementIsElementType()
                .Where(z => z.Category != null)
                .Where(z => z.Category.BuiltInCategory == category)
                .ToList();
            // Every type but the last collected is marked for deletion, and Math.Max keeps the
            // count at zero for an empty category. With three floor types, the first two go and
            // the third stays.
            var redundantIds = categoryTypes
                .GetRange(0, Math.Max(0, categoryTypes.Count - 1))
                .Select(z => z.Id)
                .ToList();

            if (CollectionChecks.IsNotEmpty(redundantIds))
            {
                foreach (var id in redundantIds)
                {
                    // A type that fails to delete is skipped silently, and the loop goes on.
                    try
                    {
                        document.Delete(id);
                    }
                    catch
                    {
                    }
                }
            }

            // Only categories present among the source elements get the rename.
            if (namesByCategory.TryGetValue(category, out var usedNames))
            {
                var lastType = categoryTypes.LastOrDefault();
                if (lastType != null)
                {
                    var newName = GetUniqueName(lastType.Name, usedNames);
                    lastType.Name = newName;
                }
            }
        }
    }

    private string GetUniqueName(string name, HashSet<string> usedNames)
    {
        return new UniqueNameGenerator().GenerateUniqueName(name, usedNames);
    }

    private IList<BuiltInCategory> GetCategories()
    {
        var categories = new List<BuiltInCategory>
        {
            BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_Roofs
        };
        if (_application.SupportsToposolid())
            AddToposolidCategory(categories);
        return categories;
    }

    private void AddToposolidCategory(List<BuiltInCategory> categories)
    {
        categories.Add(BuiltInCategory.OST_Toposolid);
    }

    private void DeleteAllUniformatDefinitions(Document document)
    {
        var matCol = new FilteredElementCollector(document)
            .OfClass(typeof(Material))
            .ToElementIds();
        // Delete is skipped when the document holds no materials.
        if (!matCol.Any())
            return;
        document.Delete(matCol);
    }
}
