/*
 * Strips from a roadway link element the geometry of cross sections that are not selected, working
 * on the active document. The entry point stores the document first, then trims solids and then
 * topography. Solids in the element's first DirectShape are kept only when their first face's
 * stable reference maps, through SolidToCrossSectionNameDict, to a selected cross section. The
 * shape is then rebuilt from the kept solids and the dictionary is re-keyed from the new geometry.
 * If no solid survives, the DirectShape is deleted. Topography surfaces are deleted when the
 * TopographyInRoadway cross section exists and is not selected.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.CrossSectionDeleterNS;
using InsertCivilData.Entities.MainViewItemNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.CrossSectionDeleterNS
{
    internal class CrossSectionDeleter : ICrossSectionDeleter
    {
        private Document _doc;
        private UIApplication _uiApp;

        public CrossSectionDeleter()
        {

        }

        public void DeleteNotSelectedCrossSections(UIApplication uiApp, RoadwayLinkElement roadwayLinkElement)
        {
            // InitVariables must run first, because every helper reads _doc.
            InitVariables(uiApp);
            DeleteSolidParts(roadwayLinkElement);
            DeleteTopographyParts(roadwayLinkElement);
        }

        private void DeleteTopographyParts(RoadwayLinkElement roadwayLinkElement)
        {
            CrossSectionElement cs = roadwayLinkElement.CrossSectionElements.FirstOrDefault(x => x.CivilElementType.Equals(CivilElementType.TopographyInRoadway));
            if (cs == null)
            {
                return;
            }
            // Only a true IsSelected keeps the topography. A null IsSelected falls through, and
            // the surfaces are deleted.
            if (cs.IsSelected == true)
            {
                return;
            }

            var toposToRemove = roadwayLinkElement.ElementIds
                                                  .Select(_doc.GetElement)
                                                  .Where(x => x?.IsValidObject ?? false)
                                                  .Where(x => x is TopographySurface)
                                                  .Select(s => s.Id)
                                                  .ToList();

            if (!toposToRemove.Any())
            {
                return;
            }

            // The ids are dropped from ElementIds as well, so the element does not keep ids of
            // deleted surfaces.
            roadwayLinkElement.ElementIds = roadwayLinkElement.ElementIds.Except(toposToRemove).ToList();
            _doc.Delete(toposToRemove);
        }

        private void DeleteSolidParts(RoadwayLinkElement roadwayLinkElement)
        {
            DirectShape ds = GetDirectShape(roadwayLinkElement);
            if (ds == null) { return; }

            var geomElem = ds.get_Geometry(new Options { ComputeReferences = true });
            // Each kept solid is paired with its cross-section name in geometry order.
            // SetNewDictionary relies on that order to match names by index.
            var finSolids = geomElem.Where(x => x is Solid)
                                    .Cast<Solid>()
                                    .ToList()
                                    .Select(s => (s, GetCrossSectionName(s, roadwayLinkElement)))
                                    .Where(x => IsRelevantCrossSectionSelected(x.s, roadwayLinkElement))
                                    .ToList();

            if (finSolids.Any())
            {
                ds.SetShape(new List<GeometryObject>());
                ds.SetShape(finSolids.Select(s => s.s).Cast<GeometryObject>().ToList());
                // The document is regenerated before SetNewDictionary reads the DirectShape's new
                // geometry and face references.
                _doc.Regenerate();
                SetNewDictionary(roadwayLinkElement, ds, finSolids);
            }
            else
            {
                // When no solid belongs to a selected cross section, the whole DirectShape is
                // deleted and its id is removed from the element.
                roadwayLinkElement.ElementIds = roadwayLinkElement.ElementIds.Except(new List<ElementId> { ds.Id }).ToList();
                _doc.Delete(ds.Id);
            }
        }

        /// <summary>
        /// Builds a new reference-to-name map for the rebuilt shape. The i-th solid of the new
        /// geometry is assumed to match the i-th entry of finSolids. Solids with no first-face
        /// reference are skipped, and a repeated reference makes Add throw.
        /// </summary>
        private void SetNewDictionary(RoadwayLinkElement roadwayLinkElement, DirectShape directShape, List<(Solid s, string CrossSectionName)> finSolids)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            var geomElem = directShape.get_Geometry(new Options { ComputeReferences = true });
            var solids = geomElem.Where(x => x is Solid)
                                 .Cast<Solid>()
                                 .ToList();
            for (int i = 0; i < solids.Count; i++)
            {
                string reference = solids[i]?.Faces?[0]?.Reference?.ConvertToStableRepresentation(_doc) ?? string.Empty;
                if (string.IsNullOrWhiteSpace(reference)) continue;
                result.Add(reference, finSolids[i].CrossSectionName);
            }
            roadwayLinkElement.SetSolidToCrossSectionNameDict(result);
        }

        /// <summary>
        /// Looks the solid up by the stable reference of its first face. It returns an empty string
        /// when that reference is not a key in the element's map.
        /// </summary>
        private string GetCrossSectionName(Solid solid, RoadwayLinkElement roadwayLinkElement)
        {
            string reference = solid.Faces?[0]?.Reference.ConvertToStableRepresentation(_doc) ?? string.Empty;
            if (!roadwayLinkElement.SolidToCrossSectionNameDict.ContainsKey(reference)) return string.Empty;
            return roadwayLinkElement.SolidToCrossSectionNameDict[reference];
        }

        /// <summary>
        /// Returns true only when the reference is mapped, a cross section with that name exists,
        /// and its IsSelected is true. A null IsSelected counts as false.
        /// </summary>
        private bool IsRelevantCrossSectionSelected(Solid solid, RoadwayLinkElement roadwayLinkElement)
        {
            string reference = solid.Faces?[0]?.Reference.ConvertToStableRepresentation(_doc) ?? string.Empty;
            if (!roadwayLinkElement.SolidToCrossSectionNameDict.ContainsKey(reference)) return false;
            string crossSectionName = roadwayLinkElement.SolidToCrossSectionNameDict[reference];
            var currentCross = roadwayLinkElement.CrossSectionElements.FirstOrDefault(x => x.Name.Equals(crossSectionName));
            if(currentCross == null) return false;
            if(currentCross.IsSelected != null)
            {
                return (bool)currentCross.IsSelected;
            }
            return false;
        }

        private void InitVariables(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
            _uiApp = uiApp;
        }

        /// <summary>
        /// Yields the first element that still exists and is a DirectShape, or null if there is
        /// none.
        /// </summary>
        private DirectShape GetDirectShape(RoadwayLinkElement roadwayLinkElement)
        {
            return roadwayLinkElement.ElementIds
                                     .Select(_doc.GetElement)
                                     .Where(x => x?.IsValidObject ?? false)
                                     .Where(x => x is DirectShape)
                                     .FirstOrDefault() as DirectShape;
        }
    }
}
