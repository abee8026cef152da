/*
 * Carries a list of geometry primitives plus a category and the placement, meaning move vector,
 * rotation angle and vertical axis, used to position them. CalculateAngle derives that placement
 * from a family transform; until it runs, or when the transform is null or identity, the angle
 * stays 0 and axis and move vector stay null, while the primitive list starts empty.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using PlantingFamilyManager.Entities.EnvGeometry;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
	public class EnvDirectShape : EnvGeometryObject
	{
		private List<EnvGeometryPrimitive> _geometry;
		private double _angle;
		private Line _axis;
		private XYZ _moveVector;
		private ElementId _categoryId;

		public EnvDirectShape()
		{
			_geometry = new List<EnvGeometryPrimitive>();
			_axis = null;
			_angle = 0;
			_moveVector = null;
			_categoryId = null;
		}

		public List<EnvGeometryPrimitive> GeometryPrimitives
		{
			get
			{
				return _geometry;
			}
			set
			{
				_geometry = value;
			}
		}

		public double Angle
		{
			get
			{
				return _angle;
			}
			set
			{
				_angle = value;
			}
		}

		public Line Axis
		{
			get
			{
				return _axis;
			}
			set
			{
				_axis = value;
			}
		}

		public XYZ MoveVector
		{
			get
			{
				return _moveVector;
			}
			set
			{
				_moveVector = value;
			}
		}

		public ElementId CategoryId
		{
			get
			{
				return _categoryId;
			}
			set
			{
				_categoryId = value;
			}
		}

		public void CalculateAngle( Transform transformForCurrentFamily )
		{
			if( transformForCurrentFamily == null ) return;


			// Only an identity transform, within IsAlmostEqualTo tolerance, returns early; a pure
			// translation passes and yields angle 0.
			if( transformForCurrentFamily.Origin.IsAlmostEqualTo( XYZ.Zero ) &&
				transformForCurrentFamily.BasisX.IsAlmostEqualTo( XYZ.BasisX ) &&
				transformForCurrentFamily.BasisY.IsAlmostEqualTo( XYZ.BasisY ) &&
				transformForCurrentFamily.BasisZ.IsAlmostEqualTo( XYZ.BasisZ ) )
			{
				return;
			}

			_moveVector = transformForCurrentFamily.Origin;
			// AngleOnPlaneTo measures counterclockwise about Z from the X axis to the transformed
			// X basis, e.g. BasisX (0,1,0) gives π/2.
			_angle = Transform.Identity.BasisX.AngleOnPlaneTo( transformForCurrentFamily.BasisX, XYZ.BasisZ );

			_axis = Line.CreateBound( transformForCurrentFamily.Origin, transformForCurrentFamily.Origin + XYZ.BasisZ );
		}
	}
}
