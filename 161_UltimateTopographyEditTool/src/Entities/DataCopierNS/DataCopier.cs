/*
 * Moves stored data from one Revit element onto another. SubstituteData returns early unless both
 * elements are non-null and valid. It then reads the Revit version number as an integer, or null
 * if it cannot be parsed. Next the substitutor manager saves the source's entities and removes
 * them from the source. If the settings ask for it, the point, crease and curve storages are
 * copied across. Last, the manager writes the saved data onto the destination. A single coordinate
 * system, created from the destination, is shared by the external-point and curve copies. The
 * storages are read from the source only after the manager's save-and-delete step has run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemExtractorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;

namespace UltimateTopographyEditTool.Entities.DataCopierNS
{
    /// <summary>
    /// Each step delegates to the injected storages and the substitutor manager, and the passes run
    /// in a fixed order inside SubstituteData.
    /// </summary>
    class DataCopier : IDataCopier
    {
        private readonly IDataSubstitutorManager _dataSubstitutorManager;
        private readonly IExternalPointsStorage _externalPointsStorage;
        private readonly ITopoElemCoordinateSystemExtractor _topoElemCoordinateSystemExtractor;
        private readonly ITopoElemCoordinateSystemCreator _topoElemCoordinateSystemCreator;
        private readonly ICreaseInTopoElemStorage _creaseInTopoElemStorage;
        private readonly ICurvesStorage _curvesStorage;
        /// <summary>
        /// Starts empty and is replaced by reference, not filled, when SetParametersNotToCopy is
        /// called.
        /// </summary>
        private IList<BuiltInParameter> _parametersNotToCopy;

        public DataCopier(IDataSubstitutorManager dataSubstitutorManager,
            IExternalPointsStorage externalPointsStorage,
            ITopoElemCoordinateSystemExtractor topoElemCoordinateSystemExtractor,
            ITopoElemCoordinateSystemCreator topoElemCoordinateSystemCreator,
            ICreaseInTopoElemStorage creaseInTopoElemStorage,
            ICurvesStorage curvesStorage)
        {
            _dataSubstitutorManager = dataSubstitutorManager;
            _externalPointsStorage = externalPointsStorage;
            _parametersNotToCopy = new List<BuiltInParameter>();
            _topoElemCoordinateSystemExtractor = topoElemCoordinateSystemExtractor;
            _creaseInTopoElemStorage = creaseInTopoElemStorage;
            _curvesStorage = curvesStorage;
            _topoElemCoordinateSystemCreator = topoElemCoordinateSystemCreator;
        }

        public void SubstituteData(UIApplication uiApp, 
            Element sourceElement, 
            Element destinationElement,
            CopySettings copySettings)
        {
            // A null, deleted or otherwise invalid element on either side makes the whole call a
            // no-op, so nothing is saved, removed or copied.
            if (!AreElementsValid(sourceElement, destinationElement)) return;

            // The version is passed on to every coordinate-system and substitution call below, and
            // those calls receive null when parsing fails.
            int? version = GetVersion(uiApp);

            SaveAndDeleteDataFromSource(sourceElement, copySettings);
            SetTopoToolsStorages(sourceElement, destinationElement, copySettings, version);
            CopyDataToNewElement(sourceElement, destinationElement, copySettings, version);
        }

        private int? GetVersion(UIApplication uiApp)
        {
            // A version string such as "2022" gives 2022. A string that is not a plain integer
            // gives null instead of throwing.
            if (!int.TryParse(uiApp.Application.VersionNumber, out int version)) return null;
            return version;
        }

        public void SetParametersNotToCopy(IList<BuiltInParameter> builtInParameters)
        {
            // Keeps the caller's list instance, so changes the caller makes to it later are seen
            // here.
            _parametersNotToCopy = builtInParameters;
        }

        private void SetTopoToolsStorages(Element sourceElement, Element destinationElement, CopySettings copySettings, 
            int? version)
        {
            // When the flag is false, only the manager's save/delete and substitute steps run.
            if (!copySettings.CopyTopoToolsStorages) return;

            // Created once so external points and curves are expressed against the same
            // destination frame.
            var newCoordinateSystem = _topoElemCoordinateSystemCreator.Create(destinationElement, version);
            CopyExternalPointsAndSetCoordinateSystem(sourceElement, destinationElement, newCoordinateSystem, version);
            CopyCreases(sourceElement, destinationElement);
            CopyTopographyCurves(sourceElement, destinationElement, newCoordinateSystem, version);

        }

        private void CopyTopographyCurves(Element sourceElement, Element destinationElement, 
            StoragesNS.CoordinateSystemStorageNS.ITopoElemCoordinateSystem newCoordinateSystem, 
            int? version)
        {
            // Unmarked sources are skipped, leaving the destination's curve storage untouched.
            if (!_curvesStorage.IsMarked(sourceElement)) return;

            var coordinateSystem = _topoElemCoordinateSystemExtractor.Get(sourceElement, version);
            // The `as` cast yields null when the extracted system is not a
            // TopographyCoordinateSystem, so the storage then receives null for it.
            var curves = _curvesStorage.Get(sourceElement, coordinateSystem as StoragesNS.TopographyCoordinateSystemStorageNS.TopographyCoordinateSystem);

            _curvesStorage.Save(destinationElement, curves, newCoordinateSystem as StoragesNS.TopographyCoordinateSystemStorageNS.TopographyCoordinateSystem);
        }

        private void CopyCreases(Element sourceElement, Element destinationElement)
        {
            // Creases are copied as stored, with no coordinate conversion, unlike points and
            // curves.
            if (!_creaseInTopoElemStorage.IsMarked(sourceElement)) return;
            var savedCreases = _creaseInTopoElemStorage.GetSavedCreases(sourceElement);
            _creaseInTopoElemStorage.Save(destinationElement, savedCreases);
        }

        private void CopyExternalPointsAndSetCoordinateSystem(Element sourceElement, Element destinationElement, 
            StoragesNS.CoordinateSystemStorageNS.ITopoElemCoordinateSystem newCoordinateSystem,
            int? version)
        {
            var coordinateSystem = _topoElemCoordinateSystemExtractor.Get(sourceElement, version);

            // Without a source coordinate system, no points are copied and the new system is not
            // saved on the destination by this method.
            if (coordinateSystem == null) return;

            // An unmarked source also returns before SaveNewCoordinateSystem, so the destination
            // gets no saved system from this path.
            if (!_externalPointsStorage.IsMarked(sourceElement)) return;
            var points = _externalPointsStorage.GetLocalPoints(sourceElement);
            var points2 = _externalPointsStorage.GetLocalFormPoints(sourceElement);
            // Global points need no conversion and are passed through unchanged.
            var globalPoints = _externalPointsStorage.GetGlobalPoints(sourceElement);
            // Each local point is taken out of the source system with TransformFromSystem, then
            // into the new system with TransformToSystem, so the same position is re-expressed
            // relative to the destination.
            var points3 = points.Select(p => coordinateSystem.TransformFromSystem(p))
                .Select(p => newCoordinateSystem.TransformToSystem(p)).ToList();

            var points4 = points2.Select(p => coordinateSystem.TransformFromSystem(p))
                .Select(p => newCoordinateSystem.TransformToSystem(p)).ToList();

            // The new coordinate system is saved on the destination before the converted points
            // are stored on it.
            SaveNewCoordinateSystem(destinationElement, newCoordinateSystem, version);

            _externalPointsStorage.Set(destinationElement, globalPoints, points3, points4);
        }

        private void SaveNewCoordinateSystem(Element destinationElement,
            StoragesNS.CoordinateSystemStorageNS.ITopoElemCoordinateSystem newCoordinateSystem, int? version)
        {
            _topoElemCoordinateSystemExtractor.Save(destinationElement, newCoordinateSystem, version);
        }

        private void CopyDataToNewElement(Element sourceElement, Element destinationElement,
            CopySettings copySettings, int? version)
        {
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
            // The null test must come first because reading IsValidObject on a null reference
            // would throw.
            if (element is null) return false;

            return element.IsValidObject;
        }
    }
}
