// Stand-in for the host (Revit API): a roof drawn from a footprint, with the slope flag of each footprint curve.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class FootPrintRoof : RoofBase
    {
        private readonly Dictionary<ElementId, bool> _definesSlope = new Dictionary<ElementId, bool>();

        public ModelCurveArrArray GetProfiles() => Profiles;

        /// <summary>Stand-in only: the footprint loops.</summary>
        public ModelCurveArrArray Profiles { get; set; } = new ModelCurveArrArray();

        public bool get_DefinesSlope(ModelCurve curve) => _definesSlope.TryGetValue(curve.Id, out bool slope) && slope;

        public void set_DefinesSlope(ModelCurve curve, bool value) => _definesSlope[curve.Id] = value;
    }
}
