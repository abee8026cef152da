/*
 * Builds triangulation topo elements from Revit topography surfaces, either from an existing
 * surface's current points (deduplicated first) or from its saved points. The surface's document
 * is wrapped in a new UIDocument for each element. Creating from raw points first adds a
 * TopographySurface to the document, then hands its id, or the invalid id on failure, to the
 * id-based overload.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.TopographysurfaceTopoElementFactoryNS
{

    internal partial class TopographysurfaceTopoElementFactory : ITopographysurfaceTopoElementFactory, ITopoElementFactory
    {
        /// <summary>
        /// Injected collaborators: the extractor supplies surface points, and the R-tree comparer
        /// removes duplicate points before triangulation.
        /// </summary>
        private readonly IPointsExtractor _pointsExtractor;
        private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;


        public TopographysurfaceTopoElementFactory(IPointsExtractor pointsExtractor, ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage, IRTreeXYZComparer rTreeXyzComparer)
        {
            _pointsExtractor = pointsExtractor;
            _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        /// <summary>
        /// Current points pass through InitialiseAndDistinct, so coincident points are merged
        /// before the triangulation element is built.
        /// </summary>
        private ITopoElement CreateFromCurrentPoints(TopographySurface topographySurface)
        {
            IList<XYZ> xyzs = _pointsExtractor.GetReferenceSurfacePointsForCreateNew(topographySurface);
            IList<XYZ> distinctXyzs = _rTreeXyzComparer.InitialiseAndDistinct(xyzs);
            return new TriangulationTopoElement(new UIDocument( topographySurface.Document), distinctXyzs, false, false, TopoElemType.TopographySurface);
        }
        /// <summary>
        /// Saved points go straight to the triangulation element, with no duplicate removal.
        /// </summary>
        private ITopoElement CreateFromSavedPoints(TopographySurface topographySurface)
        {
            IList<XYZ> xyzs = _pointsExtractor.GetReferenceSurfacePointsForCreateFromSavedPoints(topographySurface);
            return new TriangulationTopoElement(new UIDocument(topographySurface.Document), xyzs, false, false, TopoElemType.TopographySurface);

        }
        public ITopoElement CreatePreviewTopoElement(Document doc, ElementId elemId)
        {
            // The as-cast yields null both for a missing element and for an element of another
            // type, so either case returns null.
            var elem = doc.GetElement(elemId) as TopographySurface;
            if (elem == null) return null;
            return CopyAndCreateElem(elem);
        }

        public ITopoElement CreateTopoElement(Document doc, IList<XYZ> points)
        {
            // A failed surface creation gives null here, so ElementId.InvalidElementId is passed
            // on instead.
            TopographySurface topographySurface = CreateTopographySurfaceFromPoints(doc, points);
            return CreateTopoElement(doc, topographySurface?.Id ?? ElementId.InvalidElementId);
        }

        private TopographySurface CreateTopographySurfaceFromPoints(Document doc, IList<XYZ> points)
        {
            // Any exception from TopographySurface.Create is swallowed and reported as null.
            try
            {
                return TopographySurface.Create(doc, points);
            }
            catch
            {
                return null;
            }
        }
        private TopographySurface GetTopographySurface(Document doc, ElementId elementId)
        {
            // The invalid id is rejected before any document lookup; other ids still give null if
            // the element is not a TopographySurface.
            return elementId.Equals(ElementId.InvalidElementId) ? null : doc.GetElement(elementId) as TopographySurface;
        }
    }
}
