/*
 * Chooses which connected-element factory should handle a picked reference by looking at the
 * element it resolves to in the current document. The checks run in a fixed order: the
 * crease-storage mark first, then the CAD-fake-storage mark, then the `ImportInstance` type, and
 * anything else falls through to the general factory. Each call builds a new factory and passes it
 * only the collaborators that factory needs.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurvesCollectorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS
{
    class ConnectedElementFactoriesFactory : IConnectedElementFactoriesFactory
    {
        private readonly ICurrentState _currentState;
        private readonly ICurvesCollector _curvesCollector;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IReferenceComparer _referenceComparer;
        private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
        private readonly IRectangleCreator _rectangleCreator;
        private readonly ICadFakeElementStorage _cadFakeElementStorage;
        /// <summary>
        /// Not set by the constructor; each `GetFactory` call overwrites it, so it holds the
        /// document from the most recent call.
        /// </summary>
        private Document _doc;

        public ConnectedElementFactoriesFactory(
            ICurrentState currentState,
            ICurvesCollector curvesCollector,
            IFiltersFactory filtersFactory,
            IReferenceComparer referenceComparer,
            IEnvCreaseMarkStorage envCreaseMarkStorage,
            IRectangleCreator rectangleCreator,
            ICadFakeElementStorage cadFakeElementStorage)
        {
            _filtersFactory = filtersFactory;
            _curvesCollector = curvesCollector;
            _currentState = currentState;
            _referenceComparer = referenceComparer;
            _envCreaseMarkStorage = envCreaseMarkStorage;
            _rectangleCreator = rectangleCreator;
            _cadFakeElementStorage = cadFakeElementStorage;
        }

        public IConnectedElementFactory GetFactory(Reference reference)
        {
            // The document is read from the current state on every call rather than once at
            // construction, so the lookup follows whichever document is current at the time of the
            // call.
            _doc = _currentState.Document;
            var element = _doc.GetElement(reference);

            if (IsCreaseElement(element))
                return new EnvCreaseConnectedElementFactory(_currentState, _envCreaseMarkStorage,
                    _rectangleCreator);

            // Because the mark checks run before the type check, an element carrying either
            // storage mark is routed by its mark even if it is also an `ImportInstance`.
            if (IsCadFakeElement(element))
                return new CadFakeConnectedElementFactory(_currentState, _cadFakeElementStorage);

            if (element is ImportInstance)
                return new RTreeConnectedElementFactory(_currentState, _curvesCollector);

            // This is the fallback for any element that has neither mark and is not an
            // `ImportInstance`.
            return new ConnectedElementFactory(_currentState, _filtersFactory, _referenceComparer);
        }

        private bool IsCadFakeElement(Element element)
        {
            return _cadFakeElementStorage.IsMarked(element);
        }

        private bool IsCreaseElement(Element element)
        {
            return _envCreaseMarkStorage.IsMarked(element);
        }
    }
}
