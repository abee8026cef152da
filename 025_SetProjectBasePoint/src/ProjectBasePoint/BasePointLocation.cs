/*
 * Holds a project base point location as four plain numbers (east-west, north-south, elevation and
 * angle to north), each exposed through a read-write property with no checks.
 */
using Autodesk.Revit.DB;

namespace SetProjectBasePoint.ProjectBasePoint
{
	/// <summary>
	/// Точка базы проекта
	/// </summary>
	public class BasePointLocation
	{
        private double eastWest;
		private double northSouth;
		private double elevation;
		private double angleToNorth;

		public double EastWest
        {
            get => eastWest;
            set => eastWest = value;
        }
		public double NorthSouth
        {
            get => northSouth;
            set => northSouth = value;
        }
		public double Elevation
        {
            get => elevation;
            set => elevation = value;
        }
		public double AngleToNorth
        {
            get => angleToNorth;
            set => angleToNorth = value;
        }

        /// <summary>
        /// Starts every value at zero, so an untouched instance reads as the origin with no
        /// rotation.
        /// </summary>
        public BasePointLocation()
		{
			eastWest = 0;
			northSouth = 0;
			elevation = 0;
			angleToNorth = 0;
		}
	}
}
