// Stand-in for the host (Revit API): the geometry joins between elements, held per document.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class JoinGeometryUtils
    {
        private static readonly List<(Document Document, ElementId First, ElementId Second)> Joins = new List<(Document, ElementId, ElementId)>();

        public static bool AreElementsJoined(Document document, Element firstElement, Element secondElement) =>
            Joins.Any(j => j.Document == document && (j.First == firstElement.Id && j.Second == secondElement.Id || j.First == secondElement.Id && j.Second == firstElement.Id));

        public static ICollection<ElementId> GetJoinedElements(Document document, Element element) =>
            Joins.Where(j => j.Document == document && (j.First == element.Id || j.Second == element.Id)).Select(j => j.First == element.Id ? j.Second : j.First).ToList();

        public static void JoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            if (!AreElementsJoined(document, firstElement, secondElement))
                Joins.Add((document, firstElement.Id, secondElement.Id));
        }
    }
}
