using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ViewEntities
{
    /// <summary>
    /// A phase offered in the properties window: its id, name and sequence (OrderIndex; the lists sort by it).
    /// </summary>
    public class EnvPhase : INotifyPropertyChanged
    {
        private ElementId id;
        private string name;
        private int orderIndex;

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

        public int OrderIndex
        {
            get => orderIndex;
            set
            {
                orderIndex = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
