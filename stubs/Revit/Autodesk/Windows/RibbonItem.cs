// Stand-in for the host (Autodesk.Windows): an element of a ribbon panel; it tells when a property changes.
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public class RibbonItem : INotifyPropertyChanged
    {
        // Held as object so that the type loads where WPF is missing (Mono); only a caller that uses the value needs WPF.
        private object _largeImage;
        private object _image;

        public Uri HelpSource { get; set; }

        public string Id { get; set; }

        public ImageSource Image
        {
            get => (ImageSource)_image;
            set => _image = value;
        }

        public bool IsEnabled { get; set; } = true;

        public bool IsVisible { get; set; } = true;

        public ImageSource LargeImage
        {
            get => (ImageSource)_largeImage;
            set => _largeImage = value;
        }

        public string Name { get; set; }

        /// <summary>Stand-in only: tells the listeners that a property changed, as the host's items do.</summary>
        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShowText { get; set; } = true;

        public RibbonItemSize Size { get; set; } = RibbonItemSize.Standard;

        public string Text { get; set; }

        public object ToolTip { get; set; }
    }
}
