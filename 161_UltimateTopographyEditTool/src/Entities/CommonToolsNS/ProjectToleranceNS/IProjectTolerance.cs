/*
 * Declares three read-write double tolerances: minimum distance between points, outline tolerance
 * and minimum line length.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS
{
    internal interface IProjectTolerance
    {
        public double MinDistanceBetweenPoints { get; set; }

        public double OutlineTolerance { get; set; }

        public double MinLineLength { get; set; }
    }
}
