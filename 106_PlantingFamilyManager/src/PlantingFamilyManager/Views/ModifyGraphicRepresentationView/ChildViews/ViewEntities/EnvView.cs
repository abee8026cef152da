using Autodesk.Revit.DB;
using System.ComponentModel;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews.ViewEntities
{
    /// <summary>
    /// Bindable pair of a Revit view's ElementId and name, as built by GetGraphicRepresentations.
    /// </summary>
    public class EnvView : INotifyPropertyChanged
    {
        #region properties
        private ElementId _id;
        private string _name;

        public ElementId Id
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
        
        /// <summary>
        /// Method to trigger the PropertyChanged Event.
        /// </summary>
        /// <param name="propertyName">Pass a string which will be assigned to the arguments of the Event.</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Event handler
    }
}
