// Stand-in for the host (Revit API): a phase filter, held as an element, with the presentation of each phase status.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class PhaseFilter : Element
    {
        private readonly Dictionary<ElementOnPhaseStatus, PhaseStatusPresentation> _presentations = new Dictionary<ElementOnPhaseStatus, PhaseStatusPresentation>();

        public PhaseStatusPresentation GetPhaseStatusPresentation(ElementOnPhaseStatus status) =>
            _presentations.TryGetValue(status, out var presentation) ? presentation : PhaseStatusPresentation.ShowByCategory;

        public void SetPhaseStatusPresentation(ElementOnPhaseStatus status, PhaseStatusPresentation presentation) => _presentations[status] = presentation;
    }
}
