/*
 * Holds an XYZ point with an OnEarth flag, both public mutable fields.
 */
using Autodesk.Revit.DB;


namespace FenriTro.Refactoring.Earth
{
	public class EarthPoint
	{
		public EarthPoint(XYZ point, bool onEarth)
		{
			Point = point;
			OnEarth = onEarth;
		}

		public XYZ Point;
		public bool OnEarth;
	}

}
