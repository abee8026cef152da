/*
 * Holds the per-run state of the import-list workflow for one document: the document and a
 * UIDocument for it, the starter that created it, the main window, a busy flag and the current UI
 * action.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.Commands;
using ImportList.Common;
using ImportList.UI.Views.Windows;

internal sealed partial class ImportListController
{
	public ImportListController(Document document, ImportListStarter starter, ImportListWindow mainWindow)
	{
		this.document = document;
		this.uiDocument = new UIDocument(document);
		this.Starter = starter;
		this.mainWindow = mainWindow;
		// Each new controller replaces the static connector and becomes Current, which the
		// external event handler reruns, so only the latest one is reached that way.
		ImportListController.SharedConnector = new clOldConnector(document);
		ImportListController.Current = this;
	}

	public static ImportListController Current;

	public static clOldConnector SharedConnector;

	private Document document;

	private UIDocument uiDocument;

	private ImportListWindow mainWindow;

	private List<XYZ> points = new List<XYZ>();

	public ImportListStarter Starter;

	public bool IsBusy = false;

	public UIAction CurrentAction = UIAction.Initial;
}
