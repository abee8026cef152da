/*
 * Opens the station-interval dialog modally over a native owner window for a roadway link element
 * and, only if the user confirms, writes the chosen Start and End back to the element through
 * ResetStaInterval. The view model is created per call and read after ShowDialog returns.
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

        /// <summary>
        /// The owner handle is set before ShowDialog so CenterOwner can position the window over
        /// that native window.
        /// </summary>
        public void Show(RoadwayLinkElement linkElement, nint ownerHandler)
        {
            var viewModel = new StationIntervalViewModel(linkElement);
            var window = new StationIntervalWindow()
            {
                DataContext = viewModel,
            };
            SetStartUpLocation(window);
            SetFather(window, ownerHandler);

            window.ShowDialog();

            // Cancel or closing the window leaves the element unchanged.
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
            new WindowInteropHelper(window).Owner = intPtr;
        }

        private void SetNewStartAnnEndStationsSta(RoadwayLinkElement linkElement, StationIntervalViewModel viewModel)
        {
            linkElement.ResetStaInterval(viewModel.Start, viewModel.End);
        }
    }
}
