using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CurbRampCreator.Entities
{
    /// <summary>
    /// What one hover or pick on the highlighted edge gives: the two ramp side points in edge order
    /// with their curve indexes, normalized parameters, edge tangents and outward vectors, and the
    /// preview shape built from them. DataFromSelection takes it over in UpdateDataFromTemp.
    /// </summary>
    public class TempDataFromSelection
    {
        public DirectShape DirectShape { get; set; }
        public XYZ EdgeVector { get; set; }
        public EnvRampSolid EnvRampSolid { get; set; }
        public int FirstCurveIndex { get; set; }
        public double FirstParameter { get; set; }
        public XYZ FirstRampRunningTangent { get; set; }
        public XYZ FirstRampRunningVector { get; set; }

        /// <summary>
        /// True until the picks turn out to be in the opposite order along the edge.
        /// </summary>
        public bool IsFirstLeft { get; set; } = true;

        public List<XYZ> Points { get; set; } = new List<XYZ>();
        public int SecondCurveIndex { get; set; }
        public double SecondParameter { get; set; }
        public XYZ SecondRampRunningTangent { get; set; }
        public XYZ SecondRampRunningVector { get; set; }
        public XYZ ToCenterVector { get; set; }
    }
}
