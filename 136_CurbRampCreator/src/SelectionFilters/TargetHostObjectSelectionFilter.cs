/*
 * Accepts the top face of any host object other than the one with the given id, and keeps a solid
 * of the accepted element in SolidFromTarget. AllowElement excludes the source element.
 * AllowReference then checks the hovered face against the element's top-face references by stable
 * representation string.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.SelectionFilters
{
    public class TargetHostObjectSelectionFilter : ISelectionFilter
    {
        private string _elementId;
        private Document _document;
        private Solid _hostObjectSolid;

        public TargetHostObjectSelectionFilter(Document doc, string elementId)
        {
            _elementId = elementId;
            _document = doc;
        }
        public Solid SolidFromTarget
        {
            get { return _hostObjectSolid; }
            set { _hostObjectSolid = value; }
        }
        public bool AllowElement(Element elem)
        {
            bool isHostObject = elem is HostObject;
            // The id is compared with the string form of ElementId, so only the source element is
            // excluded.
            if (isHostObject && elem.Id.ToString() != _elementId)
            {
                return true;
            }
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            Solid ss = null;
            Element targetHostObject = _document.GetElement(reference);
            if (targetHostObject is HostObject targetElement)
            {
                Options options = new Options();
                options.ComputeReferences = true;
                options.IncludeNonVisibleObjects = true;
                options.View = _document.ActiveView;

                GeometryElement geometryElement = targetHostObject.get_Geometry(options);
                foreach (GeometryObject geometryObject in geometryElement)
                {
                    Solid solid = geometryObject as Solid;
                    if (solid != null)
                    {
                        // Only the first solid in the geometry is kept, even when the element has
                        // several.
                        ss = solid;
                        break;
                    }
                }
                List<string> HODir1UUIDs = HostObjectUtils.GetTopFaces(targetElement).Select(a => a.ConvertToStableRepresentation(_document)).ToList();
                if (HODir1UUIDs != null && HODir1UUIDs.Any())
                {
                    string selectedElementFaceUUID = reference.ConvertToStableRepresentation(_document);

                    // A side or bottom face, or an edge, gives a string outside the list and is
                    // rejected, and SolidFromTarget then keeps its previous value.
                    if (HODir1UUIDs.Contains(selectedElementFaceUUID))
                    {
                        _hostObjectSolid = ss;
                        return true;
                    }
                }
            }
            return false;
        }


    }
}
