using Autodesk.Revit.DB;
using System.ComponentModel;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// Воплощает в себе резервное хранилище состояния среды: ID типоразмера посадки для предметного просмотра
    /// и путь к сгенерированному семейству во временной папке.
    /// </summary>
    public class EnvRecoveryStorage : INotifyPropertyChanged
    {
        /// <summary>
        /// Both fields stay null until set through a constructor or property; no other defaults are
        /// applied.
        /// </summary>
        ElementId symbolIdForPreview;
        string pathForFamilyInTemp;

        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        public EnvRecoveryStorage()
        {
            symbolIdForPreview = null;
            pathForFamilyInTemp = null;
        }


        /// <summary>
        /// This constructor assigns the fields directly, so it raises no PropertyChanged events.
        /// </summary>
        public EnvRecoveryStorage(ElementId recoverySymbolId, string pathInTemp)
        {
            symbolIdForPreview = recoverySymbolId;
            pathForFamilyInTemp = pathInTemp;
        }


        /// <summary>
        /// Типоразмер посадки, выбранный для предметного просмотра.
        /// </summary>
        public ElementId SymbolIdForPreview
        {
            get { return symbolIdForPreview; }
            set
            {
                // Each property setter always raises PropertyChanged, even when the new value
                // equals the old one.
                symbolIdForPreview = value;
                OnPropertyChanged(nameof(SymbolIdForPreview));
            }
        }

        /// <summary>
        /// Путь к сгенерированному семейству посадки во временной папке.
        /// </summary>
        public string PathForFamilyInTemp
        {
            get { return pathForFamilyInTemp; }
            set
            {
                pathForFamilyInTemp = value;
                OnPropertyChanged(nameof(PathForFamilyInTemp));
            }
        }


        /// <summary>
        /// Событие, возникающее при изменении свойств объекта.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips notification when nothing has subscribed yet.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
