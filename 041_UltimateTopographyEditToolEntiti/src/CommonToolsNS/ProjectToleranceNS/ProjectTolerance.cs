/*
 * Holds three settable tolerance values with no validation; each starts at zero until other code
 * assigns it.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS
{
    internal class ProjectTolerance : IProjectTolerance
    {
        public double MinDistanceBetweenPoints { get; set; }
        public double OutlineTolerance { get; set; }
        public double MinLineLength { get; set; }
    }
}
