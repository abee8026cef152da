/*
 * Shows the station interval dialog modally for one roadway link element and, only when the user
 * confirms, writes the chosen start and end stations back to that element through
 * ResetStaInterval.
 */
using System.Windows;
using System.Windows.Interop;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.SetStationIntervalViewNS.MVVM.View;
using InsertCivilData.Entities.Views.SetStationIntervalViewNS.MVVM.ViewModel;

namespace InsertCivilData.Entities.Views.SetStationIntervalViewNS
{
    internal class StationIntervalView : IStationIntervalView
    {
        public StationIntervalView()
        {

        }
        public void Show(RoadwayLinkElement linkElement, nint ownerHandler)
        {
            var viewModel = new StationIntervalViewModel(linkElement);
            var view = new StationIntervalWindow { DataContext = viewModel };
            // Centring on the owner and setting the owner handle both happen before ShowDialog,
            // because WPF reads the startup location when the window opens.
            SetStartUpLocation(view);
            SetFather(view, ownerHandler);
            view.ShowDialog();
            if (!viewModel.IsSucceed())
            {
                return;
            }

            SetNewStartAnnEndStationsSta(linkElement, viewModel);
        }

        private void SetStartUpLocation(Window view)
        {
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void SetFather(Window window, nint intPtr)
        {
            // Only the side effect matters: setting Owner on the helper attaches the native owner
            // window to this WPF window, and the helper object itself is discarded.
            var eWindowInteropHelper = new WindowInteropHelper(window) { Owner = intPtr };
        }
        /// <summary>
        /// Устанавливает новые значения для начала и конца станций
        /// </summary>
        private void SetNewStartAnnEndStationsSta(RoadwayLinkElement linkElement, StationIntervalViewModel viewModel)
        {
            linkElement.ResetStaInterval(viewModel.Start, viewModel.End);
        }
    }
}
