/*
 * Code-behind for the railing dialog. It sets a translated title and an icon, and implements
 * ICloseable so the view model's commands can close it. Whenever either offset box loses focus, it
 * asks the view model to reset both offsets.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

using MultiLan;

using PasteRailing.InterfaceWindow.VM;


namespace PasteRailing.InterfaceWindow.View
{
    public partial class RailingWindow : Window, ICloseable
    {
        public RailingWindow()
        {
            InitializeComponent();
            Title = TranslationLoader.Translate("Débord du perré");
            SetIcon();
        }

        /// <summary>
        /// Uses the shared ResourceConfigurator icon when one exists, otherwise loads the .ico
        /// embedded in this assembly through a pack URI. Any failure while loading is swallowed and
        /// the window is left without an icon.
        /// </summary>
        private void SetIcon()
        {
            Icon = ResourceConfigurator.Icon;
            if(Icon == null)
            {
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Icon/hiddenLineViewsType.ico"));
                }
                catch{}
            }
        }

        /// <summary>
        /// Either box losing focus resets both offsets. Nothing happens while DataContext is not a
        /// ViewModel.
        /// </summary>
        private void TextBox_OffsetPath_LostFocus(object sender, RoutedEventArgs e)
        {
            ViewModel viewModel = this.DataContext as ViewModel;
            if (viewModel is null) return;
            viewModel.ResetValues();
        }

        private void TextBox_OffsetEnd_LostFocus(object sender, RoutedEventArgs e)
        {
            ViewModel viewModel = this.DataContext as ViewModel;
            if (viewModel is null) return;
            viewModel.ResetValues();
        }
    }
}
