/*
 * Keeps one DirectShape in the Revit document as a preview of sketch curves, and rebuilds its
 * geometry whenever the curves, level or line style change. The shape carries a mark from the mark
 * storage, so GetCurves reads the current curves back from the document rather than from memory.
 * Init must run first to bind the document and clear the shape id and the flags. Create reuses the
 * shape while its id still resolves to a valid element, or else builds and marks a new empty one;
 * it then sets the geometry and toggles the reset-sketch command. Two flags record whether the
 * last pass changed the preview and whether it may have changed at any point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS.SketchPreviewMarkStorage;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS
{
  internal class SketchPreviewCreator : ISketchPreviewCreator
  {
    public SketchPreviewCreator(IInterfaceManager interfaceManager,
      IDirectShapeCreator directShapeCreator,
      ISketchPreviewMarkStorage sketchPreviewMarkStorage,
      IMainViewModelManager mainViewModelManager)
    {
      _interfaceManager = interfaceManager;
      _directShapeCreator = directShapeCreator;
      _sketchPreviewMarkStorage = sketchPreviewMarkStorage;
      _mainViewModelManager = mainViewModelManager;
    }

    /// <summary>
    /// Resets the shape id to InvalidElementId, so the next Create builds a new shape instead of
    /// looking for one in an earlier document.
    /// </summary>
    public void Init(Document doc)
    {
      _doc = doc;
      _directShapeId = ElementId.InvalidElementId;
      _wasPossiblyEverChanged = false;
      _wasLastTimeChangedChanged = false;
    }

    public bool WasLastTimeChanged => _wasLastTimeChangedChanged;

    public bool WasPossiblyEverChanged => _wasPossiblyEverChanged;

    public IList<Curve> GetCurves()
    {
      IList<Curve> curves = _sketchPreviewMarkStorage.GetMarkedCurves(_doc);
      // Curves come from every marked element, and each one is cloned so the returned objects are
      // separate from the element geometry.
      return curves.Select(s => s.Clone()).ToList();
    }

    /// <summary>
    /// Shifts the preview along Z so the start point of its first curve meets the level's project
    /// elevation. For example, start Z 10 and elevation 12 give a +2 translation. A missing level
    /// counts as elevation 0, and differences under 1e-6 skip the rebuild.
    /// </summary>
    public void SetLevel(ElementId levelId)
    {
      IList<Curve> outerCurves = GetCurves();
      if (!outerCurves.Any())
      {
        return;
      }

      var firstOuterCurve = outerCurves.FirstOrDefault();
      double initialHeight = firstOuterCurve == null? 0 : firstOuterCurve.GetEndPoint(0).Z;
      Level level = _doc.GetElement(levelId) as Level;
      var finalHeight = level == null? 0 : level.ProjectElevation;
      if (Math.Abs(initialHeight - finalHeight) < 1e-6)
      {
        return;
      }

      var transform = Transform.CreateTranslation(
        XYZ.BasisZ * (finalHeight - initialHeight));
      var transformedCurves = outerCurves
        .Select(s => s.CreateTransformed(transform))
        .ToList();

      // Passing true means the moved curves are set back to the solid style.
      Create(transformedCurves, true);
    }

    /// <summary>
    /// The last-pass flag follows each call, but the ever-changed flag is only raised here; only
    /// Init clears it.
    /// </summary>
    public void SetWasChanged(bool wasChanged)
    {
      _wasLastTimeChangedChanged = wasChanged;
      if (wasChanged)
      {
        _wasPossiblyEverChanged = true;
      }
    }

    /// <summary>
    /// Does nothing when no valid shape exists. The id is kept after deletion, so IsElemValid then
    /// finds no element and the next Create makes a new shape.
    /// </summary>
    public void ResetPreview()
    {
      if (!IsElemValid())
        return;
      _wasPossiblyEverChanged = true;
      _doc.Delete(_directShapeId);
      _mainViewModelManager.SetIsResetSketchEnabled(false);
    }

    public void SetStyle(InnerLineStyle style)
    {
      IList<Curve> curves = GetCurves();
      if (!curves.Any())
      {
        return;
      }

      // The chosen style is applied here, and Create is told not to overwrite it with solid.
      _interfaceManager.SetLineStyle(curves, style);

      Create(curves, false);
    }

    public void Create(IList<Curve> curves, bool setLineStyle = true)
    {
      if (setLineStyle)
      {
        SetLineStyle(curves);
      }

      // A new empty shape is made and marked only when the stored id no longer resolves to a live
      // element, so repeated calls reuse one preview.
      if (!IsElemValid())
      {
        _directShapeId = CreateDirectShape();
        _sketchPreviewMarkStorage.Mark(new List<Element>() { _doc.GetElement(_directShapeId) });
      }

      SetShape(curves);
      // The reset command is enabled only when there are curves to show.
      _mainViewModelManager.SetIsResetSketchEnabled(curves.Any());
    }

    private void SetShape(IList<Curve> curves)
    {
      // ValidateObjects can return a different set of curves; if any input curve is missing from
      // the result, the preview counts as possibly changed.
      var shapeCurves = _directShapeCreator.ValidateObjects(curves.Cast<GeometryObject>().ToList());
      if (!_wasPossiblyEverChanged)
      {
        _wasPossiblyEverChanged = CheckAreCurvesTheSame(curves, shapeCurves.Cast<Curve>().ToList()) == false;
      }

      var directShape = _doc.GetElement(_directShapeId) as DirectShape;
      _directShapeCreator.SetShapeForAbsoluteVisibility(directShape, shapeCurves);
    }
    
    /// <summary>
    /// Ignores order: the counts must match, and List.Contains, which uses each curve's Equals,
    /// must find every initial curve in the final list.
    /// </summary>
    private bool CheckAreCurvesTheSame(IList<Curve> iniCurves, List<Curve> finCurves)
    {
      if (iniCurves.Count != finCurves.Count)
      {
        return false;
      }

      foreach (var iniCurve in iniCurves)
      {
        if (!finCurves.Contains(iniCurve))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// True only when the id is set, is not InvalidElementId, resolves to an element, and that
    /// element is still a valid object.
    /// </summary>
    private bool IsElemValid()
    {
      if (_directShapeId != null && !_directShapeId.Equals(ElementId.InvalidElementId))
      {
        var elemt = _doc.GetElement(_directShapeId);
        if (elemt == null)
        {
          return false;
        }

        return elemt.IsValidObject;
      }

      return false;
    }

    public void SetCurvesToRecreate(IList<Curve> curves)
    {
      _curvesToRecreate = curves;
    }

    /// <summary>
    /// Rebuilds with the solid style from the list given to SetCurvesToRecreate; the list is null
    /// until that has been called.
    /// </summary>
    public void Recreate()
    {
      Create(_curvesToRecreate, true);
    }

    private ElementId CreateDirectShape()
    {
      // The shape starts with no geometry, and SetShape fills it in afterwards.
      ElementId shapeId = _directShapeCreator.Create(new List<GeometryObject>());
      SetPresentationType(_doc.GetElement(shapeId) as DirectShape, true);

      return shapeId;
    }

    private void SetPresentationType(DirectShape directShape, bool onTopOfModelElements)
    {
      if (directShape == null)
      {
        return;
      }

      // Presentation options are changed only when the application version number is 2022 or
      // higher.
      if (int.Parse(directShape.Document.Application.VersionNumber) < 2022)
      {
        return;
      }

      var x = directShape.GetOptions();
      if (x == null)
      {
        return;
      }

      const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
      // The property is looked up by reflection. If it is not found, propertyInfo is null and
      // nothing is set; the bool is passed as 1 or 0, and any failure while setting it is ignored.
      PropertyInfo propertyInfo = typeof(DirectShapeOptions).GetProperty("PresentationType", flags);
      try
      {
        propertyInfo?.SetValue(x, Convert.ToInt32(onTopOfModelElements));
        directShape?.SetOptions(x);
      }
      catch (Exception)
      {
      }
    }

    private void SetLineStyle(IList<Curve> curves)
    {
      _interfaceManager.SetLineStyle(curves, InnerLineStyle.SOLID);
    }

    private readonly IInterfaceManager _interfaceManager;
    private readonly IDirectShapeCreator _directShapeCreator;
    private readonly ISketchPreviewMarkStorage _sketchPreviewMarkStorage;
    private readonly IMainViewModelManager _mainViewModelManager;
    /// <summary>
    /// Id of the single preview shape; it is InvalidElementId after Init.
    /// </summary>
    private ElementId _directShapeId;
    private IList<Curve> _curvesToRecreate;
    private Document _doc;
    private bool _wasLastTimeChangedChanged;
    private bool _wasPossiblyEverChanged;
  }
}
