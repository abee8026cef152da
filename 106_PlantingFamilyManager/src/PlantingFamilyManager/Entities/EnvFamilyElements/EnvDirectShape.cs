/*
 * Holds a list of geometry primitives and a category id, together with a placement derived from a
 * family transform: a move vector, a rotation angle and a vertical axis.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvGeometry;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    public class EnvDirectShape : EnvGeometryObject
    {
        private List<EnvGeometryPrimitive> _geometryPrimitives;
        private double _angle;
        private Line _axis;
        private XYZ _moveVector;
        private ElementId _categoryId;

        public EnvDirectShape()
        {
            _geometryPrimitives = new List<EnvGeometryPrimitive>();
            _axis = null;
            _angle = 0;
            _moveVector = null;
            _categoryId = null;
        }

        public List<EnvGeometryPrimitive> GeometryPrimitives { get => _geometryPrimitives; set => _geometryPrimitives = value; }
        public double Angle { get => _angle; set => _angle = value; }
        public Line Axis { get => _axis; set => _axis = value; }
        public XYZ MoveVector { get => _moveVector; set => _moveVector = value; }
        public ElementId CategoryId { get => _categoryId; set => _categoryId = value; }

        /// <summary>
        /// A null transform, or one equal to the identity within tolerance, leaves the defaults in
        /// place: null vector and axis, angle 0. Otherwise the transform's origin becomes the move
        /// vector.
        /// </summary>
        public void CalculateAngle(Transform transformForCurrentFamily)
        {
            if (transformForCurrentFamily == null) return;
            if(transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero)
                && transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX)
                && transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY)
                && transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ))
            {
                return;
            }
            else
            {
                _moveVector = transformForCurrentFamily.Origin;
                // AngleOnPlaneTo measures the turn from the global X axis to the transform's X
                // axis about Z, in radians from 0 to 2π; a BasisX of (0, 1, 0) gives π/2. Any tilt
                // out of the XY plane is not captured.
                _angle = Transform.Identity.BasisX.AngleOnPlaneTo(transformForCurrentFamily.BasisX, XYZ.BasisZ);
                // The axis is a vertical line of length 1 that starts at the transform's origin.
                _axis = Line.CreateBound(transformForCurrentFamily.Origin, transformForCurrentFamily.Origin + XYZ.BasisZ);
            }
        }
    }
}
