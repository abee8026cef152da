/*
 * Holds one cached preview: the four key fields that EnvCachedPreviewCollection matches on, the
 * FilePathInTemp string and the preview image shown in the view. Only PreviewImage raises
 * PropertyChanged, so bindings refresh when the image arrives. Changes to the keys or the path are
 * not announced.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System.ComponentModel;
using System.Windows.Media;


namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    public class EnvCachedPreviewItem : INotifyPropertyChanged
    {
        public EnvCachedPreviewItem()
        {
           
        }

        public event PropertyChangedEventHandler PropertyChanged;

      

        private string _familyName;

        private Autodesk.Revit.DB.ViewType _viewType;

        private string _familyTypeName;

        private Autodesk.Revit.DB.ViewDetailLevel _viewDetailLevel;
        
        private string _filePathInTemp;

        private ImageSource _previewImage;

        public ViewType ViewType
        {
            get { return _viewType; }
            set { _viewType = value; }
        }

        public string FamilyTypeName
        {
            get { return _familyTypeName; }
            set
            {
                _familyTypeName = value;
            }
        }

        public ViewDetailLevel ViewDetailLevel
        {
            get { return _viewDetailLevel; }
            set
            {
                _viewDetailLevel = value;
            }
        }

        public string FilePathInTemp
        {
            get { return _filePathInTemp; }
            set
            {
                _filePathInTemp = value;
            }
        }

        public ImageSource PreviewImage
        {
            get { return _previewImage; }
            // Setting the image raises PropertyChanged, so an image control bound to it updates
            // once the preview is filled in.
            set { _previewImage = value; OnPropertyChanged("PreviewImage"); }
        }


        /// <summary>
        /// FamilyName is one of the lookup keys; changing it after the item is cached makes
        /// GetOrCreatePreviewItem match the item under the new name.
        /// </summary>
        public string FamilyName
        {
            get { return _familyName; }
            set { _familyName = value; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
