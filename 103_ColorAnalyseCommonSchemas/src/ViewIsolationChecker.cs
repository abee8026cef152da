/*
 * Isolates selected main elements in the active view when a selection is handled. It first checks,
 * inside a transaction that is rolled back, whether temporary isolation would leave every
 * requested element visible. Only when some stay hidden does it commit a separate transaction that
 * applies the document initializer. The UI application, active UI document and document are
 * refreshed on each call, so the handler works on whichever document is active.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS;

internal sealed class ViewIsolationChecker : ISelectionHandler
{
	private readonly IVisibleElementsCollector _visibleElementsCollector;
	private readonly IDocumentInitializer _applyOverrideGraphicsSettingsForMainElements;

	private UIApplication _application;
	private UIDocument _activeUIDocument;
	private Document _document;

	public ViewIsolationChecker(IVisibleElementsCollector visibleElementsCollector,
		IDocumentInitializer applyOverrideGraphicsSettingsForMainElements)
	{
		_visibleElementsCollector = visibleElementsCollector;
		_applyOverrideGraphicsSettingsForMainElements = applyOverrideGraphicsSettingsForMainElements;
	}
	
	#region ISelectionHandler Members

	public void IsolateElementsByCategory(UIApplication application, IList<ElementId> mainElementIdsToShow)
	{
		InitFromApplication(application);
		View activeGraphicalView = _activeUIDocument.ActiveGraphicalView;
		// Returns without any transaction when the view does not allow graphics overrides.
		if (!activeGraphicalView.AreGraphicsOverridesAllowed()) return;
		bool isVisible = TryShowElementsInActiveView(activeGraphicalView, mainElementIdsToShow);
		if (isVisible) return;
		PlayTransactionToolGraphicsStyle();
	}

	private void PlayTransactionToolGraphicsStyle()
	{
		using (Transaction transaction = new Transaction(_document))
		{
			FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
			// Failures raised at commit are not forced into a modal dialog.
			failureHandlingOptions.SetForcedModalHandling(false);
			transaction.SetFailureHandlingOptions(failureHandlingOptions);
			transaction.Start("HideElementByCategory");
			_applyOverrideGraphicsSettingsForMainElements.Initialize(_document);
			transaction.Commit();
		}
	}

	private bool TryShowElementsInActiveView(View activeView, IList<ElementId> mainElementIdsToShow)
	{
		using (Transaction transaction = new Transaction(_document))
		{
			transaction.Start("TryShowElementsInActiveView");
			activeView.IsolateElementsTemporary(mainElementIdsToShow);
			// Regenerating is needed so the collector sees the view with the isolation applied.
			_document.Regenerate();
			IList<Reference> visibleReferences = _visibleElementsCollector
				.GetVisibleReferences(activeView);
			// Rolling back discards the temporary isolation, leaving the view as it was; only the
			// visibility result is kept.
			transaction.RollBack();
			// An empty id list counts as all visible, so no override transaction follows.
			return mainElementIdsToShow.All(delegate(ElementId mainElementId)
			{
				return visibleReferences.Any((Reference reference) => reference.ElementId == mainElementId);
			});
		}
	}

	void ISelectionHandler.HandleSelection(UIApplication application, IList<ElementId> elementIds) => IsolateElementsByCategory(application, elementIds);

	#endregion

	private void InitFromApplication(UIApplication application)
	{
		_application = application;
		_activeUIDocument = application.ActiveUIDocument;
		_document = application.ActiveUIDocument.Document;
	}
}
