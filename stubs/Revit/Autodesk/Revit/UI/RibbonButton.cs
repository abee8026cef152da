// Stand-in for the host (Revit API): a ribbon button with its images.
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonButton : RibbonItem
    {
        // Held as object so that the type loads where WPF is missing (Mono); only a caller that uses the value needs WPF.
        private object _largeImage;
        private object _image;

        protected RibbonButton(RibbonItemData data) : base(data)
        {
            _image = data._image;
            _largeImage = data._largeImage;
        }

        public ImageSource Image
        {
            get => (ImageSource)_image;
            set => _image = value;
        }

        public ImageSource LargeImage
        {
            get => (ImageSource)_largeImage;
            set => _largeImage = value;
        }
    }
}
