/*
 * Holds the state for importing data into a Revit document: the document, its database view model,
 * a DocumentConnector, an empty EnvDataFromDatabase list, the project base point and a public list
 * of points. The flag passed in records whether the topography tools launched the import.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.DataBaseView.ViewModels;

internal sealed class ImportDataHandler
{
	public ImportDataHandler(Document document, GeneralDatabaseViewModel generalDatabaseViewModel, bool isStartedFromTopographyTools)
	{
		this.document = document;
		this.databaseViewModel = generalDatabaseViewModel;
		this.isStartedFromTopographyTools = isStartedFromTopographyTools;
		this.connector = new DocumentConnector(document);
		this.basePoint = BasePoint.GetProjectBasePoint(document);
		// Without a project base point the elevation stays 0.0; otherwise
		// ViewTypeMaps.GetElevation supplies it.
		this.baseElevation = this.basePoint == null ? 0.0 : ViewTypeMaps.GetElevation(this.basePoint);
	}

	private Document document;

	private DocumentConnector connector;

	private List<EnvDataFromDatabase> environmentData = new List<EnvDataFromDatabase>();

	private double baseElevation = 0.0;

	private GeneralDatabaseViewModel databaseViewModel;

	private BasePoint basePoint;

	public List<XYZ> Points = new List<XYZ>();

	private bool isStartedFromTopographyTools = false;
}
