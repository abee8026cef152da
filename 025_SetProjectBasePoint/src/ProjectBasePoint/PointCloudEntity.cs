/*
 * Describes a point cloud placement: its origin, once as given and once in Revit model
 * coordinates, and its rotation about the X, Y and Z axes, with each angle stored both in radians
 * and in degrees. All fields are independent, so setting a degree value does not update the
 * matching radian value, or the reverse.
 */
using Autodesk.Revit.DB;

namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// Облако точек
    /// </summary>
    public class PointCloudEntity
    {
        private XYZ pointCloudOriginInRevitModelCoordinates;
        private XYZ pointCloudOrigin;
		/// <summary>
		/// For both forms to agree, each has to be set separately: 90 degrees matches π/2, about
		/// 1.5708 radians.
		/// </summary>
		private double rotationAngleXRadians;
		private double rotationAngleYRadians;
		private double rotationAngleZRadians;
		private double rotationAngleXDegree;
		private double rotationAngleYDegree;
		private double rotationAngleZDegree;

		public XYZ PointCloudOriginInRevitModelCoordinates
        {
            get => pointCloudOriginInRevitModelCoordinates;
            set => pointCloudOriginInRevitModelCoordinates = value;
        }
		public XYZ PointCloudOrigin
        {
            get => pointCloudOrigin;
            set => pointCloudOrigin = value;
        }
		public double RotationAngleXDegree
        {
            get => rotationAngleXDegree;
            set => rotationAngleXDegree = value;
        }
		public double RotationAngleYDegree
        {
            get => rotationAngleYDegree;
            set => rotationAngleYDegree = value;
        }
		public double RotationAngleZDegree
        {
            get => rotationAngleZDegree;
            set => rotationAngleZDegree = value;
        }
		public double RotationAngleXRadians
        {
            get => rotationAngleXRadians;
            set => rotationAngleXRadians = value;
        }
		public double RotationAngleYRadians
        {
            get => rotationAngleYRadians;
            set => rotationAngleYRadians = value;
        }
		public double RotationAngleZRadians
        {
            get => rotationAngleZRadians;
            set => rotationAngleZRadians = value;
        }

        public PointCloudEntity()
        {
            // The origins start at XYZ.Zero rather than null, so their coordinates can be read
            // before anything is assigned.
            pointCloudOrigin = XYZ.Zero;
            pointCloudOriginInRevitModelCoordinates = XYZ.Zero;
			rotationAngleXRadians = 0;
			rotationAngleYRadians = 0;
			rotationAngleZRadians = 0;
			rotationAngleXDegree = 0;
			rotationAngleYDegree = 0;
			rotationAngleZDegree = 0;
		}
	}
}
