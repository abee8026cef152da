/*
 * Holds the inputs of an extrusion as settable properties: a solid flag, a profile made of curve
 * arrays, a plane and an offset, with no logic of its own.
 */
using PlantingFamilyManager.Entities.EnvGeometry;
using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    public class EnvExtrusion : EnvGeometryObject
    {
        private bool _isSolid;
        private CurveArrArray _profile;
        private Plane _envPlane;
        private double _offset;

        public EnvExtrusion()
        {

        }

        public bool IsSolid { get => _isSolid; set => _isSolid = value; }
        public CurveArrArray Profile { get => _profile; set => _profile = value; }
        public Plane EnvPlane { get => _envPlane; set => _envPlane = value; }
        public double Offset { get => _offset; set => _offset = value; }
    }
}
