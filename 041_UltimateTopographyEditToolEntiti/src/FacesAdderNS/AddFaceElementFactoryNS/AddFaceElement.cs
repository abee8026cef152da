/*
 * Holds the face areas found for one picked element and answers pick queries against them. A
 * picked Reference is resolved to a geometry object, following it into the linked document when
 * the pick hit a link instance. That object is then matched against each area's
 * ContainsGeomObject, and when several areas match, the pick's global point decides between them.
 * The same area list also supplies topo points, highlight state and direct-shape ids.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;


namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS
{
    class AddFaceElement
    {
        private readonly Document _doc;
        private readonly Reference _reference;
        private readonly IList<AddFaceArea> _areas;
        public IList<AddFaceArea> Areas => _areas;

        public AddFaceElement(Document doc, Reference reference, IList<AddFaceArea> areas)
        {
            _doc = doc;
            _reference = reference;
            _areas = areas;
        }

        /// <summary>
        /// Two references are treated as the same target only when both the host element id and the
        /// linked element id match, so different elements inside one link are told apart.
        /// </summary>
        public bool AreSameReference(Reference reference)
        {
            return _reference.ElementId.Equals(reference.ElementId) &&
                _reference.LinkedElementId.Equals(reference.LinkedElementId);
        }

        /// <summary>
        /// Returns null when the geometry can't be resolved. A single containing area is returned
        /// without a point test; with zero or several candidates, the first whose IsPointInside
        /// accepts the pick's GlobalPoint wins, or null if none does.
        /// </summary>
        public AddFaceArea GetArea(Reference reference)
        {
            var geomObject = GetGeomObjectFromReference(reference);
            if (geomObject is null)
                return null;

            var candidates = _areas.Where(x => x.ContainsGeomObject(geomObject)).ToList();
            if (candidates.Count == 1)
                return candidates[0];

            return candidates.FirstOrDefault(x => x.IsPointInside(reference.GlobalPoint));
        }

        private GeometryObject GetGeomObjectFromReference(Reference reference)
        {
            var topo = _doc.GetElement(reference);
            if (topo is RevitLinkInstance linkInstance is false)
                return GetGeomObjectFromElement(topo, reference);

            // For a link pick, the element is looked up in the link document and the reference is
            // converted with CreateReferenceInLink so it can be resolved against that linked
            // element.
            var linkElement = linkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
            var linkReference = reference.CreateReferenceInLink();
            return GetGeomObjectFromElement(linkElement, linkReference);
        }

        private GeometryObject GetGeomObjectFromElement(Element element, Reference reference)
        {
            try
            {
                // Topography surfaces are read as the first Mesh of their default geometry instead
                // of through the reference. Any exception from either path yields null, which
                // callers treat as no match.
                if (element is TopographySurface is false)
                    return element.GetGeometryObjectFromReference(reference);

                return element
                    .get_Geometry(new Options())
                    .FirstOrDefault(x => x is Mesh) as Mesh; 
            }
            catch
            {
                return null;
            }
        }

        public ISubArea GetSubArea(Reference reference)
        {
            var geomObject = GetGeomObjectFromReference(reference);
            if (geomObject is null)
                return null;

            // Sub-areas of every containing area are pooled, then narrowed with the same
            // single-candidate or point-inside rule as GetArea.
            var containedAreas = _areas.Where(x => x.ContainsGeomObject(geomObject));
            var candidates = containedAreas.SelectMany(x => x.SubAreas).ToList();
            if (candidates.Count == 1)
                return candidates[0];

            return candidates.FirstOrDefault(x => x.IsPointInside(reference.GlobalPoint));
        }

        public bool ArePointsAny()
        {
            return _areas.Any(x => x.ArePointsAny());
        }

        public IList<ITopoPoint> GetTopoPoints()
        {
            return _areas.SelectMany(s => s.GetTopoPoints()).ToList();
        }

        public IList<ITopoPoint> ReHighlight()
        {
            // Collects the points of the sub-areas that currently report themselves highlighted,
            // calls Highlight on each of them, and returns the collected points.
            var unhighlights = _areas.SelectMany(s => s.SubAreas)
                .Where(x => x.IsHighlighted()).ToList();

            var points = unhighlights.SelectMany(s => s.GetTopoPoints()).ToList();

            foreach (var subArea in unhighlights)
                subArea.Highlight();

            return points;
        }

        public IList<ElementId> GetDirShapeIds()
        {
            return _areas.SelectMany(s => s.GetDirShapeIds()).ToList();
        }
    }
}
