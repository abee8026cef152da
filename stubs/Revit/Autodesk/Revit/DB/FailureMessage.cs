// Stand-in for the host (Revit API): a failure posted in a document.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FailureMessage
    {
        private readonly List<(FailureResolutionType Type, FailureResolution Resolution)> _resolutions = new List<(FailureResolutionType, FailureResolution)>();
        private List<ElementId> _failingElements = new List<ElementId>();

        public FailureMessage(FailureDefinitionId id)
        {
            FailureDefinitionId = id;
        }

        public FailureMessage AddResolution(FailureResolutionType type, FailureResolution resolution)
        {
            _resolutions.Add((type, resolution));
            return this;
        }

        /// <summary>Stand-in only: the resolution a handler chose (FailureMessageAccessor.SetCurrentResolutionType).</summary>
        internal FailureResolutionType CurrentResolutionType { get; set; } = FailureResolutionType.Default;

        public FailureDefinitionId FailureDefinitionId { get; }

        public ICollection<ElementId> GetFailingElements() => _failingElements.ToList();

        internal FailureResolution GetResolution() => _resolutions.Where(r => r.Type == CurrentResolutionType).Concat(_resolutions).Select(r => r.Resolution).FirstOrDefault();

        public FailureSeverity GetSeverity() => FailureDefinition.Find(FailureDefinitionId)?.Severity ?? FailureSeverity.Warning;

        public bool HasResolutionOfType(FailureResolutionType type) => _resolutions.Any(r => r.Type == type);
        public bool HasResolutions() => _resolutions.Count > 0;

        public FailureMessage SetFailingElement(ElementId id) => SetFailingElements(new List<ElementId> { id });

        public FailureMessage SetFailingElements(ICollection<ElementId> ids)
        {
            _failingElements = ids.ToList();
            return this;
        }
    }
}
