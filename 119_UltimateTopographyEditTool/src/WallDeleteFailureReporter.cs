/*
 * Posts a failure on the given elements whose only resolution deletes a freshly made duplicate
 * wall type. DeleteElements first duplicates the document's first wall type under an unused name,
 * then builds the message with that deletion as its resolution and posts it. It needs an open
 * transaction and at least one wall type in the document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class WallDeleteFailureReporter : IElementDeleter
{
    private System.Guid guid4 = new System.Guid("1A1489CD-78CD-44AD-B8CC-3DBB6BC3629B");

    public WallDeleteFailureReporter()
    {
    }

    public void DeleteElements(Document doc, IList<ElementId> failingElementIdCollection)
    {
        var wt = this.DuplicateWallType(doc);

        var message = new FailureMessage(new FailureDefinitionId(this.guid4));

        message.AddResolution(FailureResolutionType.DeleteElements, Autodesk.Revit.DB.DeleteElements.Create(doc, wt.Id));
        message.SetFailingElements(failingElementIdCollection);

        doc.PostFailure(message);
    }

    private Element DuplicateWallType(Document doc)
    {
        IList<Element> wtCol = new FilteredElementCollector(doc)
            .OfClass(typeof(WallType)).ToElements();

        WallType objWt = (WallType)wtCol.FirstOrDefault();

        var wtNames = wtCol.Select(e => e.Name).ToList();

        string newName = this.GetUniqueName("임시 벽 타입", wtNames);

        Element newWt = objWt.Duplicate(newName);

        return newWt;
    }

    private string GetUniqueName(string name, List<string> names)
    {
        // An unused base name is returned unchanged; otherwise the suffixes _0, _1 and so on are
        // tried in order, so when the base name and base_0 are both taken the result is base_1.
        return !names.All(n => !System.Linq.Enumerable.Equals(n, name))
            ? name
            : System.Linq.Enumerable.Range(0, int.MaxValue)
                      .Select(i => $"{name}_{i}")
                      .FirstOrDefault(n => !names.Contains(n));
    }
}
