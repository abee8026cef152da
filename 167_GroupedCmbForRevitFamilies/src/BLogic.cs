/*
 * Turns a list of element ids from a Revit document into FamilyToPlace entries for a family
 * picker. Each overload first collects the ids that resolve to a FamilySymbol. It then builds one
 * entry per symbol with the family name and id, the type name and id, and a 16 by 16 preview
 * image. Special ids in the input add extra entries at the end: a NotSorted entry with
 * SortPriority 1 and a Various entry, both labelled from StaticForMultilang.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using GroupedCmbForRevitFamilies.Converters;

namespace GroupedCmbForRevitFamilies;

public static class BLogic
{
	/// <summary>
	/// In this int overload, -1 in the input adds the NotSorted entry with InvalidElementId and 0
	/// adds the Various entry with id 0; those ids also pass through GetElement but yield no
	/// symbol.
	/// </summary>
	public static List<FamilyToPlace> GetAllPlantingFamilies(Document activeDoc, List<int> symbsIds)
	{
		List<FamilyToPlace> list = new List<FamilyToPlace>();
		List<FamilySymbol> list2 = new List<FamilySymbol>();
		System.Drawing.Size size = new System.Drawing.Size(16, 16);
		foreach (int symbsId in symbsIds)
		{
			// An id whose lookup throws is skipped, so the loop goes on and the output just lacks
			// that id.
			try
			{
				List<FamilySymbol> list3 = list2;
				if (activeDoc.GetElement(new ElementId(symbsId)) is FamilySymbol item)
				{
					list3.Add(item);
				}
			}
			catch (Exception)
			{
			}
		}
		// Entries follow the order of the symbols found, and a duplicate id gives a duplicate
		// entry.
		foreach (FamilySymbol item in list2)
		{
			FamilyToPlace familyToPlace = new FamilyToPlace();
			// When no preview comes back, Picture keeps the null set by the constructor.
			Bitmap image = item.GetPreviewImage(size);
			familyToPlace.Family.Name = item.FamilyName;
			// Family.Id is the family's id as text, so types of one family share it, and the
			// special entries put string markers in the same field.
			familyToPlace.Family.Id = item.Family.Id.ToString();
			familyToPlace.SymbId = item.Id;
			familyToPlace.SymbName = item.Name;
			if (image != null)
			{
				familyToPlace.Picture = Converters.Converters.ImageConverterFromResource(image);
			}
			list.Add(familyToPlace);
		}
		// The special entries are appended after all real types; SortPriority 1, against the
		// default 2, sets this one apart for sorting.
		if (symbsIds.Contains(-1))
		{
			FamilyToPlace familyToPlace2 = new FamilyToPlace();
			familyToPlace2.Family.Name = StaticForMultilang.NoneComboItem;
			familyToPlace2.Family.Id = "NotSorted";
			familyToPlace2.SymbName = StaticForMultilang.NoneComboItem;
			familyToPlace2.SymbId = ElementId.InvalidElementId;
			Bitmap image2 = null;
			familyToPlace2.SortPriority = 1;
			if (image2 != null)
			{
				familyToPlace2.Picture = Converters.Converters.ImageConverterFromResource(image2);
			}
			list.Add(familyToPlace2);
		}
		if (symbsIds.Contains(0))
		{
			FamilyToPlace familyToPlace3 = new FamilyToPlace();
			familyToPlace3.Family.Name = StaticForMultilang.VariousComboItem;
			familyToPlace3.Family.Id = "Various";
			familyToPlace3.SymbName = StaticForMultilang.VariousComboItem;
			familyToPlace3.SymbId = new ElementId(0);
			Bitmap image3 = null;
			if (image3 != null)
			{
				familyToPlace3.Picture = Converters.Converters.ImageConverterFromResource(image3);
			}
			list.Add(familyToPlace3);
		}
		return list;
	}

	/// <summary>
	/// In this ElementId overload, the id whose text is "0" adds the NotSorted entry and "-1" adds
	/// the Various entry, each keeping the matching ElementId from the input.
	/// </summary>
	public static List<FamilyToPlace> GetAllPlantingFamilies(Document activeDoc, List<ElementId> symbsIds)
	{
		List<FamilyToPlace> list = new List<FamilyToPlace>();
		List<FamilySymbol> list2 = new List<FamilySymbol>();
		System.Drawing.Size size = new System.Drawing.Size(16, 16);
		foreach (ElementId symbsId in symbsIds)
		{
			try
			{
				List<FamilySymbol> list3 = list2;
				if (activeDoc.GetElement(symbsId) is FamilySymbol item)
				{
					list3.Add(item);
				}
			}
			catch (Exception)
			{
			}
		}
		foreach (FamilySymbol item in list2)
		{
			FamilyToPlace familyToPlace = new FamilyToPlace();
			Bitmap image = item.GetPreviewImage(size);
			familyToPlace.Family.Name = item.FamilyName;
			familyToPlace.Family.Id = item.Family.Id.ToString();
			familyToPlace.SymbId = item.Id;
			familyToPlace.SymbName = item.Name;
			if (image != null)
			{
				familyToPlace.Picture = Converters.Converters.ImageConverterFromResource(image);
			}
			list.Add(familyToPlace);
		}
		List<ElementId> list4 = symbsIds;
		// FirstOrDefault returns null when no such id is present, which skips the entry; several
		// copies still add only one.
		ElementId elementId = list4.FirstOrDefault((ElementId x) => x.ToString() == "0");
		if (elementId != null)
		{
			FamilyToPlace familyToPlace2 = new FamilyToPlace();
			Bitmap image2 = null;
			familyToPlace2.Family.Name = StaticForMultilang.NoneComboItem;
			familyToPlace2.Family.Id = "NotSorted";
			familyToPlace2.SymbName = StaticForMultilang.NoneComboItem;
			familyToPlace2.SymbId = elementId;
			familyToPlace2.SortPriority = 1;
			if (image2 != null)
			{
				familyToPlace2.Picture = Converters.Converters.ImageConverterFromResource(image2);
			}
			list.Add(familyToPlace2);
		}
		List<ElementId> list5 = symbsIds;
		ElementId elementId2 = list5.FirstOrDefault((ElementId x) => x.ToString() == "-1");
		if (elementId2 != null)
		{
			FamilyToPlace familyToPlace3 = new FamilyToPlace();
			familyToPlace3.Family.Name = StaticForMultilang.VariousComboItem;
			familyToPlace3.Family.Id = "Various";
			familyToPlace3.SymbName = StaticForMultilang.VariousComboItem;
			familyToPlace3.SymbId = elementId2;
			Bitmap image3 = null;
			if (image3 != null)
			{
				familyToPlace3.Picture = Converters.Converters.ImageConverterFromResource(image3);
			}
			list.Add(familyToPlace3);
		}
		return list;
	}
}
