// Stand-in for the host (Revit API): a kind of failure, registered once with the host.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FailureDefinition
    {
        private static readonly Dictionary<FailureDefinitionId, FailureDefinition> Registry = new Dictionary<FailureDefinitionId, FailureDefinition>();
        private readonly List<FailureResolutionType> _resolutionTypes = new List<FailureResolutionType>();

        private FailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            Id = id;
            Severity = severity;
            Description = messageString;
        }

        public FailureDefinition AddResolutionType(FailureResolutionType type, string caption, System.Type resolutionClass)
        {
            _resolutionTypes.Add(type);
            return this;
        }

        /// <summary>A later registration of the same id takes its place.</summary>
        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString) =>
            Registry[id] = new FailureDefinition(id, severity, messageString);

        public string Description { get; }

        internal static FailureDefinition Find(FailureDefinitionId id) => Registry.TryGetValue(id, out var definition) ? definition : null;

        public IList<FailureResolutionType> GetApplicableResolutionTypes() => _resolutionTypes.ToList();

        public FailureDefinitionId Id { get; }

        public FailureSeverity Severity { get; }
    }
}
