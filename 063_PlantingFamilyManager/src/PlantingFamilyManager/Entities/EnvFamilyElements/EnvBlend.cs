/*
 * Holds the inputs that describe a blend: a solid flag, the base and top curve profiles, the plane
 * they lie on, and start and end elevations. It has no logic; each property reads or writes its
 * backing field.
 */
using Autodesk.Revit.DB;

using PlantingFamilyManager.Entities.EnvFamilyParameters.Common;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
	public class EnvBlend : EnvGeometryObject
	{
		private bool _isSolid;
		private CurveArray _baseProfile;
		private CurveArray _topProfile;
		private Plane _blendPlane;
		private double _startElevation;
		/// <summary>
		/// All fields keep their type defaults (false, null or zero) until set, since the
		/// constructor assigns nothing.
		/// </summary>
		private double _endElevation;

		public EnvBlend()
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

		public CurveArray BaseProfile
		{
			get
			{
				return _baseProfile;
			}
			set
			{
				_baseProfile = value;
			}
		}

		public CurveArray TopProfile
		{
			get
			{
				return _topProfile;
			}
			set
			{
				_topProfile = value;
			}
		}

		public Plane BlendPlane
		{
			get
			{
				return _blendPlane;
			}
			set
			{
				_blendPlane = value;
			}
		}

		public double StartElevation
		{
			get
			{
				return _startElevation;
			}
			set
			{
				_startElevation = value;
			}
		}

		public double EndElevation
		{
			get
			{
				return _endElevation;
			}
			set
			{
				_endElevation = value;
			}
		}
	}
}
