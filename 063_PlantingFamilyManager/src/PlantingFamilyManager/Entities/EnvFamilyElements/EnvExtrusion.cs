/*
 * Holds the inputs for an extrusion: a solid flag, a profile given as an array of curve arrays,
 * the plane it lies on through EnvPlane, and an offset. There is no logic; unset properties keep
 * the defaults false, null and zero.
 */
using Autodesk.Revit.DB;

using PlantingFamilyManager.Entities.EnvFamilyParameters.Common;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
	public class EnvExtrusion : EnvGeometryObject
	{
		private bool _isSolid;
		private CurveArrArray _profile;
		private Plane _extrusionPlane;
		private double _offset;

		public EnvExtrusion()
		{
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

		public CurveArrArray Profile
		{
			get
			{
				return _profile;
			}
			set
			{
				_profile = value;
			}
		}

		public Plane EnvPlane
		{
			get
			{
				return _extrusionPlane;
			}
			set
			{
				_extrusionPlane = value;
			}
		}

		public double Offset
		{
			get
			{
				return _offset;
			}
			set
			{
				_offset = value;
			}
		}
	}
}
