using Autodesk.Revit.DB;

namespace CurbRampCreator.Entities
{
    /// <summary>
    /// A ramp point on the picked edge with its parameter along that edge.
    /// </summary>
    public class TempPointForInterpolationData
    {
        public TempPointForInterpolationData(XYZ position, double parameterOnEdge)
        {
            Position = position;
            ParameterOnEdge = parameterOnEdge;
        }

        public XYZ Position { get; }
        public double ParameterOnEdge { get; }
    }
}
