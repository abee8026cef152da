/*
 * Collects crease curves for a topography element, taking its id and the document to read from. A
 * Toposolid yields its live ridge creases from the slab shape editor plus creases saved for it,
 * and a TopographySurface yields only saved creases. Saved creases are kept in a per-element
 * coordinate system and are mapped back through that system before being returned. Get stores the
 * document first, because reading live creases may need to regenerate it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CreasesExtractorNS
{
    internal class CreasesExtractor : ICreasesExtractor
    {
        private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
        private readonly ICreaseInTopoElemStorage _creaseInTopoElemStorage;
        private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
        private Document _doc;

        public CreasesExtractor(IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage, ICreaseInTopoElemStorage creaseInTopoElemStorage, ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage)
        {
            _toposolidCoordinateSystemStorage = toposolidCoordinateSystemStorage;
            _creaseInTopoElemStorage = creaseInTopoElemStorage;
            _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
        }

        public IList<Curve> Get(Document doc, ElementId iniId)
        {
            // Must run before any branch below, since GetCurrentCreases regenerates through _doc.
            Init(doc);
            // Init has already stored the document, so an invalid id only skips the lookup and
            // returns an empty list.
            if (iniId.Equals(ElementId.InvalidElementId)) return new List<Curve>();

            var activeSrcElm = doc.GetElement(iniId);

            if (activeSrcElm is Toposolid toposolid)
                return GetCreasesAsCurvesFromToposolid(toposolid);

            if (activeSrcElm is TopographySurface topography)
                return GetSavedCreasesFromTopography(topography);

            // Any other element type, or an id with no element, gives an empty list.
            return new List<Curve>();
        }

        private void Init(Document doc)
        {
            _doc = doc;
        }

        private IList<Curve> GetCreasesAsCurvesFromToposolid(Toposolid toposolid)
        {
            var currentCreases = GetCurrentCreases(toposolid);
            var savedCreases = GetSavedCreases(toposolid);
            // Live creases come first and saved ones follow; curves present in both sets are not
            // merged.
            return currentCreases.Concat(savedCreases).ToList();
        }

        private IList<Curve> GetSavedCreasesFromTopography(TopographySurface topography)
        {
            var sketchCoordinationSystem = _topographyCoordinateSystemStorage.Get(topography);
            // Without a stored coordinate system the saved creases cannot be placed, so none are
            // returned.
            if (sketchCoordinationSystem == null) return new List<Curve>();

            // Saved curves are in the element's local system; TransformFromSystem maps each one
            // back into model coordinates.
            return _creaseInTopoElemStorage.GetSavedCreases(topography)
                .Select(s => sketchCoordinationSystem.TransformFromSystem(s)).ToList();
        }
        private IList<Curve> GetSavedCreases(Toposolid toposolid)
        {
            var sketchCoordinationSystem = _toposolidCoordinateSystemStorage.Get(toposolid);
            if (sketchCoordinationSystem == null) return new List<Curve>();

            return _creaseInTopoElemStorage.GetSavedCreases(toposolid)
                .Select(s => sketchCoordinationSystem.TransformFromSystem(s)).ToList();
        }

        private IList<Curve> GetCurrentCreases(Toposolid toposolid)
        {
            using var editor = toposolid.GetSlabShapeEditor();
            // A disabled editor exposes no creases, so it is enabled and the document regenerated
            // before reading; enabling changes the document.
            if (!editor.IsEnabled)
            {
                editor.Enable();
                _doc.Regenerate();
            }

            // Only Ridge creases are kept, and creases whose curve is null are dropped.
            return editor.SlabShapeCreases.Cast<SlabShapeCrease>().Where(x =>
                    x.CreaseType.Equals(SlabShapeCreaseType.Ridge))
                .Select(s => s.GetCurve()).Where(x => x != null).ToList();
        }
    }
}
