/*
 * Holds one Revit family type for the UI: its document, element id, name, a wrapper for its
 * family, a view of its parameters, the selected parameter and image parameter, and a recovery
 * storage. Each bindable setter raises PropertyChanged. One constructor reads a real FamilySymbol.
 * The other builds a placeholder that has only a name, InvalidElementId and IsPlaceholder set to
 * true, so its document and family wrapper stay null. Parameters, the selections and the recovery
 * storage are assigned from outside after construction.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    public class EnvPlantingFamilySymbol : INotifyPropertyChanged
    {
        //Настоящий (имеющий идентификатор в Revit) символ семейства растения, с которым взаимодействует плагин
        private Document document;
        private ElementId elementId;
        private string name;
        private EnvPlantingFamily plantingFamily;
        private ListCollectionView parameters;
        private EnvPlantingParameter selectedParameter;
        /// <summary>
        /// Null until it is assigned through RecoveryStorage.
        /// </summary>
        private EnvRecoveryStorage recoveryStorage = null;
        private EnvPlantingParameter selectedImageParameter;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Read-only, and only the name-only constructor sets it true, so callers can tell
        /// placeholders with no Revit element apart from real symbols.
        /// </summary>
        public bool IsPlaceholder { get => _isPlaceholder; }

        private bool _isPlaceholder = false;

        public EnvPlantingFamilySymbol(FamilySymbol revitSymbol)
        {   
            document = revitSymbol.Document;
            elementId = revitSymbol.Id;
            name = revitSymbol.Name;
            // The wrapper is built from the same symbol, so its text Id uses the family's id, not
            // this symbol's Id.
            plantingFamily = new EnvPlantingFamily(revitSymbol);
            recoveryStorage = null;
        }

        //Символ заглушка
        public EnvPlantingFamilySymbol(string name)
        {
            _isPlaceholder = true;
            // InvalidElementId marks that no Revit element stands behind the placeholder; Doc and
            // PlantingFamily remain null.
            elementId = ElementId.InvalidElementId;
            this.name = name;
        }

        public ElementId Id
        {
            get => elementId;
            set
            {
                elementId = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public EnvPlantingFamily PlantingFamily
        {
            get => plantingFamily;
            set
            {
                plantingFamily = value;
                OnPropertyChanged(nameof(PlantingFamily));
            }
        }

        /// <summary>
        /// Null until assigned from outside; neither constructor fills it.
        /// </summary>
        public ListCollectionView Parameters
        {
            get => parameters;
            set
            {
                parameters = value;
                OnPropertyChanged(nameof(Parameters));
            }
        }

        public EnvPlantingParameter SelectedParameter
        {
            get => selectedParameter;
            set
            {
                selectedParameter = value;
                OnPropertyChanged(nameof(SelectedParameter));
            }
        }

        public EnvRecoveryStorage RecoveryStorage
        {
            get => recoveryStorage;
            set
            {
                recoveryStorage = value;
                OnPropertyChanged(nameof(RecoveryStorage));
            }
        }

        public EnvPlantingParameter SelectedImageParameter
        {
            get => selectedImageParameter;
            set
            {
                selectedImageParameter = value;
                OnPropertyChanged(nameof(SelectedImageParameter));
            }
        }

        /// <summary>
        /// Unlike the other properties, Doc raises no PropertyChanged, so a binding to it will not
        /// see a new value.
        /// </summary>
        public Document Doc
        {
            get => document;
            set => document = value;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
