/*
 * Deletes a list of elements from a Revit document and keeps that list together with the document.
 * A later call without arguments can then delete whatever part of the list the document holds
 * again. The class also holds a helper that duplicates a wall type under a name no existing wall
 * type uses.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class WallTypeDuplicator : IElementRemover
{
    private Guid guid = new Guid(rc.cwc(1629208603));
    private Document document;
    private IList<ElementId> pendingIds = new List<ElementId>();
    public WallTypeDuplicator()
    {
    }
    /// <summary>
    /// Deletes those of the elements that the document still holds; RemoveElements() deletes the
    /// same list again (what came back since, e.g. by an undo).
    /// </summary>
    public void RemoveElements(Document a, IList<ElementId> b)
    {
        document = a;
        pendingIds = b.ToList();
        // Ids the document no longer resolves are skipped, while pendingIds still keeps them.
        // Example: with id1 present and id2 already gone, only id1 is deleted. Document.Delete
        // needs an open transaction from the caller.
        List<ElementId> present = b.Where(x => a.GetElement(x) != null).ToList();
        if (present.Any())
        {
            a.Delete(present);
        }
    }
    public void RemoveElements()
    {
        // Does nothing until the two-argument overload has stored a document and a non-empty list.
        if (document == null || !pendingIds.Any()) return;
        RemoveElements(document, pendingIds);
    }
    private Element DuplicateWallType(Document a)
    {
        IList<Element> enumerable = new FilteredElementCollector(a).OfClass(typeof(WallType)).ToElements();
        // Duplicates the first wall type the collector returns.
        WallType wallType = (WallType)enumerable.FirstOrDefault<Element>();
        List<string> list = (from x in enumerable
                             select x.Name).ToList<string>();
        string name = GetUniqueName(rc.cwc(1629208819), list);
        Element result = wallType.Duplicate(name);
        return result;
    }
    private string GetUniqueName(string a, List<string> b)
    {
        string baseName = a;
        List<string> existingNames = b;
        string result;
        // Example with base W and existing names W and W0: the case-insensitive check finds a
        // clash, the loop then rejects W0 by exact match and returns W1.
        if (existingNames.All((string x) => !string.Equals(baseName, x, StringComparison.InvariantCultureIgnoreCase)))
        {
            result = baseName;
        }
        else
        {
            result = (from i in Enumerable.Range(0, int.MaxValue)
                      select baseName + i.ToString()).FirstOrDefault(delegate(string newName)
                      {
                          return !existingNames.Contains(newName);
                      });
        }
        return result;
    }
}
