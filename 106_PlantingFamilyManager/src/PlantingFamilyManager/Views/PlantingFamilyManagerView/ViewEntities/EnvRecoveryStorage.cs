/*
 * Holds an element id and a file path string as one bindable object; setting either property
 * stores the value and then raises PropertyChanged with that property's name, so a bound view
 * rereads it.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// 恢复环境使用的数据对象
    /// </summary>
    public class EnvRecoveryStorage : INotifyPropertyChanged
    {
        private ElementId symbolIdForPreview;

        public ElementId SymbolIdForPreview
        {
            get { return symbolIdForPreview; }
            set 
            {
                symbolIdForPreview = value;
                // The event is raised even when the new value equals the old one, since the setter
                // makes no comparison.
                RaisePropertyChanged(nameof(SymbolIdForPreview));
            }
        }

        private string pathForFamilyInTemp;

        public string PathForFamilyInTemp
        {
            get { return pathForFamilyInTemp; }
            set 
            {
                pathForFamilyInTemp = value;
                RaisePropertyChanged(nameof(PathForFamilyInTemp));
            }
        }

        public EnvRecoveryStorage()
        {
            // Both values start null, so readers must allow for a missing id and path.
            this.symbolIdForPreview = null;
            this.pathForFamilyInTemp = null;
        }

        public EnvRecoveryStorage(ElementId recoverySymbolId, string pathInTemp)
        {
            // Fields are written directly, so construction raises no notifications.
            this.symbolIdForPreview = recoverySymbolId;
            this.pathForFamilyInTemp = pathInTemp;
        }

        #region 属性通知相关


        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
