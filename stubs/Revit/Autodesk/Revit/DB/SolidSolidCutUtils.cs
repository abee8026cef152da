// Stand-in for the host (Revit API): the solid-solid cuts between elements, held per document.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class SolidSolidCutUtils
    {
        private static readonly List<(Document Document, ElementId Cut, ElementId Cutting)> Cuts = new List<(Document, ElementId, ElementId)>();

        public static void AddCutBetweenSolids(Document document, Element solidToBeCut, Element cuttingSolid) => Cuts.Add((document, solidToBeCut.Id, cuttingSolid.Id));

        public static bool CanElementCutElement(Element cuttingElement, Element cutElement, out CutFailureReason reason)
        {
            reason = cuttingElement.Id == cutElement.Id ? CutFailureReason.CutNotAllowed : CutExistsBetweenElements(cutElement, cuttingElement, out _) ? CutFailureReason.CutAlreadyExists : CutFailureReason.CutAllowed;
            return reason == CutFailureReason.CutAllowed;
        }

        public static bool CutExistsBetweenElements(Element first, Element second, out bool firstCutsSecond)
        {
            firstCutsSecond = Cuts.Any(c => c.Document == first.Document && c.Cut == second.Id && c.Cutting == first.Id);
            return firstCutsSecond || Cuts.Any(c => c.Document == first.Document && c.Cut == first.Id && c.Cutting == second.Id);
        }

        public static ICollection<ElementId> GetCuttingSolids(Element element) => Cuts.Where(c => c.Document == element.Document && c.Cut == element.Id).Select(c => c.Cutting).ToList();

        public static ICollection<ElementId> GetSolidsBeingCut(Element element) => Cuts.Where(c => c.Document == element.Document && c.Cutting == element.Id).Select(c => c.Cut).ToList();

        public static bool IsAllowedForSolidCut(Element element) => element is HostObject;

        public static bool IsElementFromAppropriateContext(Element element) => element.Document != null;
    }
}
