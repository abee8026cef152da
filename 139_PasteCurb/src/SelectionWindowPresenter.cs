/*
 * Opens the selection window without blocking, sets its view model, and places it at a point
 * supplied by WindowProvider. The Revit main window becomes its owner.
 */
using System.Windows;
using System.Windows.Interop;
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Entities.SelectionWindowNS;
using PasteCurb.Entities.SelectionWindowNS.MainWindow.View;
using PasteCurb.Entities.SelectionWindowNS.MainWindow.ViewModel;

internal sealed class SelectionWindowPresenter : ISelectionWindow
{
	public void Show(UIApplication uiApplication)
	{
		// The Esc source is reset to the user each time the window opens.
		CurrentState.EscSender = EscSender.User;
		SelectWindow selectWindow = new SelectWindow();
		MainViewModelManager.SetViewModel(selectWindow, uiApplication);
		this.SetPosition(uiApplication, selectWindow);
		this.SetOwner(uiApplication, selectWindow);
		selectWindow.Show();
	}

	private void SetPosition(UIApplication uiApplication, Window selectWindow)
	{
		System.Drawing.Point locationPoint = WindowProvider.GetLocationPoint(uiApplication);
		// Manual startup location is needed, or WPF ignores the Left and Top values.
		selectWindow.WindowStartupLocation = WindowStartupLocation.Manual;
		selectWindow.Left = locationPoint.X;
		selectWindow.Top = locationPoint.Y;
	}

	private void SetOwner(UIApplication uiApplication, SelectWindow selectWindow)
	{
		WindowInteropHelper windowInteropHelper = new WindowInteropHelper(selectWindow);
		// The owner is set through the native handle, because Revit's main window is not a WPF
		// Window.
		windowInteropHelper.Owner = uiApplication.MainWindowHandle;
	}
}
