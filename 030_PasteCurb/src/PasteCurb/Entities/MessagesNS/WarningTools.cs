/*
 * Duplicates the document's first wall type under a name that no existing wall type uses, and
 * returns the new type. The base name is resolved from a string resource, and a numeric suffix is
 * added when that name is already taken.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

namespace PasteCurb.Entities.MessagesNS;
public static class WarningTools
{
    public static Element CreateElemToDelete(Document doc)
    {
        var wallTypes = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToElements();
        var wallType = (WallType)wallTypes.FirstOrDefault();
        var wallTypeNames = wallTypes.Select(t => t.Name).ToList();
        string newName = GetUniqueName(StringResolver.Resolve(290500842), wallTypeNames);

        return wallType.Duplicate(newName);
    }

    private static string GetUniqueName(string baseName, List<string> existingNames)
    {
        if (!existingNames.Any(n => n == baseName))
        {
            return baseName;
        }

        // Suffixes are tried in order 0, 1, 2 and so on. For example, if the base name "X" and "X
        // 0" both exist, this returns "X 1".
        return Enumerable.Range(0, int.MaxValue)
            .Select(i => $"{baseName} {i}")
            .FirstOrDefault(n => !existingNames.Contains(n));
    }
}
