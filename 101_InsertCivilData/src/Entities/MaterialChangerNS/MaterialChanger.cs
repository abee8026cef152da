/*
 * Applies LinkElement materials directly to existing Revit elements without rebuilding geometry.
 * Topography surfaces get their material parameter set, and each roadway solid's faces are
 * painted. Each solid's first-face stable reference is looked up in the LinkElement's
 * solid-to-cross-section map to find which material to paint. The class opens no transactions of
 * its own and skips any step whose material is missing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.MaterialChangerNS
{
    internal class MaterialChanger : IMaterialChanger
    {
        private Document _doc;

        public MaterialChanger()
        {
        }

        public void ChangeMaterials(UIApplication uiApp, LinkElement linkElement)
        {
            InitVariables(uiApp);

            switch (linkElement.CivilElementType)
            {
                case CivilElementType.Topography:

                    ChangeTopographyMaterial(linkElement);
                    break;

                case CivilElementType.Roadway:

                    ChangeRoadwayMaterials(linkElement);
                    break;


                default:
                    break;
            }
        }

        private void InitVariables(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
        }

        private void ChangeTopographyMaterial(LinkElement linkElement)
        {
            ElementId newMaterialId = linkElement.Material?.Id ?? ElementId.InvalidElementId;

            // With no material nothing is written, so the existing materials remain.
            if (newMaterialId.Equals(ElementId.InvalidElementId)) return;


            foreach (ElementId elementId in linkElement.ElementIds)
            {
                _doc.GetElement(elementId)?.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM)?.Set(newMaterialId);
            }
        }

        private void ChangeRoadwayMaterials(LinkElement linkElement)
        {
            // Change solid's part of xLink
            ChangeSolidPart(linkElement);

            // Change topo's part of xLink
            ChangeTopoPart(linkElement);
        }

        private void ChangeTopoPart(LinkElement linkElement)
        {
            ElementId materialId = GetTopoMaterialFromLinkElement(linkElement);

            // Without a TopographyInRoadway material, the surfaces keep their current material.
            if (materialId.Equals(ElementId.InvalidElementId)) return;

            IList<Element> topos = GetToposFromLinkElement(linkElement);

            ChangeElementsMaterial(topos, materialId);
        }

        private void ChangeElementsMaterial(IList<Element> topos, ElementId matId)
        {
            foreach (Element element in topos)
            {
                element.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM)?.Set(matId);
            }
        }

        private ElementId GetTopoMaterialFromLinkElement(LinkElement linkElement)
        {
            return linkElement.CrossSectionElements.FirstOrDefault(x => x.CivilElementType.Equals(CivilElementType.TopographyInRoadway))?.Material?.Id ?? ElementId.InvalidElementId;
        }

        private IList<Element> GetToposFromLinkElement(LinkElement linkElement)
        {
            return linkElement.ElementIds.Select(_doc.GetElement).Where(x => x is TopographySurface).ToList();
        }

        private void ChangeSolidPart(LinkElement linkElement)
        {

            IDictionary<string, string> dictNew = linkElement.SolidToCrossSectionNameDict;

            // Takes the first element of the link, whatever its type; it is null when there are no
            // ids or the first id does not resolve.
            Element element = GetSolidElement(linkElement);
            if (element is null) return;

            foreach (Solid solid in GetSolids(element))
            {
                ElementId materialId = GetMaterialToSolid(dictNew, solid,linkElement);
                // A solid without a material is skipped, so later solids with a mapping are still
                // painted.
                if (materialId.Equals(ElementId.InvalidElementId)) continue;

                SetMaterialToSolid(element, solid, materialId);
            }
        }
        private Element GetSolidElement(LinkElement linkElement)
        {
            return linkElement?.ElementIds?.Select(_doc.GetElement).FirstOrDefault();
        }
        private void SetMaterialToSolid(Element element, Solid solid, ElementId newMaterialId)
        {
            foreach (Face solidFace in solid.Faces.Cast<Face>())
            {
                // Every face is painted, so the whole solid takes the single cross-section
                // material.
                _doc.Paint(element.Id, solidFace, newMaterialId);
            }
        }
        private ElementId GetMaterialToSolid(IDictionary<string, string> dict, Solid solid, LinkElement linkElementNew)
        {
            // Solids with no faces, or without a reference, get an empty key instead of throwing.
            string referenceString = solid.Faces.IsEmpty ? string.Empty : solid.Faces[0]?.Reference?.ConvertToStableRepresentation(_doc) ?? string.Empty;

            // TopographyInRoadway entries are excluded, so a topography entry with the mapped name
            // is never chosen. For example, a map entry to Curb returns the material id of the
            // first non-topography cross section named Curb, or InvalidElementId.
            return dict.ContainsKey(referenceString) ? (linkElementNew.CrossSectionElements
                                                                .Where(x => !x.CivilElementType.Equals(CivilElementType.TopographyInRoadway))
                                                                .FirstOrDefault(x => x.Name.Equals(dict[referenceString]))?.Material?.Id ?? ElementId.InvalidElementId) : ElementId.InvalidElementId;
        }
        private IList<Solid> GetSolids(Element element)
        {
            // ComputeReferences makes face references available for the key lookup. Null geometry
            // yields an empty list, and solids with no faces are kept.
            return element.get_Geometry(new Options
            {
                ComputeReferences = true
            })?
                          .Where(x => x is Solid)
                          .Cast<Solid>().ToList()
                          ?? new List<Solid>();
        }
    }

}
