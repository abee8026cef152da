/*
 * Finds wall foundations in a document, the first one attached to a given wall, and shifts curves
 * vertically.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;

internal static class WallFoundationExtensions
{
	public static List<WallFoundation> GetWallFoundations(this Document doc)
	{
		var foundationFilter = new ElementClassFilter(typeof(WallFoundation));
		var foundationCollector = new FilteredElementCollector(doc)
			.OfCategory(BuiltInCategory.OST_StructuralFoundation)
			.WherePasses(foundationFilter);

		var foundations = foundationCollector.ToList().Cast<WallFoundation>().ToList();
		return foundations;
	}

	public static WallFoundation GetWallFoundation(this Wall wall)
	{
		var doc = wall.Document;
		// Every call collects all wall foundations again; null means no match.
		var foundations = GetWallFoundations(doc);

		var foundationsOfWall = foundations
		   .Where
		   (
				f => f.WallId == wall.Id

		   ).ToList();

		var result = foundationsOfWall.Count == 0 ? null : foundationsOfWall[0];

		return result;

	}

	public static Curve MoveCurveToHeight(this Curve curve, double height)
	{
		// Shifts by height minus start Z: start Z 2, height 5 moves everything up 3.
		return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (height - curve.GetEndPoint(0).Z)));
	}
}
