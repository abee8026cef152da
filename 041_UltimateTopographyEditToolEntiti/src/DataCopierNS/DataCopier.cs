/*
 * Copies stored data from one Revit element onto another. After confirming that both elements are
 * non-null and valid, it reads the host version number, has the substitutor manager save and
 * remove entities from the source, and then substitutes them onto the destination. If the settings
 * ask for it, it then rebuilds the topo-tool storages. Curves, external points and creases are
 * each copied only when the source carries that storage's mark. Point data is re-expressed in a
 * coordinate system created for the destination, and the possibly null version is passed into
 * every coordinate-system and substitution call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemExtractorNS;
using UltimateTopographyEditTool.Entities.StoragesNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.DataCopierNS
{
    internal class DataCopier : IDataCopier
    {
        private readonly IDataSubstitutorManager _dataSubstitutorManager;
        private readonly IExternalPointsStorage _externalPointsStorage;
        private readonly ITopoElemCoordinateSystemExtractor _topoElemCoordinateSystemExtractor;
        private readonly ITopoElemCoordinateSystemCreator _topoElemCoordinateSystemCreator;
        private readonly ICreaseInTopoElemStorage _creaseInTopoElemStorage;
        private readonly ICurvesStorage _curvesStorage;

        /// <summary>
        /// Starts empty; SetParametersNotToCopy swaps in the caller's list by reference, so later
        /// edits to that list show up here.
        /// </summary>
        private IList<BuiltInParameter> _parametersNotToCopy;

        public DataCopier(
            IDataSubstitutorManager dataSubstitutorManager, 
            IExternalPointsStorage externalPointsStorage, 
            ITopoElemCoordinateSystemExtractor topoElemCoordinateSystemExtractor,
            ITopoElemCoordinateSystemCreator topoElemCoordinateSystemCreator,
            ICreaseInTopoElemStorage creaseInTopoElemStorage,
            ICurvesStorage curvesStorage)
        {
            _dataSubstitutorManager = dataSubstitutorManager;
            _externalPointsStorage = externalPointsStorage;
            _topoElemCoordinateSystemExtractor = topoElemCoordinateSystemExtractor;
            _topoElemCoordinateSystemCreator = topoElemCoordinateSystemCreator;
            _creaseInTopoElemStorage = creaseInTopoElemStorage;
            _curvesStorage = curvesStorage;
            _parametersNotToCopy = new List<BuiltInParameter>();
        }

        /// <summary>
        /// A null or invalid element on either side makes the whole call do nothing. Otherwise the
        /// steps run as save-and-delete, then substitute, then storages, all through the same
        /// manager and storage instances.
        /// </summary>
        public void SubstituteData(UIApplication uiApp, Element sourceElement, Element destinationElement, CopySettings copySettings)
        {
            if(AreElementsValid(sourceElement, destinationElement) == false)
                return;

            // Parsed once and shared by every later step.
            var version = GetVersion(uiApp);

            // The save-and-delete step runs before Substitute on the same manager.
            SaveAndDeleteDataFromSource(sourceElement, copySettings);
            CopyDataToNewElement(sourceElement, destinationElement, copySettings, version);
            SetTopoToolsStorages(sourceElement, destinationElement, copySettings, version);
        }

        private int? GetVersion(UIApplication uiApp)
        {
            // TryParse returns false rather than throwing for null, empty or non-integer text such
            // as "2022.1", so the version becomes null; "2022" gives 2022.
            if(int.TryParse(uiApp.Application.VersionNumber, out int intVersion) == false)
                return null;

            return intVersion;
        }

        public void SetParametersNotToCopy(IList<BuiltInParameter> builtInParameters)
        {
            // The reference is stored as given; no copy is made.
            _parametersNotToCopy = builtInParameters;
        }

        private void SetTopoToolsStorages(Element sourceElement, Element destinationElement, CopySettings copySettings, int? version)
        {
            if (copySettings.CopyTopoToolsStorages == false)
                return;

            // Created once, so the curve copy and the point copy both store against the same new
            // system.
            var newCoordinateSystem = _topoElemCoordinateSystemCreator.Create(destinationElement, version);

            CopyTopographyCurves(sourceElement, destinationElement, newCoordinateSystem, version);
            CopyExternalPointsAndSetCoordinateSystem(sourceElement, destinationElement, newCoordinateSystem, version);
            CopyCreases(sourceElement, destinationElement);
        }

        private void CopyTopographyCurves(
            Element sourceElement,
            Element destinationElement, 
            ITopoElemCoordinateSystem newCoordinateSystem,
            int? version)
        {
            // An unmarked source leaves the destination's curve storage untouched.
            if (_curvesStorage.IsMarked(sourceElement) == false)
                return;

            var sourceCoordinateSystem = _topoElemCoordinateSystemExtractor.Get(sourceElement, version);
            // The as casts yield null when a system is not a TopographyCoordinateSystem, and the
            // storage then receives null.
            var curves = _curvesStorage.Get(sourceElement, sourceCoordinateSystem as TopographyCoordinateSystem);
            _curvesStorage.Save(destinationElement, curves, newCoordinateSystem as TopographyCoordinateSystem);
        }

        private void CopyCreases(Element sourceElement, Element destinationElement)
        {
            if (_creaseInTopoElemStorage.IsMarked(sourceElement) == false)
                return;

            var savedCreases = _creaseInTopoElemStorage.GetSavedCreases(sourceElement);
            // Creases are copied as stored, with no coordinate transform.
            _creaseInTopoElemStorage.Save(destinationElement, savedCreases);
        }

        private void CopyExternalPointsAndSetCoordinateSystem(
            Element sourceElement,
            Element destinationElement,
            ITopoElemCoordinateSystem newCoordinateSystem,
            int? version)
        {
            // Fetched again here, independently of the curve copy.
            var sourceCoordinateSystem = _topoElemCoordinateSystemExtractor.Get(sourceElement, version);

            // Without a source system nothing is copied, and the new system is never saved on the
            // destination.
            if (sourceCoordinateSystem == null)
                return;

            if (_externalPointsStorage.IsMarked(sourceElement) == false)
                return;

            var localPoints = _externalPointsStorage.GetLocalPoints(sourceElement);
            var localFormPoints = _externalPointsStorage.GetLocalFormPoints(sourceElement);
            // Global points are passed through unchanged; only the local sets depend on an
            // element's frame.
            var globalPoints = _externalPointsStorage.GetGlobalPoints(sourceElement);

            // Each point goes from source-local to global through TransformFromSystem, then from
            // global to destination-local through TransformToSystem.
            var newLocalPoints = localPoints
                .Select(p => sourceCoordinateSystem.TransformFromSystem(p))
                .Select(p => newCoordinateSystem.TransformToSystem(p))
                .ToList();

            var newLocalFormPoints = localFormPoints
                .Select(p => sourceCoordinateSystem.TransformFromSystem(p))
                .Select(p => newCoordinateSystem.TransformToSystem(p))
                .ToList();

            _externalPointsStorage.Set(destinationElement, globalPoints, newLocalPoints, newLocalFormPoints);
            // The new coordinate system is persisted only on this path, so it is saved only when
            // the source had both a system and the external-points mark.
            SaveNewCoordinateSystem(destinationElement, newCoordinateSystem, version);
        }

        private void SaveNewCoordinateSystem(
            Element destinationElement,
            ITopoElemCoordinateSystem newCoordinateSystem,
            int? version)
        {
            _topoElemCoordinateSystemExtractor.Save(destinationElement, newCoordinateSystem, version);
        }

        private void CopyDataToNewElement(Element sourceElement, Element destinationElement, CopySettings copySettings, int? version)
        {
            // Works on the entities gathered by the earlier save-and-delete step.
            _dataSubstitutorManager.Substitute(sourceElement, destinationElement, copySettings, version);
        }

        private void SaveAndDeleteDataFromSource(Element sourceElement, CopySettings copySettings)
        {
            _dataSubstitutorManager.SaveEntitiesAndDeleteFromElement(sourceElement, copySettings);
        }

        private bool AreElementsValid(Element sourceElement, Element destinationElement)
        {
            return IsValid(sourceElement) && IsValid(destinationElement);
        }

        private bool IsValid(Element element)
        {
            if (element == null)
                return false;

            // Revit reports IsValidObject as false for an element that has been deleted or whose
            // document is closed.
            return element.IsValidObject;
        }
    }
}
