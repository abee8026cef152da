/*
 * Wraps Revit family types for WPF binding. EnvPlantingFamilySymbol takes a FamilySymbol, keeps
 * its document, element id and name, and builds an EnvPlantingFamily from the same symbol. That
 * family object holds the family name, a composed id string and a 50 by 50 preview image.
 * Parameter views, selected parameters and recovery storage start null and are filled in later
 * through setters. Every setter except Doc raises PropertyChanged with the property's name.
 */
using Autodesk.Revit.DB;
using ImportList.UI.Converters;
using System.ComponentModel;
using System.Security.Policy;
using System.Windows.Media;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvPlantingFamily : INotifyPropertyChanged
    {
        public EnvPlantingFamily(FamilySymbol revitSymbol)
        {
            _name = revitSymbol.FamilyName;
            // Joins the family name and the family's element id; for example, name "Oak" with id
            // 123 gives "Oak -123". Only family data is used, so two symbols of the same family
            // get the same Id.
            _id = $"{_name} -{ revitSymbol.Family.Id}";
            // The preview is requested at 50 by 50 pixels and passed through CommonConverters to
            // become a WPF ImageSource.
            System.Drawing.Size size = new System.Drawing.Size(50, 50);
            _image = CommonConverters.ImageConverterFromResource(revitSymbol.GetPreviewImage(size));

        }
        public event PropertyChangedEventHandler PropertyChanged;
        private string _id;
        private string _name;
        private ImageSource _image;
        public string Id { get => _id; set { _id = value; NotifyPropertyChanges("Id"); } }
        public string Name { get => _name; set { _name = value; NotifyPropertyChanges("Name"); } }
        public ImageSource Image { get => _image; set { _image = value; NotifyPropertyChanges("Image"); } }



        private void NotifyPropertyChanges(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class EnvPlantingFamilySymbol : INotifyPropertyChanged
    {
        private Document _doc;
        private ElementId _id;
        private string _name;
        private EnvPlantingFamily _plantingFamily;
        private System.Windows.Data.ListCollectionView _parameters;
        private EnvPlantingParameter _selectedParameter;
        private EnvRecoveryStorage _recoveryStorage;
        private EnvPlantingParameter _selectedImageParameter;


        /// <summary>
        /// Reads the document, id and name from the symbol and builds the family wrapper from the
        /// same symbol. Parameters and both selected parameters stay null until a caller sets them.
        /// </summary>
        public EnvPlantingFamilySymbol(FamilySymbol revitSymbol)
        {
            _doc = revitSymbol.Document;
            _id = revitSymbol.Id;
            _name = revitSymbol.Name;
            _plantingFamily = new EnvPlantingFamily(revitSymbol);
            _recoveryStorage = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ElementId Id { get => _id; set { _id = value; NotifyPropertyChanged("Id"); } }
        public string Name { get => _name; set { _name = value; NotifyPropertyChanged("Name"); } }
        public EnvPlantingFamily PlantingFamily { get => _plantingFamily; set { _plantingFamily = value; NotifyPropertyChanged("PlantingFamily"); } }
        public System.Windows.Data.ListCollectionView Parameters { get => _parameters; set { _parameters = value; NotifyPropertyChanged("Parameters"); } }
        public EnvPlantingParameter SelectedParameter { get => _selectedParameter; set { _selectedParameter = value; NotifyPropertyChanged("SelectedParameter"); } }
        public EnvRecoveryStorage RecoveryStorage { get => _recoveryStorage; set { _recoveryStorage = value; NotifyPropertyChanged("RecoveryStorage"); } }

        public EnvPlantingParameter SelectedImageParameter { get => _selectedImageParameter; set { _selectedImageParameter = value; NotifyPropertyChanged("SelectedImageParameter"); } }
        /// <summary>
        /// Unlike the other properties, Doc raises no PropertyChanged when it is replaced.
        /// </summary>
        public Document Doc { get => _doc; set => _doc = value; }

        private void NotifyPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
