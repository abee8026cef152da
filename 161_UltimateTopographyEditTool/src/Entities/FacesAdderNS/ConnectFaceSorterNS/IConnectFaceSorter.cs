/*
 * Declares grouping of a flat list of Face into a list of Face lists.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.ConnectFaceSorterNS
{
    interface IConnectFaceSorter
    {
        IList<List<Face>> SortByConnection(IList<Face> faces);
    }
}
