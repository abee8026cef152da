/*
 * Creates wall-category DirectShapes for walls whose ids are stored in extensible storage on a
 * host family instance. GetWallsByHost reads that id list. CutWallWithSolids takes the
 * DiameterSolids from RevitGeometry.yj for each listed wall and turns the WallProfileBuilder
 * profile of those walls into one spline. It then builds a solid from the spline through
 * TessellatedFaceBuilder.ro and intersects that solid with each of the collected solids.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class WallCutter
{
	public static void CutWallWithSolids(Autodesk.Revit.DB.Wall wall, Autodesk.Revit.DB.ElementId hostId)
	{
		// The wall passed in only supplies the document; the walls processed come from the host's
		// stored list.
		Autodesk.Revit.DB.Document document = ((Autodesk.Revit.DB.Element)wall).Document;
		List<Autodesk.Revit.DB.Wall> list = GetWallsByHost(document, hostId);
		List<Autodesk.Revit.DB.Solid> list2 = list.SelectMany((Autodesk.Revit.DB.Wall x) => RevitGeometry.yj(x, DisplayCurveTypesRevit.Cuts, (Autodesk.Revit.DB.XYZ)null, (List<Autodesk.Revit.DB.Curve>)null, (List<Autodesk.Revit.DB.XYZ>)null, (List<Autodesk.Revit.DB.XYZ>)null, (List<Autodesk.Revit.DB.XYZ>)null, (List<Autodesk.Revit.DB.XYZ>)null, (List<Autodesk.Revit.DB.XYZ>)null, (List<Autodesk.Revit.DB.PlanarFace>)null, (List<Autodesk.Revit.DB.PlanarFace>)null, (List<Autodesk.Revit.DB.PlanarFace>)null, (Autodesk.Revit.DB.PlanarFace)null, (Autodesk.Revit.DB.PlanarFace)null).ShapeEditingData.DiameterSolids).ToList();
		WallProfileBuilder builder = new WallProfileBuilder(list);
		builder.Groups.First();
		List<Autodesk.Revit.DB.XYZ> list3 = new List<Autodesk.Revit.DB.XYZ>();
		foreach (Autodesk.Revit.DB.Curve item in builder.Profile)
		{
			// Each profile curve is tessellated, and the points are joined in profile order so
			// they can be refit as one open Hermite spline.
			List<Autodesk.Revit.DB.XYZ> collection = item.Tessellate().ToList();
			list3.AddRange(collection);
		}
		list3 = CurveUtils.CleanPoints(list3, 0.0032808398950131233);
		Autodesk.Revit.DB.Curve curve = Autodesk.Revit.DB.HermiteSpline.Create(list3, false);
		double num = RevitGeometry.GetFacesHeightLimit(list2, false);
		double num2 = RevitGeometry.GetFacesHeightLimit(list2, true);
		// The curve is placed 1 below the limit from the false call, and the height passed on is
		// the vertical range plus 2. For example, limits 0 and 10 give elevation -1 and height 12.
		curve = GeometryExtensions.FlattenToElevation(curve, num - 1.0);
		double full = System.Math.Abs(num2 - num) + 2.0;
		Autodesk.Revit.DB.Solid solid = TessellatedFaceBuilder.ro(curve, full, Autodesk.Revit.DB.XYZ.BasisZ);
		foreach (Autodesk.Revit.DB.Solid item2 in list2)
		{
			// Each intersection has its own try, so a failing boolean or DirectShape call skips
			// only that solid.
			try
			{
				Autodesk.Revit.DB.Solid geometry = Autodesk.Revit.DB.BooleanOperationsUtils.ExecuteBooleanOperation(solid, item2, Autodesk.Revit.DB.BooleanOperationsType.Intersect);
				DirectShapeFactory.CreateDirectShape(document, geometry, Strings.ki(1198405996), Autodesk.Revit.DB.BuiltInCategory.OST_Walls);
			}
			catch (System.Exception)
			{
			}
		}
	}

	public static List<Autodesk.Revit.DB.Wall> GetWallsByHost(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.ElementId hostId)
	{
		List<Autodesk.Revit.DB.Wall> list = new List<Autodesk.Revit.DB.Wall>();
		Autodesk.Revit.DB.FamilyInstance element = document.GetElement(hostId) as Autodesk.Revit.DB.FamilyInstance;
		// An empty list is returned when the host is not a FamilyInstance, the schema is not
		// registered, or the entity is missing or invalid.
		Autodesk.Revit.DB.ExtensibleStorage.Schema schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(new System.Guid(Strings.ki(1198406093)));
		if (element == null || schema == null)
		{
			return list;
		}
		Autodesk.Revit.DB.ExtensibleStorage.Entity entity = ((Autodesk.Revit.DB.Element)element).GetEntity(schema);
		if (entity == null || !entity.IsValid())
		{
			return list;
		}
		// Ids that no longer resolve to an element give null and are dropped.
		list = (from x in entity.Get<System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId>>(Strings.ki(1198406002))
			select (Autodesk.Revit.DB.Wall)document.GetElement(x)).Where((Autodesk.Revit.DB.Wall w) => w != null).ToList();
		return list;
	}
}
