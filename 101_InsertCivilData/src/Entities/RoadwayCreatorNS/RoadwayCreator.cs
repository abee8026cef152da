/*
 * Builds Revit elements for one roadway and returns their ids together with a map from solid face
 * references to cross-section names. Create splits the cross sections of every alignment into
 * roadway parts, then sends closed parts to the solid creator and open parts to the topo creator.
 * All solids go into a single DirectShape in the Roads category, and each open part yields its own
 * topo element. Each created element then gets the roadway name as its comment and is marked in
 * the link-element storage. The helpers read the document from _doc, which Create sets before
 * calling them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Entities.CrossSectionSorterNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.SolidCreatorNS;
using InsertCivilData.Entities.Storages.LinkElementMarkStorageNS;
using InsertCivilData.Entities.TopoFromSetOfCurveLoopCreatorNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.RoadwayCreatorNS
{
    internal class RoadwayCreator : IRoadwayCreator
    {
        private readonly ICrossSectionSorter _crossSectionSorter;
        private readonly ISolidCreator _solidCreator;
        private readonly ITopoFromSetOfCurveLoopCreator _topoFromSetOfCurveLoopCreator;
        /// <summary>
        /// Set again on every Create call, so an instance works on the document of the call in
        /// progress rather than one fixed document.
        /// </summary>
        private         Document          _doc;

        /// <summary>
        /// Category given to the DirectShape that holds all solid parts of the roadway.
        /// </summary>
        private ElementId _roadCategoryId = new (BuiltInCategory.OST_Roads);

        public RoadwayCreator(
            ICrossSectionSorter             crossSectionSorter,
            ISolidCreator                   solidCreator,
            ITopoFromSetOfCurveLoopCreator  topoFromSetOfCurveLoopCreator)
        {
            _crossSectionSorter           = crossSectionSorter;
            _solidCreator                 = solidCreator;
            _topoFromSetOfCurveLoopCreator = topoFromSetOfCurveLoopCreator;
        }

        /// <summary>
        /// Returns an invalid result without touching the document when the roadway is not valid.
        /// Otherwise the order matters: _doc is set first, and the solid and topo ids are created
        /// before comments and marks are applied to all of them together.
        /// </summary>
        public RoadwayCreationResult Create(Document doc, Roadway roadway)
        {
            if (!roadway.IsValid)
            {
                return RoadwayCreationResult.GetInvalid();
            }

            InitVariables(doc);

            List<ElementId> allIds = new ();
            // One RoadwayPart is made for each list of cross sections that the sorter returns for
            // an alignment. The parts of all alignments are flattened into one list.
            IList<RoadwayPart> setOfLoopSets = CollectSetsOfLoopSets(roadway);
            // Parts with IsClosed set become solids, and the rest become topo elements.
            var (loopsClosed, loopsOpen) = SortSetOfLoops(setOfLoopSets);

            // The dictionary is empty unless a solid shape was actually created.
            var solidIds = GetSolidPartIds(roadway, out Dictionary<string, string> referenceToCrossSectionWithMaterialDictionary, loopsClosed);
            allIds.AddRange(solidIds);
            var topoIds = GetTopoIds(roadway, loopsOpen);
            allIds.AddRange(topoIds);

            SetCommentToElements(allIds, roadway.Name);
            MarkElements(allIds);

            return new RoadwayCreationResult(referenceToCrossSectionWithMaterialDictionary, allIds);
        }

        /// <summary>
        /// Invalid ids are skipped, because the solid step returns InvalidElementId when it has no
        /// geometry, and that id has no element to mark.
        /// </summary>
        private void MarkElements(List<ElementId> allIds)
        {
            foreach (var id in allIds)
            {
                if (id.Equals(ElementId.InvalidElementId))
                {
                    continue;
                }

                IoCContainer.ResolveMain<ILinkElementMarkStorage>().Mark(_doc.GetElement(id));
            }
        }

        private IList<ElementId> GetSolidPartIds(
            Roadway roadway,
            out Dictionary<string, string> referenceToCrossSectionWithMaterialDictionary,
            IList<RoadwayPart> loopsForSolidCreation)
        {
            referenceToCrossSectionWithMaterialDictionary = new Dictionary<string, string>();
            // When the roadway needs no solid part, it returns an empty id list and an empty
            // dictionary, so the caller always receives a non-null map.
            if (!roadway.IsSolidPartNeedTobCreated)
            {
                return new List<ElementId>();
            }

            IList<(GeometryObject, CrossSectionElement)> solidsWithCrossSectionMaterials =
                GetSolidsWithCrossSectionMaterial(loopsForSolidCreation);
            // May return InvalidElementId, and that id is still added to the returned list. Later
            // steps filter it out.
            var solidRoadId = CreateSolidGeometry(solidsWithCrossSectionMaterials);
            referenceToCrossSectionWithMaterialDictionary = GetDictionary(solidsWithCrossSectionMaterials, solidRoadId);

            return new List<ElementId>
                   {
                       solidRoadId,
                   };
        }

        private void SetCommentToElements(List<ElementId> elementIds, string roadwayName)
        {
            // Ids without a live element, such as InvalidElementId, resolve to null or invalid
            // elements and are dropped before the Comments parameter is written.
            List<Element> elements = elementIds.Select(_doc.GetElement).Where(x => x?.IsValidObject ?? false).ToList();
            foreach (Element element in elements)
            {
                Parameter p = element?.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                p?.Set(roadwayName);
            }
        }

        private Dictionary<string, string> GetDictionary(
            IList<(GeometryObject geometryObject, CrossSectionElement crossSectionElement)> solidsWithCrossSectionMaterials,
            ElementId                                                                      solidRoadId)
        {
            // When no shape was created, there is no geometry to read references from, so the map
            // is empty.
            if (solidRoadId.Equals(ElementId.InvalidElementId))
            {
                return new Dictionary<string, string>();
            }
            // Regenerating makes the geometry of the shape that was just set readable, with
            // references computed, before it is queried.
            _doc.Regenerate();
            Element directShape = _doc.GetElement(solidRoadId);
            GeometryElement geometryElement = directShape.get_Geometry(new Options { ComputeReferences = true });
            Dictionary<string, string> dictionary = geometryElement.Where(x => x is Solid)
                                                                   .Cast<Solid>()
                                                                   .ToList()
                                                                   .Select((s, index) =>
                                                                           {
                                                                               // Each solid is keyed by the stable representation
                                                                               // of its first face's reference. When that reference
                                                                               // is missing, the solid's position is used instead,
                                                                               // for example "0" for the first solid.
                                                                               string reference = s.Faces[0]?.Reference
                                                                                                   ?.ConvertToStableRepresentation(_doc)?? index.ToString();
                                                                               return (Ref: reference, Index: index);
                                                                           })
                                                                   .ToDictionary(
                                                                       x => x.Ref,
                                                                       x => solidsWithCrossSectionMaterials[x.Index].crossSectionElement.Name);
            return dictionary;
        }


        private IList<(GeometryObject, CrossSectionElement)> GetSolidsWithCrossSectionMaterial(IList<RoadwayPart> setOfLoopSets)
        {
            return CreateSolidsFromCurveLoops(setOfLoopSets);
        }
        
        private IList<ElementId> GetTopoIds(
            Roadway            roadway,
            IList<RoadwayPart> loopsForTopoCreation)
        {
            if (!roadway.IsTopoPartNeedToBeCreated)
            {
                IList<ElementId> empty = new List<ElementId>();
                return empty;
            }

            // Each open part is handed to the topo creator together with the roadway's topo
            // material. Exactly one id is returned per part.
            return CreateTopoGeometry(loopsForTopoCreation, roadway.TopoMaterialId);
        }

        private IList<ElementId> CreateTopoGeometry(
            IList<RoadwayPart> loopsForTopoCreation,
            ElementId          materialId)
        {
            return loopsForTopoCreation
                  .Select(s => _topoFromSetOfCurveLoopCreator.Create(_doc, s, materialId))
                  .ToList();
        }

        private (IList<RoadwayPart> loopsClosed, IList<RoadwayPart> loopsOpen) SortSetOfLoops(IList<RoadwayPart> roadwayParts)
        {
            var resultClosed = new List<RoadwayPart>();
            var resultOpened = new List<RoadwayPart>();

            foreach (RoadwayPart setOfLoopSet in roadwayParts)
            {
                (setOfLoopSet.IsClosed ? resultClosed : resultOpened).Add(setOfLoopSet);
            }

            return (resultClosed, resultOpened);
        }

        /// <summary>
        /// Entries with null geometry were already removed in CreateSolidsFromCurveLoops. An empty
        /// list therefore means nothing solid was produced, and no element is created.
        /// </summary>
        private ElementId CreateSolidGeometry(IList<(GeometryObject geometryObjects, CrossSectionElement crossSection)> geometryObjectsWithMaterials)
        {
            if (!geometryObjectsWithMaterials.Any())
            {
                return ElementId.InvalidElementId;
            }

            var list = geometryObjectsWithMaterials.Select(s => s.geometryObjects).ToList();
            return CreateDirectShape(list);
        }

        private void InitVariables(Document doc)
        {
            _doc            = doc;
        }

        private IList<RoadwayPart> CollectSetsOfLoopSets(Roadway roadway)
        {
            return roadway.Alignments
                          .SelectMany(CollectSetsFromAlignment)
                          .ToList();
        }

        private IEnumerable<RoadwayPart> CollectSetsFromAlignment(Alignment alignment)
        {
            IEnumerable<IList<RoadwayCrossSection>> sortedCrossSectionBelongToAlignment =
                _crossSectionSorter.Sort(alignment);
            // Each list returned by the sorter becomes one roadway part. The sorter decides how
            // the cross sections of the alignment are grouped and ordered.
            IEnumerable<RoadwayPart> setOfSet = sortedCrossSectionBelongToAlignment.Select(s => new RoadwayPart(s));
            return setOfSet;
        }

        private IList<(GeometryObject geometryObject, CrossSectionElement crossSectionElement)> CreateSolidsFromCurveLoops(IList<RoadwayPart> setOfLoopSets)
        {
            // The solid creator may return several geometry and cross-section pairs for a single
            // part. Pairs whose geometry is null are discarded so that they do not reach SetShape.
            return setOfLoopSets.SelectMany(_solidCreator.Create)
                                .Where(x => x.Item1 != null)
                                .ToList();
        }

        /// <summary>
        /// Every solid becomes one shape of a single new DirectShape element, so the roadway's
        /// solid part is always exactly one element.
        /// </summary>
        private ElementId CreateDirectShape(IList<GeometryObject> solids)
        {
            DirectShape directShape = DirectShape.CreateElement(_doc, _roadCategoryId);
            directShape.SetShape(solids);
            return directShape.Id;
        }
    }
}
