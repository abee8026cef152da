/*
 * Describes one free-form shape by a single geometry primitive and a solid flag, along with the
 * placement needed to position it: move vector, rotation angle and vertical axis. CalculateAngle
 * derives that placement from a family transform in the same way as EnvDirectShape; the angle
 * stays 0 and axis and move vector stay null until it runs, or when the transform is null or
 * identity.
 */
using Autodesk.Revit.DB;

using PlantingFamilyManager.Entities.EnvGeometry;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
	public class EnvFreeForm : EnvGeometryObject
	{
		private bool _isSolid;
		private EnvGeometryPrimitive _geometry;
		private double _angle;
		private Line _axis;
		private XYZ _moveVector;

		public EnvFreeForm()
		{
			_axis = null;
			_angle = 0;
			_moveVector = null;
		}

		public bool IsSolid
		{
			get
			{
				return _isSolid;
			}
			set
			{
				_isSolid = value;
			}
		}

		public EnvGeometryPrimitive GeometryPrimitive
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

		public void CalculateAngle( Transform transformForCurrentFamily )
		{
			if( transformForCurrentFamily == null ) return;


			if( transformForCurrentFamily.Origin.IsAlmostEqualTo( XYZ.Zero ) &&
				transformForCurrentFamily.BasisX.IsAlmostEqualTo( XYZ.BasisX ) &&
				transformForCurrentFamily.BasisY.IsAlmostEqualTo( XYZ.BasisY ) &&
				transformForCurrentFamily.BasisZ.IsAlmostEqualTo( XYZ.BasisZ ) )
			{
				return;
			}

			_moveVector = transformForCurrentFamily.Origin;
			// The angle runs from 0 up to 2π counterclockwise about Z; BasisX (-1,0,0) gives π.
			_angle = Transform.Identity.BasisX.AngleOnPlaneTo( transformForCurrentFamily.BasisX, XYZ.BasisZ );

			// A unit-length vertical line through the new origin serves as the rotation axis.
			_axis = Line.CreateBound( transformForCurrentFamily.Origin, transformForCurrentFamily.Origin + XYZ.BasisZ );
		}
	}
}
