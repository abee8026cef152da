/*
 * Bindable holder for a family type's Id and Name that raises PropertyChanged on every set, even
 * when the value is unchanged.
 */
using System.ComponentModel;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews.ViewEntities
{
    public class EnvFamilyType : INotifyPropertyChanged
    {
        #region properties
        private string _id;
        private string _name;

        /// <summary>
        /// GetTypes in FamilyGraphicSelectorViewModel fills only Name, so Id stays null for those
        /// items.
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged(nameof(Id)); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }
        #endregion properties

        #region Event handler
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Event handler
    }
}
