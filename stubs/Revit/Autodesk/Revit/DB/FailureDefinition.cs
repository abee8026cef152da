// Stand-in for the host (Revit API): a failure the host knows of; the stand-in keeps those created.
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
            MessageString = messageString;
        }

        public FailureDefinition AddResolutionType(FailureResolutionType type, string caption, System.Type resolutionClass)
        {
            _resolutionTypes.Add(type);
            return this;
        }

        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            if (Registry.ContainsKey(id))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A failure definition with this id already exists.");
            return Registry[id] = new FailureDefinition(id, severity, messageString);
        }

        public FailureResolutionType DefaultResolutionType { get; private set; } = FailureResolutionType.Invalid;

        public string Description => MessageString;

        /// <summary>Stand-in only: the registered definition of the id, or null.</summary>
        public static FailureDefinition Find(FailureDefinitionId id) => Registry.TryGetValue(id, out var definition) ? definition : null;

        public IList<FailureResolutionType> GetApplicableResolutionTypes() => _resolutionTypes.ToList();

        public FailureDefinitionId Id { get; }

        public string MessageString { get; }

        public void SetDefaultResolutionType(FailureResolutionType type)
        {
            if (!_resolutionTypes.Contains(type))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The failure definition has no resolution of this type.");
            DefaultResolutionType = type;
        }

        public FailureSeverity Severity { get; }
    }
}
