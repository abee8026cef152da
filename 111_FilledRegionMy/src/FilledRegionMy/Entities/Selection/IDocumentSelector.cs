/*
 * Returns floors already selected, or has the user pick floors; the facade uses the pick only when
 * the selection holds none.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities.Selection
{
    public interface IDocumentSelector
    {
        IReadOnlyCollection<Floor> GetSelectedFloors();

        IReadOnlyCollection<Floor> SelectFloors();
    }
}
