/*
 * Applies the materials chosen on a LinkElement to the Revit elements it owns, taking a topography
 * path or a roadway path by its civil element type. For roadways, topography surfaces get the
 * TopographyInRoadway material. The DirectShape's solids are grouped by the cross-section name
 * stored against each solid's first-face reference, then rebuilt with new materials by the
 * injected solid changer inside a family document. The Mass category material is swapped for the
 * Roads material during that work and restored afterwards. The LinkElement's solid-to-name map is
 * then rebuilt from the new solids' references.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.SolidMaterialChangerNS;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.MaterialChangerNS
{
    internal class FamilyMaterialChanger : IMaterialChanger
    {
        /// <summary>
        /// Does the family-document work: it opens the document with the material names, clears it
        /// between groups, returns re-materialised solids and closes it.
        /// </summary>
        private readonly ISolidMaterialChanger _solidMaterialChanger;

        private Document _doc;
        private UIApplication _uiApp;

        /// <summary>
        /// Holds the Mass category material between SubstituteMassCategoryMaterial and
        /// ReturnIniMassCategoryMaterial, so it is meaningful only within one ChangeSolidPart call.
        /// </summary>
        private Material _iniMassMaterial;

        public FamilyMaterialChanger(ISolidMaterialChanger solidMaterialChanger)
        {
            this._solidMaterialChanger = solidMaterialChanger;
        }

        public void ChangeMaterials(UIApplication uiApp, LinkElement linkElement)
        {
            // Refreshes _doc and _uiApp on every call, so the instance always works on the
            // currently active document.
            InitVariables(uiApp);

            switch (linkElement.CivilElementType)
            {
                case CivilElementType.Topography:

                    ChangeTopographyMaterial(linkElement);
                    break;

                case CivilElementType.Roadway:

                    ChangeRoadwayMaterials(linkElement);
                    break;


                // Any other civil element type leaves the model unchanged.
                default:
                    break;
            }
        }

        private void InitVariables(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;

            _uiApp = uiApp;
        }

        private void ChangeTopographyMaterial(LinkElement linkElement)
        {
            // With no material on the LinkElement, InvalidElementId is written as is; there is no
            // early return here.
            ElementId newMaterialId = linkElement.Material?.Id ?? ElementId.InvalidElementId;

            using var transaction = new Transaction(_doc);
            transaction.Start(LangItem.Transh.ToString());

            foreach (ElementId elementId in linkElement.ElementIds)
            {
                // Missing elements, or elements without a material parameter, are passed over by
                // the null-conditional chain.
                _doc.GetElement(elementId)?.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM)?.Set(newMaterialId);
            }

            transaction.Commit();
        }

        private void ChangeRoadwayMaterials(LinkElement linkElement)
        {
            // Change topo's part of xLink
            ChangeTopoPart(linkElement);

            // Change solid's part of xLink
            ChangeSolidPart(linkElement);
        }

        private void ChangeSolidPart(LinkElement linkElement)
        {
            // Without a DirectShape there are no solids to rebuild, so the method exits before
            // touching the Mass category or opening a family document.
            DirectShape dirShape = GetDirshape(linkElement);
            if (dirShape is null)
                return;

            // The Mass material is replaced before the family document opens and restored only
            // after it closes, so it stays substituted for the whole rebuild.
            SubstituteMassCategoryMaterial();

            IList<string> materialNames = CollectMaterialNames(linkElement);

            _solidMaterialChanger.OpenFamilyDoc(_uiApp, materialNames);

            // TopographyInRoadway entries are excluded because ChangeTopoPart has already handled
            // them.
            List<CrossSectionElement> crossSectionElements = linkElement.CrossSectionElements
                                            .Where(x => x.CivilElementType.Equals(CivilElementType.CrossSection))
                                            .ToList();

            IList<Solid> solids = GetSolidsFromDirSahpe(dirShape);

            // Groups solids by cross-section name. For example, three solids mapped to Lane, Lane
            // and Curb give two entries holding 2 and 1 solids. Solids with no mapping are
            // dropped, and so are solids whose name matches no cross section; none of these are in
            // the rebuilt shape.
            Dictionary<string, IList<Solid>> dict = new Dictionary<string, IList<Solid>>();
            foreach (Solid solid in solids)
            {
                string crossSectionName = GetCrossectionNameFromSolid(solid, linkElement, crossSectionElements);
                if (string.IsNullOrWhiteSpace(crossSectionName)) continue;

                if (!dict.ContainsKey(crossSectionName))
                    dict.Add(crossSectionName, new List<Solid>());

                dict[crossSectionName].Add(solid);
            }

            List<(Solid solid, string name)> result = new List<(Solid solid, string name)>();
            foreach (var item in dict)
            {
                // Clearing before each group keeps the previous cross section's solids out of this
                // one.
                _solidMaterialChanger.ClearFamilyDocument();
                var crossSection = GetCrossSectionByName(item.Key, crossSectionElements);
                if (crossSection is null) continue;

                // An empty name results when the cross section has no material, or when that
                // material is not in the document.
                string matName = GetMaterialName(crossSection);
                foreach (Solid solidNew in _solidMaterialChanger.ChangeMaterial(item.Value, matName))
                {
                    // Each rebuilt solid keeps its cross-section name, in the same order in which
                    // the solids are later passed to SetShape.
                    result.Add((solidNew,crossSection.Name));
                }
            }
            _solidMaterialChanger.CloseFamilyDoc();
            ReturnIniMassCategoryMaterial();

            var solids2 = result.Select(s => s.solid).ToList();

            using var transaction = new Transaction(_doc);
            transaction.Start(LangItem.Transh.ToString());

            // The DirectShape's geometry becomes exactly the rebuilt solids, so solids dropped
            // during grouping disappear from the model.
            dirShape.SetShape(solids2.Cast<GeometryObject>().ToList());

            transaction.Commit();

            // Runs after the commit because the new faces' references must be read back from the
            // updated shape.
            ResetDicitionary(dirShape, linkElement, result);
        }
        private void SubstituteMassCategoryMaterial()
        {
            Category category = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_Mass);
            _iniMassMaterial = category.Material;
            Material mat = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_Roads).Material;

            using var transaction = new Transaction(_doc);
            transaction.Start(LangItem.Transh.ToString());

            category.Material = mat;

            transaction.Commit();
        }
        private void ReturnIniMassCategoryMaterial()
        {
            Category category = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_Mass);

            using var transaction = new Transaction(_doc);
            transaction.Start(LangItem.Transh.ToString());

            category.Material = _iniMassMaterial;

            transaction.Commit();
        }
        private void ResetDicitionary(DirectShape dirShape, LinkElement linkElement, List<(Solid solid, string name)> result)
        {
            IList<Solid> solids = GetSolidsFromDirSahpe(dirShape);

            Dictionary<string, string> solidDict = new Dictionary<string, string>();

            // Pairs by index: the i-th solid read back gets the name of the i-th result entry.
            // This depends on the geometry returning solids in the order SetShape received them.
            for (int i = 0; i < solids.Count; i++)
            {
                Solid solid = solids[i];
                string cnName = result[i].name;
                string reference = GetReferenceFromSolid(solid);
                // Add throws if two solids produce the same reference string.
                solidDict.Add(reference, cnName);
            }

            linkElement.SetSolidToCrossSectionNameDict(solidDict);
        }
        private string GetReferenceFromSolid(Solid solid)
        {
            // The first face's stable reference string is the key used in
            // SolidToCrossSectionNameDict.
            return solid.Faces[0].Reference.ConvertToStableRepresentation(_doc);
        }
        private string GetMaterialName(CrossSectionElement crossSectionElement)
        {
            // Returns string.Empty when the cross section, its material or the material element is
            // missing.
            return _doc.GetElement(crossSectionElement?.Material?.Id ?? ElementId.InvalidElementId)?.Name ?? string.Empty;
        }
        private CrossSectionElement GetCrossSectionByName(string crossSectionName, List<CrossSectionElement> crossSectionElements)
        {
            // Returns the first cross section whose name matches exactly, with case-sensitive
            // comparison, or null.
            return crossSectionElements.FirstOrDefault(x => x.Name.Equals(crossSectionName));
        }
        private string GetCrossectionNameFromSolid(Solid solid, LinkElement linkElement, List<CrossSectionElement> crossSectionElements)
        {
            string reference = solid.Faces[0].Reference.ConvertToStableRepresentation(_doc);

            if (!linkElement.SolidToCrossSectionNameDict.ContainsKey(reference))
                return string.Empty;

            string crossSectionName = linkElement.SolidToCrossSectionNameDict[reference];

            // The stored name must still match a current cross section; otherwise empty is
            // returned and the solid is left out of the grouping.
            CrossSectionElement crossSectionElement = crossSectionElements
                                            .FirstOrDefault(x => x.Name.Equals(crossSectionName));

            if (crossSectionElement is null) return string.Empty;

            return crossSectionElement.Name;
        }
        private IList<Solid> GetSolidsFromDirSahpe(Element dirShape)
        {
            // ComputeReferences is set so that Faces[0].Reference is available for the
            // stable-representation keys.
            Options options = new Options
            {
                ComputeReferences = true
            };

            GeometryElement geometryElement = dirShape.get_Geometry(options);

            // Only solids with at least one face are kept, which guards the Faces[0] access in the
            // callers.
            return geometryElement.Where(x => x is Solid).Cast<Solid>().Where(s => s.Faces.Size > 0).ToList();
        }
        private DirectShape GetDirshape(LinkElement linkElement)
        {
            // Returns the first valid DirectShape among the link's elements, or null.
            return linkElement.ElementIds
                                .Select(_doc.GetElement)
                                .Where(x => x?.IsValidObject ?? false)
                                .Where(x => x is DirectShape)
                                .FirstOrDefault() as DirectShape;
        }


        private IList<string> CollectMaterialNames(LinkElement linkElement)
        {
            // Distinct collapses cross sections that share a material into one name.
            var res = linkElement.CrossSectionElements.Where(x => x.CivilElementType.Equals(CivilElementType.CrossSection))
                                                        .Select(s => s.Material?.Id ?? ElementId.InvalidElementId)
                                                        .Where(x => !x.Equals(ElementId.InvalidElementId))
                                                        .Select(_doc.GetElement)
                                                        .Select(s => s.Name).Distinct().ToList();
            return res;
        }

        private void ChangeTopoPart(LinkElement linkElement)
        {
            // May be InvalidElementId when there is no TopographyInRoadway entry or it has no
            // material; it is still applied.
            ElementId materialId = GetTopoMaterialFromLinkElement(linkElement);
            IList<Element> topos = GetToposFromLinkElement(linkElement);

            using var transaction = new Transaction(_doc);
            transaction.Start(LangItem.Transh.ToString());

            ChangeElementsMaterial(topos, materialId);

            transaction.Commit();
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
            // The first TopographyInRoadway entry wins if there are several.
            return linkElement.CrossSectionElements.FirstOrDefault(x => x.CivilElementType.Equals(CivilElementType.TopographyInRoadway))?.Material?.Id ?? ElementId.InvalidElementId;
        }

        private IList<Element> GetToposFromLinkElement(LinkElement linkElement)
        {
            // Null results from GetElement are excluded because null is not a TopographySurface.
            return linkElement.ElementIds.Select(_doc.GetElement).Where(x => x is TopographySurface).ToList();
        }
    }
}
