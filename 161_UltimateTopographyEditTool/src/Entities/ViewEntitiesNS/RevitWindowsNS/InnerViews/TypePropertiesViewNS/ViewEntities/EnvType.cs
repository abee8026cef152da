using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ViewEntities
{
    /// <summary>
    /// A toposolid type offered in the properties window: its id, name, family (the list groups by it) and preview picture.
    /// </summary>
    public class EnvType : INotifyPropertyChanged
    {
        private ElementId id;
        private string name;
        private string familyName;
        private ImageSource picture;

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

        public string FamilyName
        {
            get => familyName;
            set
            {
                familyName = value;
                OnPropertyChanged();
            }
        }

        public ImageSource Picture
        {
            get => picture;
            set
            {
                picture = value;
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
