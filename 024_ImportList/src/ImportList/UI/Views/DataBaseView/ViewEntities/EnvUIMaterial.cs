/*
 * Holds a Revit element id and a name for binding in the UI, and raises PropertyChanged whenever
 * either property is set through its setter. Clone makes a new instance carrying the same id and
 * name.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvUIMaterial : INotifyPropertyChanged
    {

        #region Fields

        private string _name;

        private ElementId _id;

        #endregion

        #region Constructor

        public EnvUIMaterial()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Assigns the backing fields directly, so no PropertyChanged event fires on the new
        /// instance while it is built.
        /// </summary>
        public EnvUIMaterial Clone()
        {
            var result = new EnvUIMaterial
            {
                _id = this.Id,
                _name = this.Name,
            };

            return result;

        }


        #endregion



        #region Properties


        public ElementId Id
        {
            get => _id;
            // The event is raised on every assignment, even when the new value equals the old one.
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        #endregion






        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

       
    }
}
