/*
 * Declares a factory for a selection filter intended for floors.
 */
using Autodesk.Revit.UI.Selection;

namespace CreateFilledRegionFromSurface_2018.Entities.Selection
{
   public interface ISelectionFiltersFactory
   {
      ISelectionFilter CreateFloorsSelectionFilter();
   }
}
