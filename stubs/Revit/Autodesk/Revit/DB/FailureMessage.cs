// Stand-in for the host (Revit API): a failure posted to a document, with its failing elements and resolutions.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class FailureMessage
    {
        private readonly Dictionary<FailureResolutionType, FailureResolution> _resolutions = new Dictionary<FailureResolutionType, FailureResolution>();
        private List<ElementId> _failingElements = new List<ElementId>();
        public FailureMessage(FailureDefinitionId id)
        {
            FailureDefinitionId = id;
        }
        public FailureMessage AddResolution(FailureResolutionType type, FailureResolution resolution)
        {
            _resolutions[type] = resolution;
            return this;
        }
        public FailureDefinitionId FailureDefinitionId { get; }
        public ICollection<ElementId> GetFailingElements() => _failingElements.ToList();
        public bool HasResolutions() => _resolutions.Count > 0;
        public FailureMessage SetFailingElements(ICollection<ElementId> ids)
        {
            _failingElements = ids.ToList();
            return this;
        }
    }
}
