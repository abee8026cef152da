/*
 * Keeps one DirectShape in the Revit document as a preview of sketch curves, and tracks whether
 * those curves may have changed. Init must run first: it binds the document and clears the shape
 * id and the change flags. Create builds the DirectShape only when needed, tags it through the
 * mark storage, and replaces its geometry. GetCurves reads curves back from every tagged element,
 * not from the stored id. SetLevel and SetStyle rebuild the shape from those curves. ResetPreview
 * deletes the shape and turns off the reset-sketch command in the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS.SketchPreviewMarkStorage;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS
{
	internal class SketchPreviewCreator : ISketchPreviewCreator
	{
		private readonly IInterfaceManager _interfaceManager;
		private readonly IDirectShapeCreator _directShapeCreator;
		private readonly ISketchPreviewMarkStorage _sketchPreviewMarkStorage;
		private readonly IMainViewModelManager _mainViewModelManager;
		private ElementId _directShapeId;
		private IList<Curve> _curvesToRecreate;
		private Document _doc;
		/// <summary>
		/// Holds the last value passed to SetWasChanged; Init resets it to false.
		/// </summary>
		private bool _wasLastTimeChangedChanged;
		/// <summary>
		/// Once this is true it stays true until Init. It is set by SetWasChanged(true), by
		/// ResetPreview, or by SetShape when validation alters the curves.
		/// </summary>
		private bool _wasPossiblyEverChanged;


		public SketchPreviewCreator(IInterfaceManager interfaceManager, IDirectShapeCreator directShapeCreator,
			ISketchPreviewMarkStorage sketchPreviewMarkStorage, IMainViewModelManager mainViewModelManager)
		{
			_interfaceManager = interfaceManager;
			_directShapeCreator = directShapeCreator;
			_sketchPreviewMarkStorage = sketchPreviewMarkStorage;
			_mainViewModelManager = mainViewModelManager;
		}

		#region ISketchPreviewCreator Implementation

		public void Init(Document doc)
		{
			_doc = doc;
			_directShapeId = ElementId.InvalidElementId;
			_wasLastTimeChangedChanged = false;
			_wasPossiblyEverChanged = false;
		}

		public bool WasLastTimeChanged => _wasLastTimeChangedChanged;
		public bool WasPossiblyEverChanged => _wasPossiblyEverChanged;


		public IList<Curve> GetCurves()
		{
			var markedCurves = _sketchPreviewMarkStorage.GetMarkedCurves(_doc);
			// Clones each curve, so callers can transform or restyle the copies without touching
			// geometry taken from the elements.
			return markedCurves.Select(s => s.Clone()).ToList();
		}


		public void SetLevel(ElementId levelId)
		{
			var curves = GetCurves();
			if (!curves.Any()) return;

			var firstCurve = curves.FirstOrDefault();
			// The start point Z of the first curve is the reference height. For example, curves at
			// Z=10 with a level elevation of 12 are moved up by 2.
			var avgZ = firstCurve?.GetEndPoint(0).Z ?? 0;

			var level = _doc.GetElement(levelId) as Level;
			var levelElevation = level?.ProjectElevation ?? 0;

			// If the curves are already within 1e-6 of the level, the shape is not rebuilt.
			if (Math.Abs(avgZ - levelElevation) < 1e-6) return;

			var transform = Transform.CreateTranslation(XYZ.BasisZ * (levelElevation - avgZ));
			var newCurves = curves.Select(s => s.CreateTransformed(transform)).ToList();
			Create(newCurves, true);
		}


		public void SetWasChanged(bool wasChanged)
		{
			_wasLastTimeChangedChanged = wasChanged;
			if (wasChanged)
				_wasPossiblyEverChanged = true;
		}

		public void ResetPreview()
		{
			// Without a valid preview element there is nothing to delete, and the change flag
			// stays as it was.
			if (!IsElemValid()) return;
			_wasPossiblyEverChanged = true;
			_doc.Delete(_directShapeId);
			_mainViewModelManager.SetIsResetSketchEnabled(false);
		}


		public void SetStyle(InnerLineStyle style)
		{
			var curves = GetCurves();
			if (!curves.Any()) return;

			_interfaceManager.SetLineStyle(curves, style);
			// Passes false so the style just applied is not overwritten by the ORGANISER style.
			Create(curves, false);
		}


		public void Create(IList<Curve> curves, bool setLineStyle = true)
		{
			if (setLineStyle)
				SetLineStyle(curves);
			// A new shape is made if the id was never set or the element was deleted. It is tagged
			// so that GetMarkedCurves can find it later.
			if (!IsElemValid())
			{
				_directShapeId = CreateDirectShape();
				_sketchPreviewMarkStorage.Mark(new List<Element> { _doc.GetElement(_directShapeId) });
			}

			SetShape(curves);
			// Reset is enabled only while at least one curve is shown.
			_mainViewModelManager.SetIsResetSketchEnabled(curves.Any());
		}


		private void SetShape(IList<Curve> curves)
		{
			var objsToCreate = _directShapeCreator.ValidateObjects(curves.Cast<GeometryObject>().ToList());
			if (!_wasPossiblyEverChanged)
			{
				// The curves are compared only while the flag is still false. If validation drops
				// or replaces any curve, the flag becomes true.
				_wasPossiblyEverChanged = !CheckAreCurvesTheSame(curves, objsToCreate.Cast<Curve>().ToList());
			}

			var directShape = _doc.GetElement(_directShapeId) as DirectShape;
			_directShapeCreator.SetShapeForAbsoluteVisibility(directShape, objsToCreate);
		}


		private bool CheckAreCurvesTheSame(IList<Curve> iniCurves, List<Curve> finCurves)
		{
			// The lists match when their counts are equal and every initial curve is contained in
			// the final list; order is ignored.
			if (iniCurves.Count != finCurves.Count)
				return false;

			foreach (var curve in iniCurves)
			{
				if (!finCurves.Contains(curve))
				{
					return false;
				}
			}
			return true;
		}


		private bool IsElemValid()
		{
			if (_directShapeId != null && !_directShapeId.Equals(ElementId.InvalidElementId))
			{
				var elem = _doc.GetElement(_directShapeId);
				if (elem == null) return false;
				return elem.IsValidObject;
			}
			return false;
		}


		public void SetCurvesToRecreate(IList<Curve> curves)
		{
			_curvesToRecreate = curves;
		}


		/// <summary>
		/// Uses the curves last stored by SetCurvesToRecreate and applies the ORGANISER style.
		/// </summary>
		public void Recreate()
		{
			Create(_curvesToRecreate, true);
		}

		private ElementId CreateDirectShape()
		{
			// The shape starts empty; SetShape adds its geometry afterwards.
			var directShapeId = _directShapeCreator.Create(new List<GeometryObject>());
			SetPresentationType(_doc.GetElement(directShapeId) as DirectShape, true);
			return directShapeId;
		}

		private void SetPresentationType(DirectShape directShape, bool onTopOfModelElements)
		{
			if (directShape == null) return;

			// Revit versions before 2023 are left unchanged.
			if (int.Parse(directShape.Document.Application.VersionNumber) < 2023) return;
			var options = directShape.GetOptions();
			if (options == null) return;

			const string isToposolidCreationScenarioPropertyName = "IsToposolidCreationScenario";
			// Looks up a non-public instance property by reflection. If the property is absent,
			// the options are still written back unchanged.
			var presentationProperty = typeof(DirectShapeOptions).GetProperty(
				isToposolidCreationScenarioPropertyName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			
			try
			{
				if (presentationProperty is not null)
					presentationProperty.SetValue(options, Convert.ToInt32(onTopOfModelElements));

				if (directShape is not null)
					directShape.SetOptions(options);
			}
			catch (Exception)
			{
				// ignored
			}
			
			

		}
		

		private void SetLineStyle(IList<Curve> curves)
		{
			_interfaceManager.SetLineStyle(curves, InnerLineStyle.ORGANISER);
		}
		#endregion
	}
}
