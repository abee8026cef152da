/*
 * Wraps the family of a Revit FamilySymbol for display, holding its name, an Id and a 50 by 50
 * preview image. The constructor fills the fields directly, so no change notifications fire while
 * the object is built.
 */
using Autodesk.Revit.DB;
using ImportList.UI.Converters;
using System.ComponentModel;
using System.Drawing;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvPlantingFamily : INotifyPropertyChanged
    {

        public EnvPlantingFamily(FamilySymbol revitSymbol)
        {
            _Name = revitSymbol.FamilyName;
            // The Id joins the family name and the family's element id, so every symbol of the
            // same family yields the same Id.
            _Id = $"{_Name}_{revitSymbol.Family.Id}";

            // The preview is requested at 50 by 50. CommonConverters.ImageConverterFromResource
            // turns it into the ImageSource held in Image.
            var size = new Size(50, 50);
            _Image = CommonConverters.ImageConverterFromResource(revitSymbol.GetPreviewImage(size));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        string _Id;
        public string Id {
            get { return _Id; }
            set { _Id = value; 
                RaisePropertyChanged("Id");
            }
        }

        string _Name;
        public string Name {
            get { return _Name; }
            set { _Name = value; 
                RaisePropertyChanged("Name");
            }
        }

        System.Windows.Media.ImageSource _Image;

        public System.Windows.Media.ImageSource Image
        {
            get { return _Image; }
            set { _Image = value; 
                RaisePropertyChanged("Image");
            }
        }


        private void RaisePropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
