/*
 * Creates a filled region in a view from ordered boundary curves and returns its id. The material
 * falls back from the foundation type, to the foundation category, to a material with a fixed
 * name, to a newly created one, and a factory turns it into a region type. The region gets a black
 * line style at the end. The caller must hold an open Transaction, since elements and a
 * SubTransaction are created.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using FilledRegionMy.Factories;

using System;
using System.Collections.Generic;
using System.Linq;

using FenriTro.Refactoring.LineStyle;
using Material = Autodesk.Revit.DB.Material;

internal static class FilledRegionCreator
{
	public static ElementId CreateFilledRegion(UIDocument uiDoc, View view, List<Curve> curves, bool isReverse, WallFoundationType foundationType)
	{
		ElementId result = ElementId.InvalidElementId;
		var document = uiDoc.Document;

		// An empty curve list returns InvalidElementId without touching the document.
		if (curves.Count == 0)
		{
			return result;
		}
		try
		{
			Material material = GetMaterial(foundationType, document);
			var filledRegionType = CreateFilledRegionType(material);

			var curveLoops = CurveLoops(curves, isReverse);

			var filledRegion = FilledRegion.Create(document, filledRegionType.Id, view.Id, curveLoops);
			result = filledRegion.Id;

			CreateLineStyle(document, filledRegion);
		}
		catch (Exception ex)
		{
			ex.ToString();
		}

		return result;
	}

	private static void CreateLineStyle(Document document, FilledRegion filledRegion)
	{
		var blackColor = new Color(0, 0, 0);
		var lineStyle = LineStyleService.FindOrCreateLineStyle(document, blackColor, "colorLightThickness1", "interiorDarkThickness3");
		filledRegion.SetLineStyleId(lineStyle.Id);
	}

	private static FilledRegionType CreateFilledRegionType(Material material)
	{
		FilledRegionType filledRegionType;
		bool isChange = false, isChange1 = false;
		try
		{
			// If the factory throws, it is called once more with the same material; a second
			// failure reaches the catch in CreateFilledRegion. Neither change flag is used.
			filledRegionType = FilledRegionTypeFactory.Create(material, out isChange);
		}
		catch (Exception)
		{
			filledRegionType = FilledRegionTypeFactory.Create(material, out isChange1);
		}

		FilledRegionType result = filledRegionType;
		return result;
	}

	private static Material GetMaterial(WallFoundationType foundationType, Document document)
	{
		string materialName = "Бетон";
		// The parameter may point to no element or to a non-material element; either way the cast
		// yields null and the next fallback is tried.
		Material material = document.GetElement(foundationType.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM).AsElementId()) as Material;
		if (material != null)
		{
			return material;
		}

		material = GetFoundationCategoryMaterial(document);

		if (material != null)
		{
			return material;
		}

		material = GetMaterial(document, materialName);

		if (material != null)
		{
			return material;
		}

		material = CreateMaterial(document, materialName);

		return material;
	}

	private static Material GetFoundationCategoryMaterial(Document document)
	{
		Material result;
		var categories = document.Settings.Categories;
		var foundationCategory = categories[BuiltInCategory.OST_StructuralFoundation];
		result = foundationCategory.Material;
		return result;
	}
	private static Material GetMaterial(Document document, string name)
	{
		var material = new FilteredElementCollector(document)
			.OfClass(typeof(Material))
			.Cast<Material>()
			.FirstOrDefault
			(
				m =>
				m.Name == name

			);

		return material;
	}
	private static Material CreateMaterial(Document document, string materialName)
	{
		Material material;

		using (SubTransaction subTransaction = new SubTransaction(document))
		{
			subTransaction.Start();

			// A solid fill pattern is preferred; otherwise the first fill pattern in the document
			// is used.
			var fillPattern = new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(pattern => pattern.GetFillPattern().IsSolidFill) ?? new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault();
			ElementId newMaterialId = Material.Create(document, materialName);
			material = document.GetElement(newMaterialId) as Material;

			material.SurfaceBackgroundPatternId = fillPattern.Id;
			material.SurfaceBackgroundPatternColor = new Color(127, 127, 127);
			material.SurfaceForegroundPatternId = fillPattern.Id;
			material.SurfaceForegroundPatternColor = new Color(127, 127, 127);
			subTransaction.Commit();
		}

		return material;
	}

	private static List<CurveLoop> CurveLoops(List<Curve> curves, bool isReverse)
	{
		// All curves go into one loop, so each must start where the previous one ends or Append
		// throws; mirroring maps shared endpoints alike and keeps them connected.
		var loop = new CurveLoop();
		for (int i = 0; i < curves.Count; i++)
		{
			var curve = curves[i];
			if (isReverse)
			{
				curve = CurveAxisSwapper.SwapAxesCurve(curve);
			}
			loop.Append(curve);
		}

		var loops = new List<CurveLoop>() { loop };
		return loops;
	}
}
