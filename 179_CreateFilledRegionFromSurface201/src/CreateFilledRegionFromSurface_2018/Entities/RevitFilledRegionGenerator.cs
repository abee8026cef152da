/*
 * Creates one filled region in the document's active graphical view, using the document's default
 * filled region type and the given boundary loops unchanged; the document must be open for changes
 * when it is called.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CreateFilledRegionFromSurface_2018.Entities
{
    public class RevitFilledRegionGenerator : IFilledRegionGenerator
    {
        public void CreateFilledRegion(UIDocument uidoc, IList<CurveLoop> boundaries)
        {
            View curview = uidoc.ActiveGraphicalView;
            var rvtDoc = uidoc.Document;

            ElementId typeid = rvtDoc.GetDefaultElementTypeId(ElementTypeGroup.FilledRegionType);

            FilledRegion.Create(rvtDoc, typeid, curview.Id, boundaries);
        }
    }
}
