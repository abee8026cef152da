/*
 * Reacts to deletions in a Revit document by repairing the filled-region types this add-in manages
 * whose stored material id no longer leads to a Material. Execute stores the document in a field
 * that every helper reads, then picks those types. For each type it chooses a replacement
 * material. Depending on the parent kind stored on the type, it then either rewrites the type's
 * patterns and colors or moves the type's filled regions onto another type carrying that material.
 * A per-run flag records whether an existing type with a dead link was reused, and one alert is
 * shown at the end.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;

internal sealed class MaterialUpdater : IUpdater 
{
	/// <summary>
	/// Set at the start of each run and read by every helper, so the helpers only work inside
	/// Execute.
	/// </summary>
	private Document _document;
	
	private readonly UpdaterId _updaterId;

	/// <summary>
	/// Reset per run and raised by GetTypeWithOldMaterial; Execute checks it once, after all types
	/// are processed.
	/// </summary>
	private bool _isShowTypeWithDifferentMaterialExistMessage;

	public MaterialUpdater(AddInId id)
	{
		// Pairs the add-in id with a fixed GUID; Revit identifies this updater by that pair
		// through GetUpdaterId.
		_updaterId = new UpdaterId(id, new Guid(Data.MaterialDeleteUpdaterGuid));
	}
	public void Execute(UpdaterData data)
	{
		try
		{
			if (SyncState.IsSynchronizing)
			{
				return;
			}
			if (DocumentGuard.IsDocumentDisabled(data.GetDocument()))
			{
				return;
			}
			
			_document = data.GetDocument();
			List<ElementId> deletingIds = data.GetDeletedElementIds().ToList();
			// Only deletions matter here; a run with no deleted ids changes nothing.
			if (!CollectionHelpers.HasAny(deletingIds))
			{
				return;
			}

			_isShowTypeWithDifferentMaterialExistMessage = false;
			List<FilledRegionType> filledRegionTypes = GetTypesToChange();
			filledRegionTypes.ForEach(this.ChangeMaterials);
			if (_isShowTypeWithDifferentMaterialExistMessage)
			{
				Data.ShowTypeWithDifferentMaterialExistAllertMessage();
			}
			
			
		}
		catch (Exception)
		{
		}
	}



	/// <summary>
	/// Only types that carry the material storage entity are managed by this add-in; of those,
	/// only the types whose link no longer leads to a material are changed (the host clears a
	/// stored id when its element is deleted).
	/// </summary>
	private List<FilledRegionType> GetTypesToChange()
	{
		var types = new FilteredElementCollector(_document)
				.OfClass(typeof(FilledRegionType))
				.WherePasses(new ExtensibleStorageFilter(new Guid(Data.MaterialStorageGuid)))
				.Cast<FilledRegionType>()
				.Where(f => f is not null && _document.GetElement(MaterialStorage.GetMaterialId(f)) is not Material)
				.ToList();

		return types;
	}
	private Material GetMaterialToChange(FilledRegionType filledRegionType)
	{
		// Tries the category material for the stored parent kind, then the first Material in the
		// document, then a newly created one. The third step is reached only when the document
		// holds no Material at all.
		Material material = GetMaterialByParent(filledRegionType) ?? GetExistingMaterial() ?? GetMaterialFromTrash();

		return material;
	}
	
	private Material GetExistingMaterial()
	{
		var material = new FilteredElementCollector(_document)
			.OfClass(typeof(Material))
			.Cast<Material>()
			.FirstOrDefault(m => m is not null);

		return material;
	}

	private Material GetMaterialFromTrash()
	{
		// The new id is also written into the material's own storage entity below, so the created
		// material links to itself.
		ElementId invalidId = Material.Create(_document, Data.DefaultMaterialName);
		Material material = (Material)_document.GetElement(invalidId);

		// Prefers the first drafting fill pattern and falls back to the first fill pattern of any
		// target; both surface patterns get it, in white.
		FillPatternElement fillPattern = new FilteredElementCollector(_document)
			.OfClass(typeof(FillPatternElement))
			.Cast<FillPatternElement>()
			.FirstOrDefault(f => f is not null && f.GetFillPattern().Target == FillPatternTarget.Drafting) ??
		new FilteredElementCollector(_document)
			.OfClass(typeof(FillPatternElement))
			.Cast<FillPatternElement>()
			.FirstOrDefault();

		material.SurfaceBackgroundPatternId = fillPattern.Id;
		material.SurfaceBackgroundPatternColor = new Color(255, 255, 255);
		material.SurfaceForegroundPatternId = fillPattern.Id;
		material.SurfaceForegroundPatternColor = new Color(255, 255, 255);
		MaterialStorage.SetMaterialId(material, invalidId);

		return material;
	}

	private Material GetMaterialByParent(FilledRegionType filledRegionType)
	{
		var parent = ParentTypeStorage.GetParentType(filledRegionType);
		Material material ;

		// Topo, Floor and Wall map to their category's material, which may itself be null. Any
		// other kind, Toposolid included, gives null, so the caller moves on to the next choice.
		if (parent.Equals(ParentType.Topo))
		{
			material = _document.Settings.Categories[BuiltInCategory.OST_Topography].Material;
		}
		else if (parent.Equals(ParentType.Floor))
		{
			material = _document.Settings.Categories[BuiltInCategory.OST_Floors].Material;
		}
		else if (parent.Equals(ParentType.Wall))
		{
			material = _document.Settings.Categories[BuiltInCategory.OST_Walls].Material;
		}
		else
			material = null;

		return material;

	}

	private void AddStorage(FilledRegionType filledRegionTypeFrom, Material materialTo)
	{
		var parent = ParentTypeStorage.GetParentType(filledRegionTypeFrom);
		// Floor and Toposolid types are edited in place. The regions of Topo types are moved to a
		// type carrying the new material, and Wall and other kinds are not changed here.
		if (parent.Equals(ParentType.Floor) | parent.Equals(ParentType.Toposolid))
		{
			SetProperies(filledRegionTypeFrom, materialTo);
		}
		if (parent.Equals(ParentType.Topo))
		{
			FilledRegionType filledRegionType = GetExitingTypeWithMaterial(materialTo);
			List<Element> elements = GetFilledRegionsFromType(filledRegionTypeFrom);
			elements.ForEach(fr => fr.ChangeTypeId(filledRegionType.Id));
		}

	}

	private void SetProperies(FilledRegionType filledRegionType, Material material)
	{
		Parameter hostMaterialParam = filledRegionType.LookupParameter(Data.ParamHostedMaterialName);
		hostMaterialParam?.Set(material.Name);

		// A value of 0 in the update-pattern parameter stops after the material name is written. A
		// missing parameter gives null, not 0, so the patterns are then updated.
		bool isNeedTochange = filledRegionType.LookupParameter(Data.ParamUpdatePatternName)?.AsInteger() == 0;
		if (isNeedTochange)
		{
			return;
		}

		filledRegionType.BackgroundPatternId = GetValidPatternIdByColor(material.SurfaceBackgroundPatternId);
		// A material with no surface pattern supplies its plain Color instead of the pattern
		// color.
		filledRegionType.BackgroundPatternColor = material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceBackgroundPatternColor;
		filledRegionType.ForegroundPatternId = GetValidPatternIdByColor(material.SurfaceForegroundPatternId);
		filledRegionType.ForegroundPatternColor = material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceForegroundPatternColor;

	}

	private ElementId GetValidPatternIdByColor(ElementId patternIdFrom)
	{

		// A set pattern id must resolve to a fill pattern. With no id, the first drafting fill
		// pattern is used, or InvalidElementId if none exists.
		if (patternIdFrom != ElementId.InvalidElementId)
		{
			return (_document.GetElement(patternIdFrom) is FillPatternElement el)? el.Id : null;
		}
		else
		{
			FillPatternElement filledPattern = new FilteredElementCollector(_document)
			.OfClass(typeof(FillPatternElement))
			.Cast<FillPatternElement>()
			.FirstOrDefault(f => f is not null && f.GetFillPattern().Target == FillPatternTarget.Drafting);
			bool isTypeDraftingExist = filledPattern is not null;
			if (isTypeDraftingExist)
			{
				return filledPattern.Id;
			}
			else
			{
				return ElementId.InvalidElementId;
			}
			
		}
	}

	private FilledRegionType GetExitingTypeWithMaterial(Material material)
	{
		// Tried in order: a type whose hosted-material parameter equals the material name, a type
		// whose stored material id matches, a type whose stored link is invalid or dead, and last
		// a new type made for this material.
		FilledRegionType filledRegionType = GetTypeWithMaterial(material) ??
			GetTypeWithDifferentMaterial(material) ?? 
			GetTypeWithOldMaterial(material) ?? 
			GetDefaultType(material);
		return filledRegionType;
	}

	private List<Element> GetFilledRegionsFromType(FilledRegionType filledRegionType)
	{
		// Every filled region in the document, across all views, whose type is the given one.
		List<Element> elements = new FilteredElementCollector(_document)
			.OfClass(typeof(FilledRegion))
			.Where(f => ((FilledRegion)f).GetTypeId() == filledRegionType.Id)
			.ToList();

		return elements;
	}

	private FilledRegionType GetTypeWithMaterial(Material material)
	{
		FilledRegionType filledRegionType = new FilteredElementCollector(_document)
			.OfClass(typeof(FilledRegionType))
			.Cast<FilledRegionType>()
			.FirstOrDefault(t => t.LookupParameter(Data.ParamHostedMaterialName)?.AsString() == material.Name);

		return filledRegionType;
	}

	private FilledRegionType GetTypeWithDifferentMaterial(Material material)
	{
		FilledRegionType filledRegionType = new FilteredElementCollector(_document)
			.OfClass(typeof(FilledRegionType))
			.Cast<FilledRegionType>()
			.FirstOrDefault(t => MaterialStorage.GetMaterialId(t) == material.Id);

		return filledRegionType;
	}
	private FilledRegionType GetTypeWithOldMaterial(Material material)
	{
		FilledRegionType type = new FilteredElementCollector(_document)
			.OfClass(typeof(FilledRegionType))
			.Cast<FilledRegionType>()
			.FirstOrDefault(t => MaterialStorage.GetMaterialId(t) == ElementId.InvalidElementId ||
						_document.GetElement(MaterialStorage.GetMaterialId(t)) is not Material);
		// When such a type is reused, its regions take its existing pattern settings unchanged,
		// and the flag makes Execute show the alert.
		if (type is not null)
		{
			_isShowTypeWithDifferentMaterialExistMessage = true;
		}
		return type;
	}
	private FilledRegionType GetDefaultType(Material material)
	{
		var parent = new FilteredElementCollector(_document)
			.OfClass(typeof(FilledRegionType))
			.Cast<FilledRegionType>()
			.FirstOrDefault();
		// The first filled-region type in the document serves as the template, and the copy is
		// named after the material.
		var newType = parent.Duplicate(material.Name) as FilledRegionType;
		ParametersSetter.SetParamsToFilledRegionType(newType, material.Name, Data.DefaultAreaName);
		ParametersSetter.SetTypeModifiable(newType, 1);
		newType.IsMasking = false;
		newType.BackgroundPatternId = GetValidPatternIdByColor(material.SurfaceBackgroundPatternId) ;
		newType.BackgroundPatternColor = material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceBackgroundPatternColor;

		newType.ForegroundPatternId = GetValidPatternIdByColor(material.SurfaceForegroundPatternId);
		newType.ForegroundPatternColor = material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceForegroundPatternColor;
		// The stored material id and the Topo parent make the new type a managed type, and
		// GetTypeWithDifferentMaterial finds it on later runs.
		MaterialStorage.SetMaterialId(newType, material.Id);
		ParentTypeStorage.SetParentType(newType, ParentType.Topo);

		return newType;
	}

	public UpdaterId GetUpdaterId()
	{
		return _updaterId;
	}

	public ChangePriority GetChangePriority()
	{
		return ChangePriority.FloorsRoofsStructuralWalls;
	}

	public string GetUpdaterName()
	{
		return "FilledRegion systems - Deleting types updater.";
	}

	public string GetAdditionalInformation()
	{
		return "Updates types paramerters that was set when deleting material.";
	}

	private void ChangeMaterials(FilledRegionType filledRegionType)
	{
		// Chooses the replacement material, then AddStorage applies it along the path given by the
		// type's parent kind.
		Material material = GetMaterialToChange(filledRegionType);
		AddStorage(filledRegionType, material);

	}
	
}
