/*
 * Supplies Revit ISelectionFilter implementations that limit interactive picking. The filters
 * accept topography surfaces that are not site subregions, elements whose runtime type is named
 * Toposolid, either of these, a fixed set of element ids, reference points, or the upper faces of
 * one source element while sculpting. Most decide on the element alone and accept every reference.
 * The sculpting filter also tests the hovered point against the grid's selection region, then asks
 * the sculpting mode to redraw its preview at each accepted position.
 */
#region Namespaces

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using ModifyTopography.Common.Settings;
using ModifyTopography.Geometry;
using Element = Autodesk.Revit.DB.Element;
using Reference = Autodesk.Revit.DB.Reference;

#endregion

namespace ModifyTopography.Selection;

internal class SelectionFilters
{
    public class TopographySurfaceSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            // Subregions are TopographySurface instances too, so the IsSiteSubRegion check is what
            // keeps them out.
            return element is TopographySurface && !(element as TopographySurface).IsSiteSubRegion;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    public class ToposolidSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            // Matches on the runtime type's simple name, so any class named Toposolid passes,
            // whatever its namespace.
            return element.GetType().Name.Equals("Toposolid");
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    public class TopoElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            // Accepts the union of the two filters above: a TopographySurface that is not a
            // subregion, or an element whose type is named Toposolid.
            return element is TopographySurface && !(element as TopographySurface).IsSiteSubRegion ||
                   element.GetType().Name.Equals("Toposolid");
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    public class ElementIdsSelectionFilter : ISelectionFilter
    {
        private List<ElementId> _sourceElementIds = new();

        public ElementIdsSelectionFilter(List<ElementId> elementIds)
        {
            // Keeps the caller's list instance, so ids later added to or removed from that list
            // change what the filter accepts.
            _sourceElementIds = elementIds;
        }

        public bool AllowElement(Element element)
        {
            // ElementId values are compared by a linear scan; an empty list rejects every element.
            return _sourceElementIds.Contains(element.Id);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    public class SculpturingModeSelectionFilter : ISelectionFilter
    {
        private ReferenceIntersector _referenceIntersector = null;
        /// <summary>
        /// Stable string forms of the Toposolid's top faces. The list stays empty for any other
        /// source element, and the face check below only runs for Toposolids.
        /// </summary>
        private List<string> _topFacesReferences = new();
        private Element _sourceElement = null;

        public SculpturingModeSelectionFilter(Element sourceElement)
        {
            // The intersector only hits faces of the source element as seen in the plugin's
            // temporary 3D view, and it is handed to the preview redraw.
            _referenceIntersector = new ReferenceIntersector(sourceElement.Id,
                FindReferenceTarget.Face, PluginSettings.TempView3D);
            _sourceElement = sourceElement;

            if (_sourceElement.GetType().Name.Equals("Toposolid"))
                _topFacesReferences = ToposolidFunctions.GetTopFaces(_sourceElement)
                    .Select(x => x.ConvertToStableRepresentation(_sourceElement.Document))
                    .ToList();
        }

        public bool AllowElement(Element element)
        {
            // Once the source element is deleted or invalidated, nothing is selectable.
            if (_sourceElement?.IsValidObject != true) return false;
            return element.Id.Equals(_sourceElement.Id);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            if (_sourceElement?.IsValidObject != true) return false;

            // For a Toposolid, a reference passes only if it resolves to a face whose stable
            // representation is one of the top faces. Side faces, bottom faces and non-face
            // geometry are rejected.
            if (_sourceElement.GetType().Name.Equals("Toposolid"))
            {
                if (_sourceElement.GetGeometryObjectFromReference(reference) is Face face)
                {
                    string faceRef = reference.ConvertToStableRepresentation(_sourceElement.Document);
                    if (!_topFacesReferences.Contains(faceRef)) return false;
                }
                else return false;
            }

            if (EditingSettings.GridSettings.Region != null)
            {
                // The inside test is compared with InvertRegion. With inside=true and invert=false
                // the point passes; with inside=true and invert=true it fails. Inverting therefore
                // keeps only points outside the region.
                var isRegion = !PolygonFunctions.PointInPolygon(position,
                        EditingSettings.GridSettings.RegionExtrusion)
                    .Equals(EditingSettings.GridSettings.InvertRegion);
                if (!isRegion) return false;
            }

            // Each accepted reference redraws the sculpting preview at the picked position, so
            // this call must stay after every rejection check.
            EditModes.SculpturingEditMode.Sculpturing.RedrawPreview(position, _referenceIntersector);

            return true;
        }
    }

    public class ReferencePointSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            // Only ReferencePoint elements are pickable.
            return element is ReferencePoint;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
