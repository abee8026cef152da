using System;
using System.Windows;
using PasteCurb.Entities.CurbCreationWindowNS.ViewModel;
using PasteCurb.Common.WpfItems;
using Autodesk.Revit.UI;
using PasteCurb.IoC;
using PasteCurb.Common.MultilangManagerNS;

namespace PasteCurb.Entities.CurbCreationWindowNS.View
{
    /// <summary>
    /// Логика взаимодействия для SelectProfileView.xaml
    /// </summary>
    public partial class SelectProfileView : Window, ICloseable
    {
        public SelectProfileView()
        {
            // The container must be able to resolve the localization service before the window is
            // constructed, because the icon is set before InitializeComponent.
            ILocalizationService localizationService = IoCContainer.MainResolve<ILocalizationService>();
            Icon = localizationService.GetIcon();
            InitializeComponent();
        }

        /// <summary>
        /// Освобождает элемент предпросмотра при закрытии окна.
        /// </summary>
        private void SelectProfileView_Closed(object sender, EventArgs e)
        {
            // Only a CurbCreationViewModel owns a preview control and family document that must be
            // released. Any other DataContext is left alone.
            if (!(DataContext is CurbCreationViewModel viewModel)) return;

            viewModel.SelectedItem = null;
        }
    }
}
