// Stand-in for the host (Revit API): joins the geometry of elements; the stand-in records which pairs are joined.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public static class JoinGeometryUtils
    {
        private static readonly HashSet<(Document, long, long)> _joined = new HashSet<(Document, long, long)>();

        private static (Document, long, long) Key(Document document, Element a, Element b) =>
            a.Id.Value < b.Id.Value ? (document, a.Id.Value, b.Id.Value) : (document, b.Id.Value, a.Id.Value);

        public static bool AreElementsJoined(Document document, Element firstElement, Element secondElement) => _joined.Contains(Key(document, firstElement, secondElement));

        public static ICollection<ElementId> GetJoinedElements(Document document, Element element) =>
            _joined.Where(k => k.Item1 == document && (k.Item2 == element.Id.Value || k.Item3 == element.Id.Value))
                .Select(k => new ElementId(k.Item2 == element.Id.Value ? k.Item3 : k.Item2)).ToList();

        public static void JoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            _joined.Add(Key(document, firstElement, secondElement));
        }

        public static void UnjoinGeometry(Document document, Element firstElement, Element secondElement) => _joined.Remove(Key(document, firstElement, secondElement));
    }
}
