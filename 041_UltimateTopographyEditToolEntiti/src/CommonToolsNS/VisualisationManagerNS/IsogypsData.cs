/*
 * Holds a fixed set of contour settings set once by the constructor: start and finish values, the
 * step between them, an IsogypsType, and the Revit built-in category.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS
{
    internal class IsogypsData
    {
        public double Start { get; }
        public double Finish { get; }
        public double Step { get; }
        public IsogypsType Type { get; }
        public BuiltInCategory Category { get; }
        public IsogypsData(
            double start, double finish, double step, IsogypsType type, BuiltInCategory category)
        {
            Start = start;
            Finish = finish;
            Step = step;
            Type = type;
            Category = category;
        }
    }
}
