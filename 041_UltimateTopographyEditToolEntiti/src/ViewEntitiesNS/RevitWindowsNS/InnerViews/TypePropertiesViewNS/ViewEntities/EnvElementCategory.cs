/*
 * Pairs a Revit element id with a display name for binding. Each setter raises PropertyChanged
 * under its own property name, even when the new value equals the old one.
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

        public event PropertyChangedEventHandler PropertyChanged;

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

        /// <summary>
        /// This parameter hides the name field inside this method. CallerMemberName fills it with
        /// "Id" or "Name" when a setter calls without an argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
