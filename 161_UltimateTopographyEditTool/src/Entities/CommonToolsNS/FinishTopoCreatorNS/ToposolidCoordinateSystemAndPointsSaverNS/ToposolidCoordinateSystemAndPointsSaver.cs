/*
 * Builds a coordinate system for a toposolid from its sketch curves and elevation, and stores the
 * reference points and creases expressed in that system. Save works out the level elevation plus
 * offset, then has the definer build the system from the sketch curves. It transforms the external
 * points, and the imported points the comparer reports as missing from the toposolid's current
 * shape vertices. It then writes the system to elements, saves creases and points, and finally
 * calls the coordinate system storage's Delete for the sketch curve elements. _doc is set by Save
 * and read by GetPointsFromToposolid, so that helper depends on Save running first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS.SketchCoordinationSystemDefinerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidCoordinateSystemAndPointsSaverNS
{
    internal class ToposolidCoordinateSystemAndPointsSaver : IToposolidCoordinateSystemAndPointsSaver
    {
        private readonly ISketchCoordinationSystemDefiner _sketchCoordinationSystemDefiner;
        private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
        private readonly IPointsComparer _pointsComparer;
        private readonly IExternalPointsStorage _externalPointsStorage;
        private readonly ICreaseInTopoElemStorage _creaseInTopoElemStorage;
        /// <summary>
        /// Reassigned on every Save call; GetPointsFromToposolid uses it to regenerate the
        /// document.
        /// </summary>
        private Document _doc;

        public ToposolidCoordinateSystemAndPointsSaver(ISketchCoordinationSystemDefiner sketchCoordinationSystemDefiner, IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage, IPointsComparer pointsComparer, IExternalPointsStorage externalPointsStorage, ICreaseInTopoElemStorage creaseInTopoElemStorage)
        {
            _sketchCoordinationSystemDefiner = sketchCoordinationSystemDefiner;
            _toposolidCoordinateSystemStorage = toposolidCoordinateSystemStorage;
            _creaseInTopoElemStorage = creaseInTopoElemStorage;
            _externalPointsStorage = externalPointsStorage;
            _pointsComparer = pointsComparer;
        }

        public void Save(Toposolid toposolid, ReferenceGeometry referenceGeometry)
        {
            // A null toposolid ends the call with nothing stored; referenceGeometry itself is not
            // checked.
            if (toposolid == null)
            {
                return;
            }

            _doc = toposolid.Document;
            IList<XYZ> externalPoints = referenceGeometry.ExternalReferenceSurfacePoints;
            IList<XYZ> importedPoints = referenceGeometry.ReferenceSurfacePoints;
            double toposolidElevation = GetToposolidElevation(toposolid);
            IList<CurveElement> sketchCurves = GeomUtils.GetSketchCurveElements(_doc.GetElement(toposolid.SketchId) as Sketch);
            var toposolidCS = _sketchCoordinationSystemDefiner.Create(sketchCurves, toposolidElevation);
            List<XYZ> transformedExternalPoints = externalPoints.Select(toposolidCS.TransformToSystem).ToList();
            // Only the imported points GetMissed returns against the current shape vertices are
            // transformed and stored; matching points are dropped here.
            List<XYZ> transformedImportedPoints = _pointsComparer.GetMissed(importedPoints, GetPointsFromToposolid(toposolid)).Select(toposolidCS.TransformToSystem).ToList();
            toposolidCS.SaveToElements();
            SaveCreases(toposolid, referenceGeometry, toposolidCS);
            // External points are stored both as given and transformed, while imported points are
            // stored only in transformed form.
            _externalPointsStorage.Set(toposolid, externalPoints, transformedExternalPoints, transformedImportedPoints);
            _toposolidCoordinateSystemStorage.Delete(sketchCurves.Cast<Element>().ToList());
        }

        private void SaveCreases(Toposolid toposolid, ReferenceGeometry referenceGeometry, SketchCoordinationSystem sketchCoordinationSystem)
        {
            // OfType<Line> keeps only transformed results that are Lines, so any crease that
            // transforms to another curve kind is silently left out.
            var transformedCreases = referenceGeometry.Creases.Select(sketchCoordinationSystem.TransformToSystem).OfType<Line>().ToList();
            _creaseInTopoElemStorage.Save(toposolid, transformedCreases);
        }

        private IList<XYZ> GetPointsFromToposolid(Toposolid toposolid)
        {
            using (SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor())
            {
                // Enabling changes the model, so a transaction must be open; regenerating
                // afterwards lets SlabShapeVertices be read from the updated shape.
                if (!slabShapeEditor.IsEnabled)
                {
                    slabShapeEditor.Enable();
                    _doc.Regenerate();
                }

                return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
            }
        }

        private double GetToposolidElevation(Toposolid toposolid)
        {
            var level = toposolid.Document.GetElement(toposolid.LevelId) as Level;
            // A missing level or parameter counts as 0, e.g. level at 10 ft with a 2.5 ft offset
            // gives 12.5 ft.
            var levelElevation = level == null ? 0 : level.ProjectElevation;
            var parameter = toposolid?.get_Parameter(BuiltInParameter.TOPOSOLID_LEVEL_OFFSET_PARAM);
            var elevationFromLevel = parameter == null ? 0 : parameter.AsDouble();
            return levelElevation + elevationFromLevel;
        }
    }
}
