/*
 * Selection filter that lets the user pick only side faces of walls whose ids were put in
 * SelectedWallsIds beforehand. Elements are screened by id, and a picked reference passes when its
 * stable representation equals that of one of the element's exterior or interior side faces.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace prjUE
{
    public class WallFaceFilter : ISelectionFilter
    {
        Document doc = null;

        List<ElementId> _selectedWallsIds = null;

        public List<ElementId> SelectedWallsIds {get => _selectedWallsIds; set => _selectedWallsIds = value; }
        
        public WallFaceFilter(Document document)
        {
            doc = document;
        }

        public bool AllowElement(Element element)
        {
            // SelectedWallsIds must be assigned before selection starts; while it is null this
            // call throws.
            return _selectedWallsIds.Contains(element.Id);
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            Element elem = doc.GetElement(refer.ElementId);
            string stableRep = refer.ConvertToStableRepresentation(doc);

            // The cast throws for any element that is not a HostObject; exterior faces are checked
            // before interior ones.
            IList<Reference> sideFacesExt = HostObjectUtils.GetSideFaces((HostObject)elem, ShellLayerType.Exterior);
            foreach(Reference r in sideFacesExt)
                if (stableRep == r.ConvertToStableRepresentation(doc))
                    return true;
                

            IList<Reference> sideFacesInt = HostObjectUtils.GetSideFaces((HostObject)elem, ShellLayerType.Interior);
            foreach (Reference r in sideFacesInt)
                if (stableRep == r.ConvertToStableRepresentation(doc))
                    return true;
            return false;
        }
    }
}
