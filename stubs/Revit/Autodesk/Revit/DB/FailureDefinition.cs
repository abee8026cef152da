// Stand-in for the host (Revit API): a registered kind of failure; an id can be registered once only.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FailureDefinition
    {
        private static readonly Dictionary<Guid, FailureDefinition> Registry = new Dictionary<Guid, FailureDefinition>();

        private readonly Dictionary<FailureResolutionType, Type> _resolutions = new Dictionary<FailureResolutionType, Type>();

        private FailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            Id = id;
            Severity = severity;
            MessageString = messageString;
        }

        public FailureDefinition AddResolutionType(FailureResolutionType type, string caption, Type classOfResolution)
        {
            _resolutions[type] = classOfResolution;
            return this;
        }

        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            if (Registry.ContainsKey(id.Guid))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A failure definition with this id is already registered.");
            var definition = new FailureDefinition(id, severity, messageString);
            Registry.Add(id.Guid, definition);
            return definition;
        }

        public FailureResolutionType DefaultResolutionType { get; private set; } = FailureResolutionType.Invalid;

        /// <summary>Stand-in only: the registered definition of the id, or null.</summary>
        public static FailureDefinition Find(FailureDefinitionId id) => Registry.TryGetValue(id.Guid, out var definition) ? definition : null;

        public FailureDefinitionId Id { get; }

        public bool HasResolutionOfType(FailureResolutionType type) => _resolutions.ContainsKey(type);

        public string MessageString { get; }

        public void SetDefaultResolutionType(FailureResolutionType type)
        {
            if (!_resolutions.ContainsKey(type))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The failure definition has no resolution of this type.");
            DefaultResolutionType = type;
        }

        public FailureSeverity Severity { get; }
    }
}
