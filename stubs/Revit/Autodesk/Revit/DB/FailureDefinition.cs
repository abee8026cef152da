// Stand-in for the host (Revit API): a failure the host knows of; the stand-in keeps those created.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class FailureDefinition
    {
        private static readonly Dictionary<System.Guid, FailureDefinition> _registry = new Dictionary<System.Guid, FailureDefinition>();
        private readonly Dictionary<FailureResolutionType, string> _captions = new Dictionary<FailureResolutionType, string>();
        private FailureResolutionType _defaultResolution = FailureResolutionType.Invalid;
        private FailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            Id = id;
            Severity = severity;
            MessageString = messageString;
        }
        public FailureDefinition AddResolutionType(FailureResolutionType type, string caption, System.Type resolutionClass)
        {
            _captions[type] = caption;
            return this;
        }
        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            lock (_registry)
            {
                if (_registry.ContainsKey(id.Guid))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("A failure definition with this id already exists.");
                return _registry[id.Guid] = new FailureDefinition(id, severity, messageString);
            }
        }
        internal static FailureDefinition Find(FailureDefinitionId id)
        {
            lock (_registry)
                return _registry.TryGetValue(id.Guid, out var definition) ? definition : null;
        }
        public FailureResolutionType GetDefaultResolutionType() => _defaultResolution;
        public string GetResolutionCaption(FailureResolutionType type) => _captions.TryGetValue(type, out var caption) ? caption : string.Empty;
        public FailureDefinitionId Id { get; }
        public string MessageString { get; }
        public FailureDefinition SetDefaultResolutionType(FailureResolutionType type)
        {
            if (!_captions.ContainsKey(type))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The resolution type is not applicable to this failure.");
            _defaultResolution = type;
            return this;
        }
        public FailureSeverity Severity { get; }
    }
}
