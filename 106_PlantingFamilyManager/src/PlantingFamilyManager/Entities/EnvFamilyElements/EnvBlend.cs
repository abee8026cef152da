/*
 * Holds the inputs of a blend as plain settable properties: a solid flag, base and top curve
 * profiles, a plane, and start and end elevations. It has no logic, and the empty constructor
 * leaves the profiles and plane null and the other values 0 or false.
 */
using PlantingFamilyManager.Entities.EnvGeometry;
using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    public class EnvBlend : EnvGeometryObject
    {
        private bool _isSolid;
        private CurveArray _baseProfile;
        private CurveArray _topProfile;
        private Plane _blendPlane;
        private double _startElevation;
        private double _endElevation;

        public EnvBlend()
        {

        }

        public bool IsSolid { get => _isSolid; set => _isSolid = value; }
        public CurveArray BaseProfile { get => _baseProfile; set => _baseProfile = value; }
        public CurveArray TopProfile { get => _topProfile; set => _topProfile = value; }
        public Plane BlendPlane { get => _blendPlane; set => _blendPlane = value; }
        public double StartElevation { get => _startElevation; set => _startElevation = value; }
        public double EndElevation { get => _endElevation; set => _endElevation = value; }
    }
}
