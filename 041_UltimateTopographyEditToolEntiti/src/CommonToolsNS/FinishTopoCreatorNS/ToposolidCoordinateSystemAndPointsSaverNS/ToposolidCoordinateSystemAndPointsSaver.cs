/*
 * Saves a finished toposolid's sketch coordinate system, crease lines and reference points. Save
 * takes the elevation from the level plus the height-above-level parameter and builds a new
 * coordinate system from the sketch curves at that elevation. It writes that system onto the
 * curves and stores the creases transformed into it. It then compares the reference surface points
 * with the toposolid's shape vertices and stores the external and missed points. Save sets the
 * document field that the private helpers read, so they only work after Save has started.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS.SketchCoordinationSystemDefinerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidCoordinateSystemAndPointsSaverNS {
  internal class ToposolidCoordinateSystemAndPointsSaver : IToposolidCoordinateSystemAndPointsSaver {
    private readonly ISketchCoordinationSystemDefiner _sketchCoordinationSystemDefiner;
    private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
    private readonly IPointsComparer _pointsComparer;
    private readonly IExternalPointsStorage _externalPointsStorage;
    private readonly ICreaseInTopoElemStorage _creaseInTopoElemStorage;
    /// <summary>
    /// Set at the start of each Save call and read by the helper methods during that call.
    /// </summary>
    private Document _doc;

    public ToposolidCoordinateSystemAndPointsSaver(ISketchCoordinationSystemDefiner sketchCoordinationSystemDefiner, IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage,
        IPointsComparer pointsComparer, IExternalPointsStorage externalPointsStorage, ICreaseInTopoElemStorage creaseInTopoElemStorage) {
      _sketchCoordinationSystemDefiner = sketchCoordinationSystemDefiner;
      _toposolidCoordinateSystemStorage = toposolidCoordinateSystemStorage;
      _externalPointsStorage = externalPointsStorage;
      _creaseInTopoElemStorage = creaseInTopoElemStorage;
      _pointsComparer = pointsComparer;
    }

    public void Save(Toposolid toposolid, ReferenceGeometry referenceGeometry) {
      // A null toposolid is ignored without saving anything.
      if (toposolid is null)
        return;

      _doc = toposolid.Document;
      var extPointsBySurface = referenceGeometry.ExternalReferenceSurfacePoints;
      var elevation = GetToposolidElevation(toposolid);
      var curveElements = GeomUtils.GetSketchCurveElements(_doc.GetElement(toposolid.SketchId) as Sketch);
      var sketchCoordinationSystemNew = _sketchCoordinationSystemDefiner.Create(curveElements, elevation);
      // Stored coordinate-system data on these curve elements is deleted before the new system is
      // written to them.
      _toposolidCoordinateSystemStorage.Delete(curveElements.Cast<Element>().ToList());
      sketchCoordinationSystemNew.SaveToElements();
      SaveCreases(toposolid, referenceGeometry, sketchCoordinationSystemNew);

      var pointsByTopo = GetPointsFromToposolid(toposolid);
      // Missed points are reference surface points that the comparer reports as absent from the
      // toposolid vertices, with Z excluded from the comparison. They are transformed into the new
      // system before storing.
      var missedPoints = _pointsComparer.GetMissed(referenceGeometry.ReferenceSurfacePoints, pointsByTopo, includeZCoordinate: false)
                                                            .Select(sketchCoordinationSystemNew.TransformToSystem).ToList();
      var extPointsToSave = extPointsBySurface.Select(sketchCoordinationSystemNew.TransformToSystem).ToList();

      // External points are passed both as read from the reference geometry and as transformed
      // into the new system.
      _externalPointsStorage.Set(toposolid, extPointsBySurface, extPointsToSave, missedPoints);
    }

    private void SaveCreases(Toposolid toposolid, ReferenceGeometry referenceGeometry, SketchCoordinationSystem sketchCoordinationSystem) {
      // Only results that are Line instances after transformation are kept; other curve types are
      // dropped.
      var creaseLines = referenceGeometry.Creases.Select(sketchCoordinationSystem.TransformToSystem).OfType<Line>().ToList();
      _creaseInTopoElemStorage.Save(toposolid, creaseLines);
    }


    private IList<XYZ> GetPointsFromToposolid(Toposolid toposolid) {
      using var slabEditor = toposolid.GetSlabShapeEditor();
      // When shape editing is off, it is enabled and the document regenerated so vertex positions
      // can be read; the editor is disposed on return.
      if (!slabEditor.IsEnabled) {
        slabEditor.Enable();
        _doc.Regenerate();
      }
      return slabEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
    }

    private double GetToposolidElevation(Toposolid toposolid) {
      var level = _doc.GetElement(toposolid.LevelId) as Level;
      var elevationByLevel = level is null ? 0.0 : level.ProjectElevation;
      var elevationByParam = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM)?.AsDouble() ?? 0.0;
      // A missing level or parameter counts as 0; for example, a level at 10.0 with an offset of
      // 2.5 gives 12.5 in internal units.
      return elevationByLevel + elevationByParam;
    }
  }
}
