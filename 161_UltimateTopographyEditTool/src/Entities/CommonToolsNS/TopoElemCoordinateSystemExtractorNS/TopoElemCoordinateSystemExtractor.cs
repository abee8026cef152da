/*
 * Reads and writes a stored coordinate system for a topography element, using a separate storage
 * for each element kind. Get and Save apply the same rule. A Toposolid is handled through the
 * toposolid path only when the version is 2024 or higher, and a TopographySurface always goes
 * through the topography storage. A null element makes Get return null and Save do nothing. Save
 * also ignores a coordinate system whose concrete type does not match the element's path.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemExtractorNS
{
    internal class TopoElemCoordinateSystemExtractor : ITopoElemCoordinateSystemExtractor
    {
        private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
        private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;

        public TopoElemCoordinateSystemExtractor(
            IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage,
            ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage)
        {
            _toposolidCoordinateSystemStorage = toposolidCoordinateSystemStorage;
            _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
        }

        public ITopoElemCoordinateSystem Get(Element element, int? version)
        {
            if (element is null)
                return null;

            // A null version is treated as below 2024. A Toposolid then fails the
            // TopographySurface test as well, so the method returns null.
            if (VersionIs2024OrHigher(version)
                && IsToposolid(element))
            {
                return GetFromToposolid(element);
            }
            else if (element is TopographySurface topo)
            {
                return GetFromTopographySurface(topo);
            }

            return null;
        }

        private bool IsToposolid(Element element)
        {
            return element is Toposolid;
        }

        private bool VersionIs2024OrHigher(int? version)
        {
            if (version != null
                && version >= 2024)
            {
                return true;
            }

            return false;
        }

        public void Save(Element element, ITopoElemCoordinateSystem coordinateSystem, int? version)
        {
            if (element is null)
                return;

            // The branching here mirrors Get. An element that fits neither branch is skipped
            // without any error.
            if (VersionIs2024OrHigher(version)
                && IsToposolid(element))
            {
                SaveToToposolid(coordinateSystem);
            }
            else if (element is TopographySurface topo)
            {
                SaveToTopographySurface(topo, coordinateSystem);
            }
        }

        private void SaveToToposolid(ITopoElemCoordinateSystem coordinateSystem)
        {
            // Only a SketchCoordinationSystem can be saved on the toposolid path, and any other
            // type is ignored. The element is not passed on: the sketch system writes itself to
            // its own elements.
            if (coordinateSystem is not SketchCoordinationSystem skCoordinateSystem)
                return;

            skCoordinateSystem.SaveToElements();
        }

        private void SaveToTopographySurface(TopographySurface topographySurface, ITopoElemCoordinateSystem coordinateSystem)
        {
            // Only a TopographyCoordinateSystem is accepted here; any other coordinate system type
            // leaves the storage unchanged.
            if (coordinateSystem is not TopographyCoordinateSystem topoCoordinateSystem)
                return;

            _topographyCoordinateSystemStorage.Save(topographySurface, topoCoordinateSystem); 
        }

        private ITopoElemCoordinateSystem GetFromTopographySurface(TopographySurface topographySurface)
        {
            var coordinateSystem = _topographyCoordinateSystemStorage.Get(topographySurface);
            // A stored system that reports itself invalid comes back as null, the same result the
            // caller gets for an unsupported element.
            if (!coordinateSystem.IsValid)
            {
                return null;
            }

            return coordinateSystem;
        }

        private ITopoElemCoordinateSystem GetFromToposolid(Element element)
        {
            // Unlike the topography path, the toposolid path returns the stored system without any
            // validity check.
            return _toposolidCoordinateSystemStorage.Get(element as Toposolid);
        }
    }
}
