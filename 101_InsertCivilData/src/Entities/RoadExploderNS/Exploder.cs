/*
 * Splits a linked road's DirectShape into separate shapes and then runs the linked topography
 * surfaces through the topo exploder. Explode stores the document, runs the solid stage, then the
 * topo stage. In the solid stage, solids are grouped by the cross-section name mapped to their
 * first face's reference, and each group gets a category. The sorter then splits each group into
 * connected pieces, one shape is created per piece, and the source element is deleted. In the topo
 * stage, surfaces whose exploder result asks for the splitter are paired with their exploded copy
 * and passed to the post-processor together.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Common;
using InsertCivilData.Entities.DirectShapeCreatorNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.RoadExploderNS.SolidSorterNS;
using InsertCivilData.Entities.TopoExploderNS;
using InsertCivilData.Entities.TopoExploderPostProcessorNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.RoadExploderNS
{
    internal class Exploder: IExploder
    {
        private readonly IDirectShapeCreator _directShapeCreator;
        private readonly ISolidSorter _solidSorter;
        private readonly ITopoExploderPostProcessor _topoExploderPostProcessor;
        /// <summary>
        /// Set by Explode on every call and read by every private helper, so Explode must run
        /// before any of them.
        /// </summary>
        private Document _doc;

        public Exploder(
            IDirectShapeCreator directShapeCreator,
            ISolidSorter solidSorter,
            ITopoExploderPostProcessor topoExploderPostProcessor
            )
        {
            _directShapeCreator = directShapeCreator;
            _solidSorter = solidSorter;
            _topoExploderPostProcessor = topoExploderPostProcessor;
        }

        public ViewResult Explode(Document doc, LinkElement linkElement)
        {
            InitVariables(doc);
            return ExplodeRoad(linkElement);
        }

        private void InitVariables(Document doc)
        {
            _doc = doc;
        }

        private ViewResult ExplodeRoad(LinkElement linkElement)
        {
            // The solid stage reports nothing, so the returned result comes only from the topo
            // stage.
            ExplodeSolidPart(linkElement);
            return ExplodeTopoParts(linkElement);
        }

        private ViewResult ExplodeTopoParts(LinkElement linkElement)
        {
            var topos = GetTopos(linkElement);
            List<(TopographySurface, TopographySurface)> tuples = new List<(TopographySurface, TopographySurface)>();

            foreach(var topo in topos)
            {
                // The topo exploder is resolved from the container for each surface rather than
                // injected in the constructor.
                var result = IoCContainer.ResolveMain<ITopoExploder>().Explode(topo, out TopographySurface explodedTopography);
                // Only CloseAndStartTopoSplitter results are kept; any other result is dropped
                // here and does not affect the return value.
                if (result.Equals(ViewResult.CloseAndStartTopoSplitter))
                {
                    tuples.Add((topo, explodedTopography));
                }
            }

            // With no pairs collected, the post-processor is never called and the road counts as a
            // success.
            if (!tuples.Any())
            {
                return ViewResult.Succeed;
            }

            return _topoExploderPostProcessor.Proceed(tuples);
        }

        private IList<TopographySurface> GetTopos(LinkElement linkElement)
        {
            // GetElement may yield null for an id, so the null-conditional with a false default
            // drops nulls as well as invalid objects before the type filter.
            return linkElement
                .ElementIds.Select(_doc.GetElement)
                .Where(x => x?.IsValidObject??false)
                .Where(x => x is TopographySurface)
                .Cast<TopographySurface>().ToList();
        }

        private void ExplodeSolidPart(LinkElement linkElement)
        {
            var solidElement = GetSolidElement(linkElement);
            // Without a DirectShape among the ids, the whole solid stage is skipped and nothing is
            // created or deleted.
            if(solidElement == null)
            {
                return;
            }
            var solidSets = GetSolidSets(solidElement, linkElement);
            CreateElements(solidSets);
            // Deletion comes only after CreateElements, because the solids passed to the creator
            // were taken from this element's geometry.
            DeleteSolidElement(solidElement);
        }

        private void DeleteSolidElement(Element solidElement)
        {
            _doc.Delete(solidElement.Id);
        }

        private void CreateElements(IList<(List<Solid> solids, ElementId)> solidSets)
        {
            foreach (var solidSet in solidSets)
            {
                // Item2 is the category id chosen in GetSolidsWithCategory.
                _directShapeCreator.Create(solidSet.solids.Cast<GeometryObject>().ToList(), solidSet.Item2);
            }
        }
        private IList<(List<Solid>, ElementId)> GetSolidSets(Element solidElement, LinkElement linkElement)
        {
            var solidsByCrossSectionName = GetSolidsByCrossSectionName(solidElement, linkElement);
            // Each connected set keeps its group's category; e.g. a group of 5 solids that the
            // sorter splits into 2 sets yields 2 tuples sharing one category id.
            return GetSolidsWithCategory(linkElement, solidsByCrossSectionName)
                .SelectMany(s => _solidSorter.Sort(s.Item1)
                .Select(x => (x, s.Item2))).ToList();
        }

        private IList<(List<Solid>, ElementId)> GetSolidsWithCategory(LinkElement linkElement, IDictionary<string, List<Solid>> solidsByCrossSectionName)
        {
            // Takes the first cross-section element whose name equals the group key. If none
            // matches or it has no category, OST_Roads is used instead.
            return solidsByCrossSectionName.Select(s => (s.Value,
                linkElement.CrossSectionElements.FirstOrDefault(x => x.Name.Equals(s.Key))?.Category?.Id 
                ?? new ElementId(BuiltInCategory.OST_Roads)))
                .ToList();
        }

        private IDictionary<string, List<Solid>> GetSolidsByCrossSectionName(Element solidElement, LinkElement linkElement)
        {
            var allSolids = GetAllSolids(solidElement);
            return GroupSolidsBySectionName(linkElement, allSolids);
        }

        private IDictionary<string, List<Solid>> GroupSolidsBySectionName(LinkElement linkElement,
            IList<Solid> allSolids)
        {
            var solidsByCrossSectionName = linkElement.SolidToCrossSectionNameDict;
            var result = new Dictionary<string, List<Solid>>();
            foreach (var solid in allSolids)
            {
                var solidStableString = GetRefStringFromSolid(solid);
                // Solids whose reference string is not in the map are all gathered under the
                // string.Empty key.
                var sectionName = solidsByCrossSectionName.ContainsKey(solidStableString)? solidsByCrossSectionName[solidStableString]: string.Empty;
                if (!result.ContainsKey(sectionName))
                {
                    result.Add(sectionName, new List<Solid>());
                }
                result[sectionName].Add(solid);
            }
            return result;
        }

        private string GetRefStringFromSolid(Solid solid)
        {
            // Only the first face's reference is used as the key. GetAllSolids ensures a face
            // exists, and ComputeReferences makes the reference available.
            return solid.Faces[0].Reference.ConvertToStableRepresentation(_doc);
        }

        private IList<Solid> GetAllSolids(Element element)
        {
            // ComputeReferences is required for GetRefStringFromSolid. Only top-level Solid
            // objects are taken; other geometry objects are skipped.
            var geomElem = element.get_Geometry(new Options { ComputeReferences = true });
            return geomElem.Where(x => x is Solid).Cast<Solid>().Where(s => s.Faces.Size > 0).ToList();
        }

        private Element GetSolidElement(LinkElement linkElement)
        {
            // Returns the first DirectShape or null; a null from GetElement fails the type test.
            return linkElement.ElementIds.Select(_doc.GetElement).FirstOrDefault(x => x is DirectShape);
        }
    }
}
