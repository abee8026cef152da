/*
 * Switches a plan view to a temporary horizontal work plane at the top or bottom of its view
 * range, and later puts the view back. Activate replaces the view's sketch plane and briefly
 * creates and deletes point shapes around the crop region while the work plane is shown. It also
 * sets the far leader offset of the view's elevation mark to zero. Reset restores the original
 * sketch plane, the saved graphic overrides and the saved offset. OverrideSettingsForWorkPlane
 * must run before Reset for overrides to be restored, and the document edits need an open Revit
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    using View = Autodesk.Revit.DB.View;
	public partial class ViewPlanSketchPlaneFactory : ISketchPlaneFactory
	{
		private readonly ViewPlan _viewPlan;
		private readonly Document _doc;
		/// <summary>
		/// Sketch plane the view had at construction, possibly null; Reset puts it back.
		/// </summary>
		private readonly SketchPlane _currentSketchPlane;
		private IList<ElementId> _elementsInView;
		private bool _isActivated;
		/// <summary>
		/// Overrides of the elevation mark captured by OverrideSettingsForWorkPlane and reapplied
		/// by Reset.
		/// </summary>
		private OverrideGraphicSettings _overrideGraphicSettings;
		/// <summary>
		/// Far leader offset read from the elevation mark before Activate set it to zero; null
		/// means there is nothing to restore.
		/// </summary>
		private double? _viewPlanElevation;
		/// <summary>
		/// First elevation mark that depends on the view, or null; every mark-related step is
		/// skipped when it is null.
		/// </summary>
		private readonly Element _element;
		private readonly InterfaceManager _interfaceManager;
		private readonly DirectShapeCreator _directShapeCreator;

		public ViewPlanSketchPlaneFactory(ViewPlan viewPlan, InterfaceManager interfaceManager, DirectShapeCreator directShapeCreator)
		{
			_viewPlan = viewPlan;
			_doc = viewPlan.Document;
			_currentSketchPlane = viewPlan.SketchPlane; // if this value is exist we must return it back 
			_element = GetElement(viewPlan);
			SetActivated(false); // После того, как мы вызвали Activate - Класс изменяет состояние
			_interfaceManager = interfaceManager;
			_directShapeCreator = directShapeCreator;
		}

		public bool IsActivated => _isActivated;

		private void SetActivated(bool value)
		{
			_isActivated = value;
		}

		/// <summary>
		/// Asks the view for its dependent elements in the elevation-mark category and resolves the
		/// first id; with none, the result is null.
		/// </summary>
		private Element GetElement(View view)
		{
			var element = view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_ElevationMarks))
				.Select(_doc.GetElement).FirstOrDefault();

			return element;
		}

		/// <summary>
		/// Order matters: the tilted plane is set first, the final horizontal plane replaces it,
		/// and only then is the mark's offset zeroed.
		/// </summary>
		public void Activate(bool maxElevationNeeded)
		{
			CreateSketchPlan();
			SetElevationForSketchPlan(maxElevationNeeded);
			TurnOffIsolationAndCropBoxForElevationMark();
			SetActivated(true);
		}

		private void CreateSketchPlan()
		{
			// The plane passes through the origin, and its normal makes it almost vertical;
			// SetElevationForSketchPlan replaces it right after.
			var plane = Plane.CreateByNormalAndOrigin(GetNormal(), XYZ.Zero);
			var newSketchPlane = SketchPlane.Create(_doc, plane);
			_viewPlan.SketchPlane = newSketchPlane;
		}

		private XYZ GetNormal()
		{
			// The normal points along X tilted 0.1 radians downward: cos(-0.1) is about 0.995 and
			// sin(-0.1) about -0.0998, which is already unit length.
			var normal = new XYZ(Math.Cos(-0.1), 0, Math.Sin(-0.1)).Normalize();
			return normal;
		}

		private void SetElevationForSketchPlan(bool maxElevationNeeded)
		{
			// The point shapes are created at the new plane's height before the work plane is
			// shown, and deleted only after the view's sketch plane is set, so they exist while
			// ShowActiveWorkPlane runs.
			var sketchPlane = CreateSketchPlaneWithRightElevation(maxElevationNeeded);
			_elementsInView = FormPizyArray(sketchPlane.GetPlane().Origin.Z);
			ShowCreatedSketchPlane();
			_viewPlan.SketchPlane = sketchPlane;
			DeleteElements();
		}

		private SketchPlane CreateSketchPlaneWithRightElevation(bool maxElevationNeeded)
		{
			double elevation = 0;
			if (maxElevationNeeded)
			{
				elevation = GetElevationToTop();
			}
			else
				elevation = GetElevationToBottom();

			var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, elevation));
			var sketchPlane = SketchPlane.Create(_doc, plane);
			return sketchPlane;
		}

		/// <summary>
		/// Top clip level elevation plus its offset, lowered by one internal unit (foot). For
		/// example, a level at 10 with offset 3 gives 12; without a level the result is 0.
		/// </summary>
		private double GetElevationToTop()
		{
			var viewRange = _viewPlan.GetViewRange();
			var level = _doc.GetElement(viewRange.GetLevelId(PlanViewPlane.TopClipPlane)) as Level;
			double elevation = level == null ? 0 : level.ProjectElevation + viewRange.GetOffset(PlanViewPlane.TopClipPlane) - 1;
			return elevation;
		}

		/// <summary>
		/// Bottom clip level elevation plus its offset. For example, a level at 10 with offset -2
		/// gives 8; without a level the result falls back to -1.
		/// </summary>
		private double GetElevationToBottom()
		{
			var viewRange = _viewPlan.GetViewRange();
			var level = _doc.GetElement(viewRange.GetLevelId(PlanViewPlane.BottomClipPlane)) as Level;
			var elevation = level == null ? -1 : level.ProjectElevation + viewRange.GetOffset(PlanViewPlane.BottomClipPlane);
			return elevation;
		}

		/// <summary>
		/// Same computation as GetElevationToTop, callable without an instance.
		/// </summary>
		public static double GetElevationFromRange(Document doc, ViewPlan viewPlan)
		{
			var viewRange = viewPlan.GetViewRange();
			var level = doc.GetElement(viewRange.GetLevelId(PlanViewPlane.TopClipPlane)) as Level;
			double elevation = level == null ? 0 : level.ProjectElevation + viewRange.GetOffset(PlanViewPlane.TopClipPlane) - 1;
			return elevation;
		}
		private void ShowCreatedSketchPlane()
		{
			_viewPlan.ShowActiveWorkPlane();
		}

		/// <summary>
		/// Skips the delete call when no point shapes were created.
		/// </summary>
		private void DeleteElements()
		{
			if (!_elementsInView.Any())
				return;
			_doc.Delete(_elementsInView);
		}

		/// <summary>
		/// Each point becomes a Point geometry and then a direct shape; the returned ids are what
		/// DeleteElements removes.
		/// </summary>
		private IList<ElementId> FormPizyArray(double height)
		{
			var result = CreatePointArray(height)
				.Select(Point.Create)
				.Select(_directShapeCreator.Create)
				.ToList();
			return result;
		}

		private IList<XYZ> CreatePointArray(double height)
		{
			bool isSetCropBoxManually = IsSetCropBoxManually();
			var result = (isSetCropBoxManually
				? CreateCropBox(height)
				: CreateBigCropBox(height));
			return result;
		}

		/// <summary>
		/// Integer value 1 of the crop-region parameter selects the two points inside the crop box;
		/// any other value uses the large fixed set of four points.
		/// </summary>
		private bool IsSetCropBoxManually()
		{
			var result
				= (_viewPlan.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION).AsInteger() == 1);
			return result;
		}

		/// <summary>
		/// Both points lie on the crop box diagonal, each moved 0.1 inward from its corner, and are
		/// then given the target height by ResetHeight.
		/// </summary>
		private IList<XYZ> CreateCropBox(double height)
		{
			var cropBox = _viewPlan.CropBox;
			var direction = (cropBox.Max - cropBox.Min).Normalize();

			var result = new List<XYZ>()
				{
					cropBox.Min + direction * 0.1,
					cropBox.Max - direction * 0.1
				}.Select(xyz => ResetHeight(xyz, height))
				.ToList();
			return result;
		}

		/// <summary>
		/// Four points on the plus and minus X and Y axes, at distance 29999 and at the given
		/// height.
		/// </summary>
		private IList<XYZ> CreateBigCropBox(double height)
		{
			var result = new List<XYZ>()
				{
					new XYZ(-29999, 0, height),
					new XYZ(0, 29999, height),
					new XYZ(29999, 0, height),
					new XYZ(0, -29999, height)
				}.Select(Scale)
				.ToList();
			return result;
		}

		/// <summary>
		/// Rescales the whole vector, height included, to length 29999. With height 0 the points
		/// are unchanged; with a non-zero height, X or Y shrinks slightly and Z is scaled by the
		/// same factor.
		/// </summary>
		private XYZ Scale(XYZ vector)
		{
			const double mmlenth = 29999;
			var anglescale = mmlenth / vector.GetLength();
			var result = vector * anglescale;
			return result;
		}

		/// <summary>
		/// Saves the mark's far leader offset before setting it to 0; if the parameter is missing,
		/// nothing is saved or set.
		/// </summary>
		private void TurnOffIsolationAndCropBoxForElevationMark()
		{
			if (_element == null)
				return;

			var overridenElementOffsetFar = _element.get_Parameter(BuiltInParameter.LEADER_OFFSET_FAR);

			_viewPlanElevation = overridenElementOffsetFar?.AsDouble();

			overridenElementOffsetFar?.Set(0);
		}



		/// <summary>
		/// Restores, in order, the original sketch plane (possibly null), the saved overrides, the
		/// hidden work plane and then the saved leader offset.
		/// </summary>
		public void Reset()
		{
			_viewPlan.SketchPlane = _currentSketchPlane;
			ResetSketchPlanOverrides();
			_viewPlan.HideActiveWorkPlane();
			ResetElevationToElevationMark();
		}

		private void ResetElevationToElevationMark()
		{
			if (!_viewPlanElevation.HasValue)
				return;
			if (_element == null)
				return;
			var overridenElementOffsetFar = _element.get_Parameter(BuiltInParameter.LEADER_OFFSET_FAR);
			if (_viewPlanElevation.HasValue && overridenElementOffsetFar != null)
			{
				overridenElementOffsetFar.Set(_viewPlanElevation.Value);
			}
		}

		private void ResetSketchPlanOverrides()
		{
			// There is nothing to restore unless OverrideSettingsForWorkPlane captured overrides
			// for an existing mark.
			if (_element == null || _overrideGraphicSettings == null)
			{
				return;
			}

			// Views that do not allow graphics overrides are left as they are.
			if (!_viewPlan.AreGraphicsOverridesAllowed())
			{
				return;
			}
			_viewPlan.SetElementOverrides(_element.Id, _overrideGraphicSettings);
		}

		/// <summary>
		/// Saves the mark's current overrides first, so that Reset can reapply them after
		/// InterfaceManager changes them.
		/// </summary>
		public void OverrideSettingsForWorkPlane()
		{
			if (_element == null)
				return;

			_overrideGraphicSettings = _viewPlan.GetElementOverrides(_element.Id);
			_interfaceManager.SetSettingsForWorkPlane(_element.Id, _viewPlan);
		}

		public void Hide()
		{
			_viewPlan.HideActiveWorkPlane();
		}

		/// <summary>
		/// Hides the elevation marks collected by GetElementIdToHide; the early return avoids
		/// calling HideElements with an empty list.
		/// </summary>
		public void ResetViewSettings()
		{
			var elementIdToHide
				= GetElementIdToHide();
			if (!elementIdToHide.Any())
				return;
			_viewPlan.HideElements(elementIdToHide);
		}

		private IList<ElementId> GetElementIdToHide()
		{
			// Hides every other visible, hideable elevation mark in this view.
			var result = new FilteredElementCollector(_doc, _viewPlan.Id)
				.OfCategory(BuiltInCategory.OST_ElevationMarks)
				.Where(element => _element == null || !element.Id.Equals(_element.Id))
				.Where(element => element.CanBeHidden(_viewPlan))
				.Where(element => !element.IsHidden(_viewPlan))
				.Select(element => element.Id)
				.ToList();
			return result;
		}


	}
}
