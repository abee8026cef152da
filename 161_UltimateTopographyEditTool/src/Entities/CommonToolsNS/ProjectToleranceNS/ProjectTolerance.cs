/*
 * Holds three settable double tolerances as auto-properties, each 0 until assigned, with no
 * validation.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS
{
    internal class ProjectTolerance : IProjectTolerance
    {
        public double MinDistanceBetweenPoints { get; set; }
        public double OutlineTolerance { get; set; }
        public double MinLineLength { get; set; }
    }
}
