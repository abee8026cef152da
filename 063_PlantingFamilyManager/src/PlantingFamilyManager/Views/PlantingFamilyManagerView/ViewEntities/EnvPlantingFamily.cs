/*
 * Wraps a Revit family for display: its name, a text Id built from the family name and the
 * family's element id, and a small preview image. Each setter raises PropertyChanged so bound
 * views refresh.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Views.Converters;
using System.ComponentModel;
using System.Windows.Media;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    public class EnvPlantingFamily : INotifyPropertyChanged
    {
        //Заглушка символа семейства растения
        private string elementId;
        private string name;
        private ImageSource image;

        public event PropertyChangedEventHandler PropertyChanged;

        public EnvPlantingFamily(FamilySymbol revitSymbol)
        {
            name = revitSymbol.FamilyName;
            // Example: a family named "Oak" whose Family.Id is 12345 gives the Id "Oak (12345)".
            elementId = $"{name} ({revitSymbol.Family.Id})";
            // The preview is requested at 50 by 50 pixels and converted into a WPF ImageSource.
            image = CommonConverters.ImageConverterFromResource(revitSymbol.GetPreviewImage(new System.Drawing.Size(50, 50)));
        }

        public string Id
        {
            get => elementId;
            set
            {
                elementId = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public ImageSource Image
        {
            get => image;
            set
            {
                image = value;
                OnPropertyChanged(nameof(Image));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
