using System.Diagnostics.CodeAnalysis;
using System.Windows;

using PasteCurb.Common.WpfItems;
using PasteCurb.IoC;
using PasteCurb.Resources;

namespace PasteCurb.Entities.CurbCreationWindowNS.View
{
    [SuppressMessage("Style", "IDE0060:Unbenutzten Parameter entfernen.", Justification = "<Pending>")]
    public partial class SelectProfileView : ICloseable
    {
        public SelectProfileView()
        {
            Icon = IoCContainer.MainResolve<IImageProvider>().EmbeddedImageToImageSource(AssemblyResources.PasteCurbIcon);

            InitializeComponent();
        }

        /// <summary>
        /// The preview control is disposed and its family document closed when the window closes;
        /// without this they would outlive the window.
        /// </summary>
        private void OnWindowClosed(object sender, System.EventArgs e)
        {
            if (DataContext is not RailingTypeViewModel viewModel)
            {
                return;
            }

            viewModel.SelectedItem = null;
        }
    }
}
