/*
 * Builds a local frame from three sketch points and converts points and curves between world
 * coordinates and that frame. The constructor tags the points with their roles, builds the
 * world-to-local matrix and caches its inverse for the reverse direction. SetVerticalDirection can
 * later flip the frame's Z axis, after which the cached inverse is rebuilt. GetPoints reports the
 * current Z sense through an extra point's curve parameter. Saving is handed to a storage service
 * resolved from the container.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS
{
    internal class SketchCoordinationSystem : ITopoElemCoordinateSystem
    {
        private readonly Transform _transform;
        /// <summary>
        /// Kept in step with _transform. Any change to _transform must be followed by recomputing
        /// this, or TransformFromSystem would undo a stale matrix.
        /// </summary>
        private Transform _inversedTransform;
        
        
        
        private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
        private readonly Document _doc;

        public SketchCoordinationPoint Origin { get; }
        
        public SketchCoordinationPoint XAxisPoint { get; }
        
        public SketchCoordinationPoint YAxisPoint{ get; }
        
        public SketchCoordinationSystem(
            Document doc, 
            SketchCoordinationPoint origin, 
            SketchCoordinationPoint xAxisPoint,
            SketchCoordinationPoint yAxisPoint )
        {
            Origin = origin;
            Origin.PointType = SketchPointType.Origin;
            XAxisPoint = xAxisPoint;
            XAxisPoint.PointType = SketchPointType.XAxis;
            YAxisPoint = yAxisPoint;
            YAxisPoint.PointType = SketchPointType.YAxis;
            _toposolidCoordinateSystemStorage = IoCContainer.ResolveMain<IToposolidCoordinateSystemStorage>();
            _doc = doc;
            // The role points must be assigned before this call because CreateTransform reads
            // them.
            _transform = CreateTransform();
            _inversedTransform = _transform.Inverse;
        }

        /// <summary>
        /// Builds an orthonormal right-handed frame with its origin at Origin and X pointing toward
        /// XAxisPoint. Z is X crossed with the direction to YAxisPoint, and Y is Z crossed with X.
        /// It returns the inverse of that frame, so the result maps world points into it. The three
        /// points must not be collinear.
        /// </summary>
        private Transform CreateTransform()
        {
            var transform = Transform.Identity;
            transform.Origin = Origin.Point;

            var xAxisDirection = (XAxisPoint.Point - Origin.Point).Normalize();
            transform.BasisX = xAxisDirection;


            var yAxisCreatedDirection = (YAxisPoint.Point - Origin.Point).Normalize();
            transform.BasisZ = transform.BasisX.CrossProduct(yAxisCreatedDirection).Normalize();

            transform.BasisY = transform.BasisZ.CrossProduct(transform.BasisX).Normalize();
            
            return transform.Inverse;
        }

        public XYZ TransformToSystem(XYZ point)
        {
            return _transform.OfPoint(point);
        }

        public XYZ TransformFromSystem(XYZ point)
        {
            return _inversedTransform.OfPoint(point);
        }

        public IList<SketchCoordinationPoint> GetPoints()
        {
            // Encodes the Z sense as a curve parameter: 1.0 when Z matches world up, which is the
            // state SetVerticalDirection calls Outer, otherwise 2.0.
            var param = _transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ) ? 1.0 : 1.0 * 2;
            var visualizationPoint = new SketchCoordinationPoint(_doc.GetElement(Origin.CurveElementId) as CurveElement, param, 100)
            {
                PointType = SketchPointType.Inner
            };
            return new List<SketchCoordinationPoint> { Origin, XAxisPoint, YAxisPoint, visualizationPoint };
        }

        public void SaveToElements()
        {
            this._toposolidCoordinateSystemStorage.SaveToElements(_doc, this);
        }

        public Curve TransformFromSystem(Curve line)
        {
            return line.CreateTransformed(_inversedTransform);
        }

        public void SetVerticalDirection(VerticalDirection verticalDirection)
        {
            // The enum's zero value means no change is requested.
            if (verticalDirection.Equals(default(VerticalDirection)))
            {
                return;
            }
            var currentVerticalDirection = (_transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ) ? 1.0 * 2 : 1.0) == 2 ? VerticalDirection.Outer : VerticalDirection.Inner ;
            if (currentVerticalDirection.Equals(verticalDirection))
            {
                return;
            }
            
            if (verticalDirection == VerticalDirection.Outer)
            {
                _transform.BasisZ = XYZ.BasisZ;
                // Mirrors the origin's Z, so (3, 4, 5) becomes (3, 4, -5). Only BasisZ and Origin
                // are altered; BasisX and BasisY stay as built.
                _transform.Origin = new XYZ(_transform.Origin.X, _transform.Origin.Y, -_transform.Origin.Z);
                _inversedTransform = _transform.Inverse;
            }
            
            if (verticalDirection == VerticalDirection.Inner)
            {
                _transform.BasisZ = XYZ.BasisZ.Negate();
                _transform.Origin = new XYZ(_transform.Origin.X, _transform.Origin.Y, -_transform.Origin.Z);
                _inversedTransform = _transform.Inverse;
            }
            
        }

        public Curve TransformToSystem(Curve line)
        {
            // Returns the transformed curve whatever its type.
            return line.CreateTransformed(_transform);
        }
    }
}
