/*
 * Chooses which connected-element factory to build for a picked Revit reference. GetFactory reads
 * the document from the current state, resolves the reference to an element and tests it in a
 * fixed order: crease-marked elements first, then CAD-fake-marked ones, then ImportInstance, and
 * otherwise the generic factory. The injected services are not used here beyond being handed to
 * whichever factory is chosen, and each call returns a new factory instance.
 */
using System.Windows.Forms;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using LicenseManager;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Env = Autodesk.Revit.UI;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using System.Windows.Threading;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Curve = Autodesk.Revit.DB.Curve;
using Line = Autodesk.Revit.DB.Line;
using Arc = Autodesk.Revit.DB.Arc;
using Ellipse = Autodesk.Revit.DB.Ellipse;
using UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurvesCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;


namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS
{
    internal class ConnectedElementFactoriesFactory: IConnectedElementFactoriesFactory
    {
        private readonly ICurrentState _currentState;
        private readonly ICurvesCollector _curvesCollector;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IReferenceComparer _referenceComparer;
        private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
        private readonly IRectangleCreator _rectangleCreator;
        private readonly ICadFakeElementStorage _cadFakeElementStorage;
        
        /// <summary>
        /// Reassigned from the current state on every GetFactory call, so it holds the document as
        /// of the latest call.
        /// </summary>
        private Autodesk.Revit.DB.Document _doc;


        public ConnectedElementFactoriesFactory(ICurrentState currentState,
            ICurvesCollector curvesCollector,
            IFiltersFactory filtersFactory,
            IReferenceComparer referenceComparer,
            IEnvCreaseMarkStorage envCreaseMarkStorage,
            IRectangleCreator rectangleCreator,
            ICadFakeElementStorage cadFakeElementStorage)
        {
            _currentState = currentState;
            _curvesCollector = curvesCollector;
            _filtersFactory = filtersFactory;
            _referenceComparer = referenceComparer;
            _envCreaseMarkStorage = envCreaseMarkStorage;
            _rectangleCreator = rectangleCreator;
            _cadFakeElementStorage = cadFakeElementStorage;
            
        }

        /// <summary>
        /// The two storage-mark checks run before the ImportInstance type test, so an import
        /// instance that carries a mark would get that mark's factory rather than the RTree one.
        /// </summary>
        public IConnectedElementFactory GetFactory(Reference reference)
        {
            // From document get Revit element
            _doc = _currentState.Document;
            // Resolving through the current document means a reference taken from another document
            // would be looked up in the wrong place.
            Autodesk.Revit.DB.Element element = _doc.GetElement(reference);

            // Crease marks are checked before CAD fake marks, so an element marked in both
            // storages gets the crease factory.
            if (IsCreaseElement(element))
            {
                return new EnvCreaseConnectedElementFactory(_currentState, _envCreaseMarkStorage, _rectangleCreator);
            }
            else if (IsCadFakeElement(element))
            {
                return new CadFakeConnectedElementFactory(_currentState, _cadFakeElementStorage);
            }
            else if (element is ImportInstance)
            {
                // Reached only by ImportInstance elements that neither storage has marked.
                return new RTreeConnectedElementFactory(_currentState, _curvesCollector);
            }
            else
            {
                // The fallback for every element that matched none of the earlier branches.
                return new ConnectedElementFactory(_currentState, _filtersFactory, _referenceComparer);
            }
        }

        /// <summary>
        /// The decision comes from the storage's record of marked elements, not from the element's
        /// own type or category.
        /// </summary>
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
