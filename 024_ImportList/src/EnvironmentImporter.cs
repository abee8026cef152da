/*
 * Holds the state for importing environment data into a Revit document: the document, its database
 * view model, a DocumentConnector for it, an EnvDataFromDatabase list that starts empty, a family
 * symbol, three fixed text names and the project base point. The base elevation is resolved once,
 * in the constructor.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.DataBaseView.ViewModels;

internal sealed class EnvironmentImporter
{
	public EnvironmentImporter(Document document, GeneralDatabaseViewModel generalDatabaseViewModel)
	{
		this.document = document;
		this.databaseViewModel = generalDatabaseViewModel;
		this.connector = new DocumentConnector(document);
		this.basePoint = BasePoint.GetProjectBasePoint(document);
		// Without a project base point the elevation stays 0.0; otherwise
		// ViewTypeMaps.GetElevation derives it from that point.
		this.baseElevation = this.basePoint == null ? 0.0 : ViewTypeMaps.GetElevation(this.basePoint);
	}

	private Document document;

	private DocumentConnector connector;

	private List<EnvDataFromDatabase> environmentData = new List<EnvDataFromDatabase>();

	private double baseElevation = 0.0;

	private GeneralDatabaseViewModel databaseViewModel;

	private string soilLayerName = "لایه خاک";

	private string rockyHaulingCostName = "هزینه حمل خاک آزاد اضافه بر 2 کیلومتر سنگلاخ";

	private string clayHaulingCostName = "هزینه حمل خاک آزاد اضافه بر 2 کیلومتر رسی";

	private FamilySymbol familySymbol;

	private BasePoint basePoint;
}
