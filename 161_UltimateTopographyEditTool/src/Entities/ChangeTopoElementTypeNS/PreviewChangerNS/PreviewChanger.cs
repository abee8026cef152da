/*
 * Changes the type of the current topography element, and provides helpers for rebuilding that
 * element in the Revit document. Change only rewrites the element's Type and toggles whether the
 * main properties are editable; it does not touch the document. The helpers create a preview
 * element from all collected topo points inside a transaction watched by a failure processor,
 * delete elements behind validity checks, reset the view model's type and ask the user about
 * removing creases. Any helper that reads _doc needs Init to have run first.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PreviewChangingFailedMessageNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreasesWillBeDeletedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;

namespace UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS.PreviewChangerNS
{
    internal class PreviewChanger : IPreviewChanger
    {
        private readonly ITopoManager _topoManager;
        private readonly IInterfaceManager _interfaceManager;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly ITopoElementMainFactory _topoElementMainFactory;
        private readonly IFailureProcessorFactory _failureProcessorFactory;
        private readonly IPreviewChangingFailedMessage _previewChangingFailedMessage;
        private readonly ICreaseManager _creaseManager;
        private readonly ICreasesWillBeDeletedMessage _creasesWillBeDeletedMessage;
        /// <summary>
        /// Set only by Init, not by the constructor, so it is null until Init is called.
        /// </summary>
        private Document _doc;

        public PreviewChanger(ITopoManager topoManager, IInterfaceManager interfaceManager, ITopoPointsCollector topoPointsCollector, IMainViewModelManager mainViewModelManager, ITopoElementMainFactory topoElementMainFactory, IFailureProcessorFactory failureProcessorFactory, IPreviewChangingFailedMessage previewChangingFailedMessage, ICreaseManager creaseManager, ICreasesWillBeDeletedMessage creasesWillBeDeletedMessage)
        {
            _topoManager = topoManager;
            _topoPointsCollector = topoPointsCollector;
            _failureProcessorFactory = failureProcessorFactory;
            _topoElementMainFactory = topoElementMainFactory;
            _mainViewModelManager = mainViewModelManager;
            _creaseManager = creaseManager;
            _interfaceManager = interfaceManager;
            _creasesWillBeDeletedMessage = creasesWillBeDeletedMessage;
            _previewChangingFailedMessage = previewChangingFailedMessage;
        }

        public void Init(Document doc)
        {
            _doc = doc;
        }

        /// <summary>
        /// Returns early when the element already has the requested type, which leaves the view
        /// model untouched. Otherwise the main properties are enabled only for TinManual; for
        /// example, switching to Toposolid disables them.
        /// </summary>
        public void Change(TopoElemType newType)
        {
            var currentTopoElement = _topoManager.GetTopoElement();

            if (currentTopoElement.Type.Equals(newType))
                return;

            currentTopoElement.Type = newType;
            _mainViewModelManager.SetAreMainPropertiesEnabled(currentTopoElement.Type.Equals(TopoElemType.TinManual));
        }

        /// <summary>
        /// True only when the id resolves to an element in _doc that is still a valid Revit object.
        /// </summary>
        private bool IsElemmValid(ElementId id)
        {
            var elem = _doc.GetElement(id);

            if (elem == null) return false;
            return elem.IsValidObject;
        }

        private void UnhideCategory(ITopoElement newTopoElement)
        {
            _interfaceManager.UnHideCategory(newTopoElement.GetCategoryId());
            _interfaceManager.UnHideElement(newTopoElement.Id);
        }

        /// <summary>
        /// Returns false at once when there are no crease lines. Otherwise the result comes from
        /// the message asking the user about deleting the shown creases.
        /// </summary>
        private bool CheckCreases()
        {
            if (!_creaseManager.GetCreasesAsLines().Any()) return false;              //нет сделанных изломов, их возможно удалить

            return PostMessage();                                                     //удаляем сделанные изломы (будет сообщение юзеру, жмем "да")
        }

        private bool PostMessage()
        {
            var creaseOwnerIds = _creaseManager.GetShowedCreasesIds();

            return _creasesWillBeDeletedMessage.Post(_doc, creaseOwnerIds);
        }

        private void ClearPreviewCreases()
        {
            _creaseManager.ClearAll();
        }

        /// <summary>
        /// Sets the view model to the other of the two types: TinManual gives Toposolid, and any
        /// other value gives TinManual. The failure message is posted only when postMessage is
        /// true.
        /// </summary>
        private void SetPreviousType(TopoElemType newType, bool postMessage)
        {
            var previousType = newType.Equals(TopoElemType.TinManual) ? TopoElemType.Toposolid : TopoElemType.TinManual;
            _mainViewModelManager.SetCurrentTopoElementType(previousType);

            if (postMessage)
                _previewChangingFailedMessage.Post();
        }

        /// <summary>
        /// Deletes the old element, registers the new one with the topo manager and applies its
        /// initial settings. Document.Delete needs an open transaction, so the caller must already
        /// have one running.
        /// </summary>
        private void SetPropertiesForNewElement(ITopoElement newTopoElement, ITopoElement currentTopoElement)
        {
            DeleteElement(currentTopoElement.Id);
            _mainViewModelManager.SetAreMainPropertiesEnabled(newTopoElement.Type.Equals(TopoElemType.TinManual));
            _topoManager.SetNewTopoElement(newTopoElement);
            _interfaceManager.SetIniTopoSettings(newTopoElement.Id);
        }

        /// <summary>
        /// Returns the new element on success. On failure, the element already committed by the
        /// attempt is deleted in a separate transaction, and null is returned.
        /// </summary>
        private ITopoElement CreateNewElement(TopoElemType newType)
        {
            var (relult, newTopoElement) = TryToCreateNewElement(newType);

            if (relult)                                                //все гуд
                return newTopoElement;

            DeleteElemWithTrans(newTopoElement.Id);
            return null;
        }

        private void DeleteElemWithTrans(ElementId elementId)
        {
            using (Transaction trans = new Transaction(_doc))
            {
                trans.Start("Delete elem");

                DeleteElement(elementId);

                trans.Commit();
            }
        }

        /// <summary>
        /// The failure processor is given the transaction before it starts. The transaction is
        /// committed in both outcomes, and the element is returned either way. The bool is false
        /// only when IsSlabShapeEditorFailed equals true.
        /// </summary>
        private (bool, ITopoElement) TryToCreateNewElement(TopoElemType newType)
        {
            using (Transaction trans = new Transaction(_doc))
            {
                var failureProcessor = _failureProcessorFactory.Get(newType);
                failureProcessor.Set(trans);

                trans.Start("Create new element");

                var topoPoints = _topoPointsCollector.GetAllPoints();
                var pointsCoordinates = topoPoints.Select(s => s.XYZPoint).ToList();
                var topoElement = _topoElementMainFactory.CreatePreviewTopoElementFromPoints(_doc, pointsCoordinates, newType);

                trans.Commit();
                return (failureProcessor.IsSlabShapeEditorFailed == true ? false : true, topoElement);
            }
        }

        private void SetOptions(TopoElemType newType, Transaction trans)
        {
            _failureProcessorFactory.Get(newType).Set(trans);
        }

        /// <summary>
        /// Each guard returns quietly, so an invalid id, a missing element or an object that is no
        /// longer valid causes no deletion.
        /// </summary>
        private void DeleteElement(ElementId id)
        {
            if (id.Equals(ElementId.InvalidElementId)) return;
            if (_doc.GetElement(id) == null) return;
            if (!_doc.GetElement(id).IsValidObject) return;
            _doc.Delete(id);
        }
    }
}
