/*
 * Holds a filled region's boundary loops, its region type and a location point, plus a move vector
 * derived from a family transform.
 */
using System.Collections.Generic;
using PlantingFamilyManager.Entities.EnvGeometry;
using PlantingFamilyManager.Entities.EnvParameters;
using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    public class EnvFilledRegion : EnvGeometryObject
    {
        private List<CurveLoop> _curveLoops;
        private EnvFilledRegionType _regionType;
        private XYZ _locationPoint;
        private XYZ _moveVector = null;

        public EnvFilledRegion() { }

        public List<CurveLoop> CurveLoops { get => _curveLoops; set => _curveLoops = value; }
        public EnvFilledRegionType RegionType { get => _regionType; set => _regionType = value; }
        public XYZ LocationPoint { get => _locationPoint; set => _locationPoint = value; }
        public XYZ MoveVector { get => _moveVector; set => _moveVector = value; }

        /// <summary>
        /// A null transform, or one equal to the identity within tolerance, leaves MoveVector null.
        /// Otherwise only the origin is kept and any rotation is dropped, so an origin of (2, 3, 0)
        /// gives a move vector of (2, 3, 0) whatever the axes.
        /// </summary>
        public void CalculateMoveVector(Transform transformForCurrentFamily)
        {
            if (transformForCurrentFamily == null) return;
            if (transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero)
                && transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX)
                && transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY)
                && transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ))
            {
                return;
            }
            else
            {
                _moveVector = transformForCurrentFamily.Origin;
            }
        }
    }
}
