/*
 * Modal window for a FamilyGraphicSelectorViewModel. The view model must be supplied before the
 * window shows; OK marks the model succeeded before closing, and closing the window by any route
 * closes the model's family document without saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MultiLan;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews
{
    public partial class FamilyGraphicSelector
    {
        private FamilyGraphicSelectorViewModel viewModel = null;

        public FamilyGraphicSelector()
        {
            InitializeComponent();

            this.Icon = ResourceConfigurator.Icon;
        }

        public void ShowDialog(FamilyGraphicSelectorViewModel familyGraphicSelectorViewModel)
        {
            // Must be assigned before showing, since Window_Closed dereferences it.
            this.viewModel = familyGraphicSelectorViewModel;

            this.DataContext = viewModel;

            ShowDialog();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            viewModel.IsSucceed = true;
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Close(false) discards unsaved changes; any exception is swallowed so closing the
                // window always completes.
                viewModel.FamilyDocument.Close(false);
            }
            catch (Exception)
            {
            }
        }
    }
}
