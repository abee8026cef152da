/*
 * Revit command that opens the modeless measuring window, available only in 3D views. It wires a
 * view model to an external event so that the window can request model changes.
 */
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DistanceBetweenPoints.Common;
using DistanceBetweenPoints.Common.LocationProviderNS;
using DistanceBetweenPoints.Model;
using LicenseManager;

namespace DistanceBetweenPoints;

/// <summary>
/// The command opens no transaction itself; model changes go through the external event handler.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class Command : IExternalCommand, IExternalCommandAvailability
{
	public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
	{
		// Returns false when no document is open or it has no active graphical view.
		if (applicationData.ActiveUIDocument?.ActiveGraphicalView == null)
		{
			return false;
		}
		return applicationData.ActiveUIDocument.ActiveGraphicalView is Autodesk.Revit.DB.View3D;
	}

	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, Assembly.GetExecutingAssembly().Location);
		UIApplication application = commandData.Application;
		UIDocument activeUIDocument = application.ActiveUIDocument;
		RequestHandler requestHandler = new RequestHandler();
		// A modeless window cannot change the model directly, so its requests are raised through
		// this event and run by RequestHandler.
		ExternalEvent handler = ExternalEvent.Create(requestHandler);
		StartWindow startWindow = new StartWindow();
		startWindow.DataContext = new ViewModel(activeUIDocument, handler, requestHandler, startWindow);
		SetPosition(application, startWindow);
		// Making Revit's main window the owner keeps the tool window above Revit.
		new System.Windows.Interop.WindowInteropHelper(startWindow).Owner = application.MainWindowHandle;
		startWindow.Show();
		return Result.Succeeded;
	}

	private void SetPosition(UIApplication uiapp, StartWindow myWindow)
	{
		System.Drawing.Point locationPoint = LocationProvider.GetLocationPoint(uiapp);
		myWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
		myWindow.Left = locationPoint.X;
		myWindow.Top = locationPoint.Y;
	}
}
