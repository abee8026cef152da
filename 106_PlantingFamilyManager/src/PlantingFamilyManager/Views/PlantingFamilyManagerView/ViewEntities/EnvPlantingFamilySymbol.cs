/*
 * Represents one Revit family type as a bindable object, or a placeholder that has only a name.
 * The FamilySymbol constructor copies the document, id and name and builds the owning
 * EnvPlantingFamily. The string constructor sets only the name and an invalid id. Setters raise
 * PropertyChanged with the property name, except Doc, which changes silently.
 */
using System.ComponentModel;
using System.Windows.Data;
using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// Repräsentiert einen Revit-Pflanzen-FamilySymbol
    /// </summary>
    public class EnvPlantingFamilySymbol : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed at construction and true only via the string constructor, since there is no
        /// setter.
        /// </summary>
        private bool _isPlaceholder = false;
        private Document doc;
        private ElementId id;
        private string name;
        private EnvPlantingFamily plantingFamily;
        private ListCollectionView parameters;
        private EnvPlantingParameter selectedParameter;
        private EnvRecoveryStorage recoveryStorage;
        private EnvPlantingParameter selectedImageParameter;

        /// <summary>
        /// 用于填充当前分组里空的位置，其Name等于分组名，IsPlaceholder为true
        /// </summary>
        /// <param name="name"></param>
        public EnvPlantingFamilySymbol(string name)
        {
            // A placeholder has no document, family, parameters or recovery storage, so code
            // reading those members should check IsPlaceholder first.
            _isPlaceholder = true;
            // InvalidElementId marks that no Revit element stands behind this entry.
            id = ElementId.InvalidElementId;
            this.name = name;
        }

        /// <summary>
        /// 新建立一个EnvPlantingFamilySymbol实体
        /// </summary>
        /// <param name="revitSymbol"></param>
        public EnvPlantingFamilySymbol(FamilySymbol revitSymbol)
        {
            doc = revitSymbol.Document;
            id = revitSymbol.Id;
            name = revitSymbol.Name;
            // A new EnvPlantingFamily is built per symbol, so two types of one family hold
            // separate family objects with equal Id strings.
            plantingFamily = new EnvPlantingFamily(revitSymbol);
            // Recovery storage starts empty and can be assigned through the RecoveryStorage
            // property.
            recoveryStorage = null;
        }

        #region INotifyPropertyChanged 
        /// <summary>
        /// Sich änderne Werte der Properties an die UI melden
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public bool IsPlaceholder => _isPlaceholder;
        public ElementId Id
        {
            get => id;
            set { id = value; OnPropertyChanged("Id"); }
        }
        public string Name
        {
            get => name;
            set { name = value; OnPropertyChanged("Name"); }
        }
        public EnvPlantingFamily PlantingFamily
        {
            get { return plantingFamily; }
            set { plantingFamily = value; OnPropertyChanged("PlantingFamily"); }
        }
        public ListCollectionView Parameters
        {
            get => parameters;
            set { parameters = value; OnPropertyChanged("Parameters"); }
        }
        public EnvPlantingParameter SelectedParameter
        {
            get => selectedParameter;
            set { selectedParameter = value; OnPropertyChanged("SelectedParameter"); }
        }

        /// <summary>
        /// RecoveryStorage
        /// </summary>
        public EnvRecoveryStorage RecoveryStorage
        {
            get => recoveryStorage;
            set { recoveryStorage = value; OnPropertyChanged("RecoveryStorage"); }
        }
        public EnvPlantingParameter SelectedImageParameter
        {
            get => selectedImageParameter;
            set { selectedImageParameter = value; OnPropertyChanged("SelectedImageParameter"); }
        }
        public Document Doc
        {
            get => doc;
            // Unlike the other setters, this one raises no PropertyChanged, so bindings to Doc do
            // not see a change.
            set => doc = value;
        }
    }
}
