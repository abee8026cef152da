/*
 * Declares grouping of a flat list of MeshTriangleElement into a list of lists, keeping the
 * element type unchanged.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.MeshTriangleElementSorterNS
{
    interface IMeshTriangleElementSorter
    {
        IList<List<MeshTriangleElement>> Sort(IList<MeshTriangleElement> meshTriangleElements);
    }
}
