/*
 * Holds a symbol id for preview and a path to a family file in a temporary location. Each set
 * raises PropertyChanged so that bound views refresh.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvRecoveryStorage : INotifyPropertyChanged
    {
        /// <summary>
        /// Both values start null. The setters run and raise their events, but nothing can be
        /// subscribed yet.
        /// </summary>
        public EnvRecoveryStorage()
        {
            SymbolIdForPreview = null;
            PathForFamilyInTemp = null;
        }

        public EnvRecoveryStorage(ElementId recoverySymbolId, string pathInTemp)
        {
            SymbolIdForPreview = recoverySymbolId;
            PathForFamilyInTemp = pathInTemp;
        }

        public ElementId SymbolIdForPreview
        {
            get => symbolIdForPreview; 
            set { symbolIdForPreview = value; OnPropertyChanged("SymbolIdForPreview"); }
        }

        public string PathForFamilyInTemp 
        { 
            get => pathForFamilyInTemp; 
            set { pathForFamilyInTemp = value; OnPropertyChanged("PathForFamilyInTemp"); } 
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        private ElementId symbolIdForPreview;
        private string pathForFamilyInTemp;
    }
}
