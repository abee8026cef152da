using Autodesk.Revit.UI;
using MeshProcessing.CGAL;

namespace MeshProcessing.Entities.DirectContextVisualisatorNS
{
    /// <summary>
    /// Draws a triangulation through the host's direct context between Start and Stop.
    /// </summary>
    internal interface IDirectContextVisualisator
    {
        void Start(UIDocument uiDocument);

        void Stop();

        /// <summary>
        /// Rebuilds what is drawn from the triangulation's current triangles and edges.
        /// </summary>
        void SetBuffersFromTriangulation(ConstrainedDelaunayTriangulation triangulation);
    }
}
