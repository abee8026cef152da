// Stand-in for the host (Revit API): the cuts of void instances into elements, held per document.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class InstanceVoidCutUtils
    {
        private static readonly List<(Document Document, ElementId Element, ElementId Cutting)> Cuts = new List<(Document, ElementId, ElementId)>();

        public static void AddInstanceVoidCut(Document document, Element element, Element cuttingInstance) => Cuts.Add((document, element.Id, cuttingInstance.Id));

        public static ICollection<ElementId> GetCuttingVoidInstances(Element element) => Cuts.Where(c => c.Document == element.Document && c.Element == element.Id).Select(c => c.Cutting).ToList();

        public static bool InstanceVoidCutExists(Element element, Element cuttingInstance) => Cuts.Any(c => c.Document == element.Document && c.Element == element.Id && c.Cutting == cuttingInstance.Id);

        public static void RemoveInstanceVoidCut(Document document, Element element, Element cuttingInstance) => Cuts.RemoveAll(c => c.Document == document && c.Element == element.Id && c.Cutting == cuttingInstance.Id);
    }
}
