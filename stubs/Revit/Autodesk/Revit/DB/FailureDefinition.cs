// Stand-in for the host (Revit API): a failure the host knows of; the stand-in keeps those created.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class FailureDefinition
    {
        private static readonly Dictionary<System.Guid, FailureDefinition> _registry = new Dictionary<System.Guid, FailureDefinition>();
        private FailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            Id = id;
            Severity = severity;
            MessageString = messageString;
        }
        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            if (_registry.ContainsKey(id.Guid))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A failure definition with this id already exists.");
            return _registry[id.Guid] = new FailureDefinition(id, severity, messageString);
        }
        public FailureDefinitionId Id { get; }
        public string MessageString { get; }
        public FailureSeverity Severity { get; }
    }
}
