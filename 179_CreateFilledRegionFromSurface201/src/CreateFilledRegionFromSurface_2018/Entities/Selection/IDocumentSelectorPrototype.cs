/*
 * Declares creation of a document selector bound to a given UI document.
 */
using Autodesk.Revit.UI;

namespace CreateFilledRegionFromSurface_2018.Entities.Selection
{
   public interface IDocumentSelectorPrototype
   {
      IDocumentSelector Create(UIDocument uidoc);
   }
}
