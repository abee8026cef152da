/*
 * Declares two ways to get floors: from the current selection, or through a second method the
 * facade falls back on when nothing is selected.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities.Selection
{
   public interface IDocumentSelector
   {
      IReadOnlyCollection<Floor> GetSelectedFloors();

      IReadOnlyCollection<Floor> SelectFloors();
   }
}
