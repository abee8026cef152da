/*
 * Generic bindable pair of a text shown to the user and a value of type T that goes with it; each
 * setter raises PropertyChanged for its own property.
 */
using System.ComponentModel;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups
{
    /// <summary>
    /// 用于将一个显示名和一个关系名组成一组配套的显示内容
    /// 支持环境恢复
    /// </summary>
    public class DisplayItem<T> : INotifyPropertyChanged
    {
        private string displayName;

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// T has no constraint, so RealName is null for a reference type, or the type's default for
        /// a value type, until it is set.
        /// </summary>
        private T realName;

        public T RealName
        {
            get { return realName; }
            set
            {
                realName = value;
                RaisePropertyChanged(nameof(RealName));
            }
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
