using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.TopographysurfaceTopoElementFactoryNS
{
    internal partial class TopographysurfaceTopoElementFactory
    {
        /// <summary>
        /// A topo element copied from the surface, which stays as it is: from its saved reference
        /// points when it holds a coordinate system, else from its current points.
        /// </summary>
        private ITopoElement CopyAndCreateElem(TopographySurface topographySurface)
        {
            return _topographyCoordinateSystemStorage.Get(topographySurface) == null
                ? CreateFromCurrentPoints(topographySurface)
                : CreateFromSavedPoints(topographySurface);
        }

        /// <summary>
        /// Null when the id names no topography surface.
        /// </summary>
        public ITopoElement CreateTopoElement(Document doc, ElementId elementId)
        {
            var topographySurface = GetTopographySurface(doc, elementId);
            return topographySurface == null ? null : CopyAndCreateElem(topographySurface);
        }
    }
}
