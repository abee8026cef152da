/*
 * Duplicates the first wall type the document holds, naming the copy from
 * Name.DeleteIfImportedInstanceMark but changed so that no existing wall type has that name.
 * Duplicate changes the document, so the caller needs an open transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Common.Co.Transaction;
using PasteCurb.Entities.MessagesNS.TooDifficultGeometryHostMessageNS;

namespace PasteCurb.Entities.MessagesNS
{
  public static class WarningTools
  {
    public static Element CreateElemToDelete(Document doc)
    {
      var elementTypes = new FilteredElementCollector(doc)
        .OfClass(typeof(WallType))
        .ToElements();
      var wallType = (WallType)elementTypes.FirstOrDefault();
      var names = elementTypes.Select(x => x.Name).ToList();
      var newName = GetUniqueName(Name.DeleteIfImportedInstanceMark, names);
      return wallType.Duplicate(newName);
    }

    /// <summary>
    /// Returns baseName when no name matches it, else baseName with the lowest unused counter from
    /// 0 appended: with "A" and "A0" taken, the result is "A1".
    /// </summary>
    private static string GetUniqueName(string baseName, List<string> names)
    {
      if (names.All(x => x != baseName))
      {
        return baseName;
      }
      return Enumerable.Range(0, int.MaxValue)
        .Select(i => baseName + i)
        .FirstOrDefault(x => !names.Contains(x));
    }
  }
}
