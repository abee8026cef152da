using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC.PublicClassesNS.MeshCutterNS
{
    /// <summary>
    /// Cuts a mesh by closed borders of lines and gives the part inside them.
    /// </summary>
    internal interface IMeshCutter
    {
        Mesh GetMeshInsideBorders(Document document, Mesh mesh, IList<IList<Line>> borders, int numberOfIterations);
    }
}
