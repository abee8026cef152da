/*
 * Wraps a Revit ImageType as a bindable item exposing its name, path, preview image, path kind and
 * element id. The ImageType constructor reads these values once, at construction. Name, Path and
 * ImageSource raise PropertyChanged when set, while RelativePath and ImageTypeId are plain stored
 * values that raise nothing. Clone builds a fresh instance and fills it through the property
 * setters.
 */
using Autodesk.Revit.DB;
using ImportList.UI.Converters;
using System.ComponentModel;
using System.Windows.Media;
namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvAssociatedImage : INotifyPropertyChanged
    {
        private string _ImagePath;
        private string _ImageName;
        private ImageSource _ImageSource;
        private ElementId _AssociatedImageId;
        private bool _RelativePath = false;
        /// <summary>
        /// Leaves every field at its default, with RelativePath false and no image; Clone fills the
        /// fields in afterwards.
        /// </summary>
        public EnvAssociatedImage()
        {
            _ImageSource = null;
        }
        /// <summary>
        /// ImageSource comes from passing the ImageType's image to
        /// CommonConverters.ImageConverterFromResource. RelativePath is true only when PathType
        /// equals PathType.Relative, and false for any other path type.
        /// </summary>
        public EnvAssociatedImage(ImageType imageTypeValue)
        {
            _AssociatedImageId = imageTypeValue.Id;
            _ImageSource = CommonConverters.ImageConverterFromResource(imageTypeValue.GetImage());
            _ImagePath = imageTypeValue.Path;
            _ImageName = imageTypeValue.Name;
            _RelativePath = imageTypeValue.PathType.Equals(PathType.Relative);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public string Name
        {
            get => _ImageName;
            set
            {
                _ImageName = value;
                OnPropertyChanged(StringTable.fg(-790619903));
            }
        }
        public string Path
        {
            get => _ImagePath;
            set
            {
                _ImagePath = value;
                OnPropertyChanged(StringTable.fg(-790620874));
            }
        }
        public ImageSource ImageSource
        {
            get => _ImageSource;
            set
            {
                _ImageSource = value;
                OnPropertyChanged(StringTable.fg(-790620867));
            }
        }
        public bool RelativePath
        {
            get => _RelativePath;
            set => _RelativePath = value;
        }
        public ElementId ImageTypeId
        {
            get => _AssociatedImageId;
            set => _AssociatedImageId = value;
        }
        /// <summary>
        /// The clone receives the same ImageSource and ElementId references, not copies of them;
        /// its setters do raise notices, but nothing has subscribed to the new object yet.
        /// </summary>
        public EnvAssociatedImage Clone() =>
            new EnvAssociatedImage() { Name = Name, Path = Path, ImageTypeId = ImageTypeId, ImageSource = ImageSource, RelativePath = RelativePath};
        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when no handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
                propertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
