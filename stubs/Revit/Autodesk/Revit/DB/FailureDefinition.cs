// Stand-in for the host (Revit API): a failure that an application registers, in the session's registry.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FailureDefinition
    {
        private static readonly Dictionary<FailureDefinitionId, FailureDefinition> Registry = new Dictionary<FailureDefinitionId, FailureDefinition>();

        private FailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            Id = id;
            Severity = severity;
            MessageString = messageString;
        }

        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            lock (Registry)
                return Registry[id] = new FailureDefinition(id, severity, messageString);
        }

        /// <summary>Stand-in only: the registered definition of the id, or null.</summary>
        public static FailureDefinition Find(FailureDefinitionId id)
        {
            lock (Registry)
                return Registry.TryGetValue(id, out var definition) ? definition : null;
        }

        public FailureDefinitionId Id { get; }

        public string MessageString { get; }

        public FailureSeverity Severity { get; }
    }
}
