/*
 * Wraps one Revit image type as a bindable view item. The ImageType constructor reads the image
 * type's id, converted preview, path, name and path type. The parameterless constructor, also
 * reached through GetEmpty, leaves every field at its default, which stands for a parameter with
 * no image. EnvImageParameter holds one of these and copies it through Clone. Only Name, Path and
 * ImageSource raise PropertyChanged; RelativePath and ImageTypeId change silently.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Views.Converters;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    public class EnvAssociatedImage : INotifyPropertyChanged
    {
        public EnvAssociatedImage()
        {
            _imageSource = null;
        }

        /// <summary>
        /// Reads id, preview, path and name from the image type; only a relative path type sets
        /// RelativePath to true.
        /// </summary>
        /// <summary>The image of a parameter that holds none (no image type).</summary>
        public static EnvAssociatedImage GetEmpty() => new EnvAssociatedImage();

        public EnvAssociatedImage(ImageType imageTypeValue)
        {
            _imageTypeId = imageTypeValue.Id;
            // The image type's bitmap is turned into an ImageSource by the
            // ImageConverterFromResource extension before it is stored.
            _imageSource = imageTypeValue.GetImage().ImageConverterFromResource();
            _path = imageTypeValue.Path;
            _name = imageTypeValue.Name;
            // Any path type other than PathType.Relative, such as an absolute path, leaves
            // RelativePath false.
            _relativePath = imageTypeValue.PathType.Equals(PathType.Relative);
        }

        private string _path;
        private string _name;
        private ImageSource _imageSource;
        private bool _relativePath = false;
        private ElementId _imageTypeId;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; OnPropertyChanged("Path"); }
        }

        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; OnPropertyChanged("ImageSource"); }
        }

        public bool RelativePath
        {
            get { return _relativePath; }
            set
            {
                _relativePath = value;
            }
        }

        public ElementId ImageTypeId
        {
            get { return _imageTypeId; }
            set
            {
                _imageTypeId = value;
            }
        }

        /// <summary>
        /// Copies the values through the property setters into a fresh empty instance. The clone's
        /// PropertyChanged has no subscribers yet, so those notifications go nowhere. The clone
        /// refers to the same ImageSource and ElementId objects as the source.
        /// </summary>
        public EnvAssociatedImage Clone()
        {
            EnvAssociatedImage clone = new EnvAssociatedImage();

            clone.Name = this.Name;
            clone.Path = this.Path;
            clone.ImageTypeId = this.ImageTypeId;
            clone.ImageSource = this.ImageSource;
            clone.RelativePath = this.RelativePath;

            return clone;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
