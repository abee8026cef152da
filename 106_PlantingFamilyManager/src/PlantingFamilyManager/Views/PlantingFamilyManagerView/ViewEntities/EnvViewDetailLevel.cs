/*
 * Pairs one of Revit's view detail levels with a display name and a WPF DataTemplate for its
 * picture, so a list in the interface can show and bind to them. Each setter stores its value and
 * raises PropertyChanged; Clone builds a new instance holding the same three values.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Windows;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// 转译自Revit的视图详细程度到界面使用的数据结构
    /// </summary>
    public class EnvViewDetailLevel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds default(ViewDetailLevel) until SystemName is assigned.
        /// </summary>
        private ViewDetailLevel systemName;

        public ViewDetailLevel SystemName
        {
            get { return systemName; }
            set 
            {
                systemName = value;
                RaisePropertyChanged(nameof(SystemName));
            }
        }

        private string uiName;

        public string UIName
        {
            get { return uiName; }
            set 
            {
                uiName = value;
                RaisePropertyChanged(nameof(UIName));
            }
        }

        private DataTemplate styleImage;

        public DataTemplate StyleImage
        {
            get { return styleImage; }
            set 
            {
                styleImage = value;
                RaisePropertyChanged((nameof(StyleImage)));
            }
        }

        public EnvViewDetailLevel Clone()
        {
            // The initializer goes through the setters, which raise events on an object nobody
            // listens to yet; the DataTemplate reference is shared with the source, not
            // duplicated.
            EnvViewDetailLevel envViewDetailLevel = new EnvViewDetailLevel
            {
                SystemName = SystemName,
                UIName = UIName,
                StyleImage = StyleImage
            };
            return envViewDetailLevel;
        }

        #region 属性通知

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion
    }
}
