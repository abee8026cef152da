using Autodesk.Revit.DB;

namespace SoftscapeArea.Entities.Groups
{
    /// <summary>
    /// One planting type of a saved softscape group (GroupDefinition.Types).
    /// RatioPercent is a fraction (0.5 is 50 %).
    /// </summary>
    internal class GroupTypeEntry
    {
        public ElementId TypeId { get; set; }

        public double RatioPercent { get; set; }

        public int PlantCount { get; set; }

        public double NoOverlap { get; set; }
    }
}
