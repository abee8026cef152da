/*
 * Builds ToposolidElement instances and uses the version checker to supply the feature flags each
 * element needs. The two overloads differ only in where the delete flag comes from.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS
{
    internal class ToposolidElementCreator : IToposolidElementCreator
    {
        private readonly IVersionChecker _versionChecker;

        public ToposolidElementCreator(IVersionChecker versionChecker)
        {
            _versionChecker = versionChecker;
        }

        /// <summary>
        /// Takes both the delete flag and the plural point-adding flag from the version checker on
        /// every call.
        /// </summary>
        public ITopoElement Create(Document doc, Toposolid toposolid, bool isPreview)
        {
            var isDeleteThrowAPIAvailable = _versionChecker.IsDeleteThrowAPIAvailable();
            var isPluralAddingPointsAvailable = _versionChecker.IsPluralAddingPointsAvailable();

            return new ToposolidElement(doc, toposolid, isPreview, isDeleteThrowAPIAvailable, isPluralAddingPointsAvailable);
        }

        /// <summary>
        /// Uses the caller's delete flag in place of the version check and still asks the checker
        /// for the plural point-adding flag.
        /// </summary>
        public ITopoElement Create(Document doc, Toposolid toposolid, bool isPreview, bool isDeleteAvailable)
        {
            var isPluralAddingPointsAvailable = _versionChecker.IsPluralAddingPointsAvailable();
            return new ToposolidElement(doc, toposolid, isPreview, isDeleteAvailable, isPluralAddingPointsAvailable);
        }
    }
}
