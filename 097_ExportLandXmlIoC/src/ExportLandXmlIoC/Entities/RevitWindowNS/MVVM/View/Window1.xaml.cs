/*
 * Closing the selection window marks the main window inactive and turns any action other than
 * Export into Cancel. It then passes the final action to the view model.
 */
namespace ExportLandXmlIoC.Entities.RevitWindowNS.MVVM.View {
	using System;
	using System.Windows;

	using ExportLandXmlIoC.Common;
	using ExportLandXmlIoC.Entities.CurrentStateNS;

	using Action = ExportLandXmlIoC.Common.Action;

	public partial class SelectionWindow : Window, IWindowCloser {
		private void Window_Closed( object sender, EventArgs e ) {
			DependencyContainer.Resolve<ICurrentState>().IsMainWindowActive = false;
			if ( DependencyContainer.Resolve<ICurrentState>().CurrentAction != Action.Export ) {
				DependencyContainer.Resolve<ICurrentState>().CurrentAction = Action.Cancel;
			}

			( this.DataContext as ExportViewModel )?.CloseWindow( DependencyContainer.Resolve<ICurrentState>().CurrentAction );
		}

		void IWindowCloser.CloseWindow() {
			this.Close();
		}
	}
}
