/*
 * Draws a filled region of the document's default filled region type in the active graphical view
 * from the given boundary loops, then applies a line style to it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FilledRegionMy.Entities
{
    public class RevitFilledRegionGenerator : IFilledRegionGenerator
    {
        public RevitFilledRegionGenerator()
        {

        }

        public void CreateFilledRegion(UIDocument uidoc, IList<CurveLoop> boundaries)
        {
            var view = uidoc.ActiveGraphicalView;
            var document = uidoc.Document;
            ElementId metalType = document.GetDefaultElementTypeId(ElementTypeGroup.FilledRegionType);
            // FilledRegion.Create changes the document, so the caller must have a transaction
            // open.
            var filledRegion = FilledRegion.Create(document, metalType, view.Id, boundaries);

            FilledRegionExtensions.ApplyLineStyle(filledRegion);
        }
    }
}
