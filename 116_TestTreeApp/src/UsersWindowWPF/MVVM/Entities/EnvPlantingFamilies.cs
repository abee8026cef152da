/*
 * A bindable record for one planting family symbol: its element id, name, family header and
 * preview picture. FamilyIdToImageSourceConverter finds an entry by SymbId and shows its Picture.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Media;

namespace TestTreeApp.UsersWindowWPF.MVVM.Entities
{
    public class EnvPlantingFamilies : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// FamilyIdToImageSourceConverter compares SymbId.ToString() with a bound string, so this
        /// id is also the lookup key for the picture.
        /// </summary>
        private ElementId symbId;
        public ElementId SymbId
        {
            get => symbId;
            set
            {
                symbId = value;
                OnPropertyChanged();
            }
        }


        private string symbName;
        public string SymbName
        {
            get => symbName;
            set
            {
                symbName = value;
                OnPropertyChanged();
            }
        }


        private FamilyHeader family;
        public FamilyHeader Family
        {
            get => family;
            set
            {
                family = value;
                OnPropertyChanged();
            }
        }



        private ImageSource picture;
        public ImageSource Picture
        {
            get => picture;
            set
            {
                picture = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The constructor fills the backing fields directly, so it raises no change events. Family
        /// starts as an empty header so it is never null, and Picture starts as null.
        /// </summary>
        public EnvPlantingFamilies()
        {
            family = new FamilyHeader();
            picture = null;
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
