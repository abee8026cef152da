/*
 * Dialog window for creating family thumbnails. It sets a translated title and an icon, and its OK
 * and Cancel buttons set DialogResult to true or false before closing.
 */
using MultiLan;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace FamilyThumbnail.UI.ImageCreation.View
{
    /// <summary>
    /// Логика взаимодействия для ImageCreationView.xaml
    /// </summary>
    public partial class ImageCreationView
    {
        public ImageCreationView()
        {
            InitializeComponent();
            Title = TranslationHelper.Translate("Thumbnails for families");
            ValidateView();
        }

        /// <summary>
        /// Uses the configured icon and falls back to window_icon.png packed in the executing
        /// assembly. Any load error is ignored, leaving the window without an icon.
        /// </summary>
        private void ValidateView()
        {
            Icon = ResourceConfigurator.Icon;

            if (Icon == null)
            {
                try
                {
                    var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri(@"pack://application:,,,/" + assemblyName + @";component/Icons/window_icon.png"));
                }
                catch
                {
                    // ignored
                }
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
