using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SoftscapeArea.Entities.Groups
{
    /// <summary>
    /// Saved form of a softscape area: its planting group (GroupDefinition), boundary style and gap,
    /// the source and resulting loop trees, the host references and the switch curve used to follow a moved host.
    /// </summary>
    internal class BoundaryDescriptor : GroupDefinition
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public BoundaryStyleType BoundaryStyle { get; set; }

        public double BoundaryGap { get; set; }

        public List<PointNode> SourceGeometryRoots { get; set; }

        public List<PointNode> GeometryRoots { get; set; }

        public List<string> ReferencesUniqueIds { get; set; }

        public string ForTransformCurveId { get; set; }

        public Point3D ForTransformPoint { get; set; }
    }
}
