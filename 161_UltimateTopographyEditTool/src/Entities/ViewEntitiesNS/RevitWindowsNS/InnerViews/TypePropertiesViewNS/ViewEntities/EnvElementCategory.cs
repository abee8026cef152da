/*
 * Pairs a Revit ElementId with a display name for WPF data binding. Setting either property raises
 * PropertyChanged with that property's name, without comparing the old and new values.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ViewEntities
{
    public class EnvElementCategory : INotifyPropertyChanged
    {
        private ElementId id;
        private string name;

        /// <summary>
        /// Id and Name are set separately, and changing one does not update the other.
        /// </summary>
        public ElementId Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The parameter shadows the name field, so name here is the property name from
        /// CallerMemberName, such as "Id" or "Name".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
