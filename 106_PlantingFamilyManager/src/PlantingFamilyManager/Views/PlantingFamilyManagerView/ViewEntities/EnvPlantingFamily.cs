/*
 * Wraps the family of a Revit FamilySymbol for display. The constructor copies the family name,
 * builds an identifying string and renders a 50 by 50 preview image. The three properties raise
 * PropertyChanged when set, so bound views refresh.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
using PlantingFamilyManager.Views.Converters;
using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// Repräsentiert eine Revit-Pflanzenfamilie
    /// </summary>
    public class EnvPlantingFamily : INotifyPropertyChanged
    {
        private string id;
        private string name;
        private ImageSource image;
        public EnvPlantingFamily(FamilySymbol revitSymbol)
        {
            name = revitSymbol.FamilyName;
            // Joins the family name with the family's element id, e.g. name Oak and id 12345 give
            // "Oak (12345)", so families with equal names stay distinct.
            id = string.Format("{0} ({1})", name, revitSymbol.Family.Id);
            Size size = new Size(50, 50);
            // The preview is taken from the symbol passed in, so the family's image is that of
            // whichever type was used to create this object.
            image = revitSymbol.GetPreviewImage(size).ImageConverterFromResource();
        }


        #region INotifyPropertyChanged
        /// <summary>
        /// Sich änderne Werte der Properties an die UI melden
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// ID
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }
        /// <summary>
        /// Bild
        /// </summary>
        public ImageSource Image
        {
            get { return image; }
            set { image = value; OnPropertyChanged("Image"); }
        }
    }
}
