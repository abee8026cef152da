/*
 * Describes a filled region by its curve loops, its region type, a location point and an optional
 * move vector. CalculateMoveVector fills the move vector from a family transform's origin, leaving
 * it null when the transform is null or identity; rotation in the transform is not recorded.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using PlantingFamilyManager.Entities.EnvFamilyParameters.Common;
using PlantingFamilyManager.Entities.EnvParameters;

using Document = Autodesk.Revit.DB.Document;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
	public class EnvFilledRegion : EnvGeometryObject
	{
		private List<CurveLoop> _curveLoops;
		private EnvFilledRegionType _regionType;
		private XYZ _locationPoint;
		private XYZ _moveVector = null;

		public EnvFilledRegion()
		{
		}

		public List<CurveLoop> CurveLoops
		{
			get
			{
				return _curveLoops;
			}
			set
			{
				_curveLoops = value;
			}
		}

		public EnvFilledRegionType RegionType
		{
			get
			{
				return _regionType;
			}
			set
			{
				_regionType = value;
			}
		}

		public XYZ LocationPoint
		{
			get
			{
				return _locationPoint;
			}
			set
			{
				_locationPoint = value;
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

		public void CalculateMoveVector( Transform transformForCurrentFamily )
		{
			if( transformForCurrentFamily == null ) return;

			if( transformForCurrentFamily.Origin.IsAlmostEqualTo( XYZ.Zero ) &&
				transformForCurrentFamily.BasisX.IsAlmostEqualTo( XYZ.BasisX ) &&
				transformForCurrentFamily.BasisY.IsAlmostEqualTo( XYZ.BasisY ) &&
				transformForCurrentFamily.BasisZ.IsAlmostEqualTo( XYZ.BasisZ ) )
			{
				return;
			}

			// Only the origin is kept, so a transform with origin (5,2,0) and any rotation yields
			// a move vector of (5,2,0); a rotation about the origin alone passes the identity
			// check yet yields (0,0,0).
			_moveVector = transformForCurrentFamily.Origin;
		}
	}
}
