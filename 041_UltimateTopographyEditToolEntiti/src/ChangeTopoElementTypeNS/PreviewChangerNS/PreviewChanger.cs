/*
 * Changes the type of the current topo element held by the topo manager and turns the main
 * properties in the view model on only for Slab. Init stores the Revit document that the private
 * helpers use. These helpers rebuild a preview element from the collected topo points inside a
 * transaction watched by a failure preprocessor, delete elements behind guards, and check for
 * creases that the user is warned will be deleted.
 */
namespace UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS.PreviewChangerNS
{
    using System.Linq;

    using Autodesk.Revit.DB;

    using Common.EnumsNS;
    using Common.DTO.TopoElementNS;

    using CommonToolsNS.CreaseManagerNS;
    using CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS;
    using CommonToolsNS.InterfaceManagerNS;
    using CommonToolsNS.Messages.CreasesWillBeDeletedMessageNS;
    using CommonToolsNS.Messages.PreviewChangingFailedMessageNS;
    using CommonToolsNS.TopoElementFactoryNS;
    using CommonToolsNS.TopoManagerNS;
    using CommonToolsNS.TopoPointsCollectorNS;
    using CommonToolsNS.TopoPointNS;

    using ViewEntitiesNS.MainViewModelManagerNS;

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
		/// Null until Init runs, so every helper that reads elements or opens a transaction needs
		/// Init called first.
		/// </summary>
		private Document _doc;

		public PreviewChanger
		(
			ITopoManager topoManager,
			IInterfaceManager interfaceManager,
			ITopoPointsCollector topoPointsCollector,
			IMainViewModelManager mainViewModelManager,
			ITopoElementMainFactory topoElementMainFactory,
			IFailureProcessorFactory failureProcessorFactory,
			IPreviewChangingFailedMessage previewChangingFailedMessage,
			ICreaseManager creaseManager,
			ICreasesWillBeDeletedMessage creasesWillBeDeletedMessage
		)
		{
			_topoManager = topoManager;
			_interfaceManager = interfaceManager;
			_topoPointsCollector = topoPointsCollector;
			_mainViewModelManager = mainViewModelManager;
			_topoElementMainFactory = topoElementMainFactory;
			_failureProcessorFactory = failureProcessorFactory;
			_previewChangingFailedMessage = previewChangingFailedMessage;
			_creaseManager = creaseManager;
			_creasesWillBeDeletedMessage = creasesWillBeDeletedMessage;
		}

		public void Init(Document doc)
		{
			_doc = doc;
		}

		public void Change(TopoElemType newType)
		{
			var currentTopoElement = _topoManager.GetTopoElement();

			// When the requested type is already set, nothing changes, including the enabled state
			// of the main properties.
			if (currentTopoElement.Type.Equals(newType))
			{
				return;
			}

			currentTopoElement.Type = newType;
			// Enabled only for Slab; switching to TriangulationPoints, for example, disables them.
			_mainViewModelManager.SetAreMainPropertiesEnabled(currentTopoElement.Type.Equals(TopoElemType.Slab));
		}

		private bool IsElemmValid(ElementId id)
		{
			var element = _doc.GetElement(id);
			if (element == null)
			{
				return false;
			}

			return element.IsValidObject;
		}

		private void UnhideCategory(ITopoElement newTopoElement)
        {
			_interfaceManager.UnHideCategory(newTopoElement.GetCategoryId());
			_interfaceManager.UnHideElement(newTopoElement.Id);
		}

		/// <summary>
		/// Returns true at once when there are no creases; otherwise the answer to the warning that
		/// lists the shown crease ids decides.
		/// </summary>
		private bool CheckCreases()
		{
			var creases = _creaseManager.GetCreasesAsLines();
			if (!creases.Any())
			{
				return true;
			}

			return PostMessage();
		}

		private bool PostMessage()
		{
			var creasesIds = _creaseManager.GetShowedCreasesIds();
			return _creasesWillBeDeletedMessage.Post(_doc, creasesIds);
		}

		private void ClearPreviewCreases()
		{
			_creaseManager.ClearAll();
		}

		private void SetPreviousType(TopoElemType newType, bool postMessage)
		{
			// Only two types are handled here: Slab maps back to TriangulationPoints, and any
			// other type maps to Slab.
			var oldType =
				newType.Equals(TopoElemType.Slab) ?
				TopoElemType.TriangulationPoints :
				TopoElemType.Slab;

			_mainViewModelManager.SetCurrentTopoElementType(oldType);
			// The failure message is posted only when postMessage is false.
			if (!postMessage)
			{
				_previewChangingFailedMessage.Post();
			}
		}

		private void SetPropertiesForNewElement
			(ITopoElement newTopoElement, ITopoElement currentTopoElement)
		{
			// The old element is deleted before the new one gets its settings and replaces it in
			// the topo manager. DeleteElement opens no transaction, so the caller must already be
			// inside one.
			DeleteElement(currentTopoElement.Id);
			_interfaceManager.SetIniTopoSettings(newTopoElement.Id);
			_mainViewModelManager.SetAreMainPropertiesEnabled(
				newTopoElement.Type.Equals(TopoElemType.Slab)
			);

			_topoManager.SetNewTopoElement(newTopoElement);
		}

		private ITopoElement CreateNewElement(TopoElemType newType)
		{
			// isFailed is the preprocessor's slab shape editor flag. On failure the new element is
			// deleted in its own transaction, because the creation transaction has already
			// committed, and null is returned.
			var (isFailed, newTopoElement) = TryToCreateNewElement(newType);
			if (!isFailed)
			{
				return newTopoElement;
			}

			DeleteElemWithTrans(newTopoElement.Id);
			return null;
		}

		private void DeleteElemWithTrans(ElementId elementId)
		{
			using (var trans = new Transaction(_doc))
			{
				trans.Start("DeleteElement");
				DeleteElement(elementId);
				trans.Commit();
			}
		}

		private (bool isFailed, ITopoElement newTopoElement) TryToCreateNewElement(TopoElemType newType)
		{
			using (var trans = new Transaction(_doc))
			{
				// The preprocessor is attached before Start, and its flag is read only after
				// Commit, where Revit processes the failures raised by the creation.
				var failurePreprocessor = _failureProcessorFactory.Get(newType);
				failurePreprocessor.Set(trans);

				trans.Start("create preview topoelem");

				var topoPoints = _topoPointsCollector.GetAllPoints();
				// Only the XYZ coordinates of the collected points go to the factory.
				var xyzPoints = topoPoints.Select(s => s.XYZPoint).ToList();
				var newTopoElement = _topoElementMainFactory.CreatePreviewTopoElementFromPoints(_doc, xyzPoints, newType);

				trans.Commit();

				return (failurePreprocessor.IsSlabShapeEditorFailed, newTopoElement);
			}
		}

		private void SetOptions(TopoElemType newType, Transaction trans)
		{
			_failureProcessorFactory.Get(newType).Set(trans);
		}

		/// <summary>
		/// Each guard returns silently, so an invalid id, a missing element or an invalid object
		/// makes the call do nothing.
		/// </summary>
		private void DeleteElement(ElementId id)
		{
			if (id.Equals(ElementId.InvalidElementId))
			{
				return;
			}

			if (_doc.GetElement(id) == null)
			{
				return;
			}

			if (!_doc.GetElement(id).IsValidObject)
			{
				return;
			}

			// Document.Delete needs an open transaction; DeleteElemWithTrans supplies one when
			// none is open.
			_doc.Delete(id);
		}
	}
}
