/*
 * Returns a list of Face objects, with one overload for a TopographySurface and one for a Mesh.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopographyTopFacesDefinerNS
{
    internal interface ITopographyTopFacesDefiner
    {
        IList<Face> Get(TopographySurface topo);

        IList<Face> Get(Mesh mesh);
    }
}
