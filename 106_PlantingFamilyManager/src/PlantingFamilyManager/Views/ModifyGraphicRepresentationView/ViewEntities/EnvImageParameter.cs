/*
 * Describes one image-valued family parameter: its name, its guid as text, its element id and the
 * image it points to. The constructors take a live Revit parameter, a shared parameter element, or
 * a name and guid alone. Every constructor leaves AssociatedImage non-null, using an empty image
 * when no image type is found. Only AssociatedImage raises PropertyChanged.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvParameters;
using System;
using System.ComponentModel;
using System.Security.Cryptography;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    public class EnvImageParameter : INotifyPropertyChanged
    {
        public EnvImageParameter()
        {
            _associatedImage = new EnvAssociatedImage();
        }

        public EnvImageParameter(Document doc, Parameter parameter)
        {
            _name = parameter.Definition.Name;

            _guid = parameter.GUID.ToString();

            _id = parameter.Id;

            // The image is read only when the value is a valid element id that resolves to an
            // ImageType. A null id, an invalid id, or an id of another element kind falls through
            // to the empty image below.
            if (parameter.AsElementId()!=null)
            {
                if (parameter.AsElementId().Equals(ElementId.InvalidElementId) == false)
                {
                    var imageType = doc.GetElement(parameter.AsElementId()) as ImageType;
                    if (imageType != null)
                    {
                        _associatedImage = new EnvAssociatedImage(imageType);
                    }
                }
            }

            // This fallback keeps AssociatedImage non-null, so Clone can use it without a check.
            if(_associatedImage == null)
            {
                _associatedImage = new EnvAssociatedImage();
            }
        }

        /// <summary>
        /// Used when only the name and guid are known; Id stays null.
        /// </summary>
        public EnvImageParameter(string parameterName, string guid)
        {
            _name = parameterName;
            _guid = guid;
            _associatedImage = new EnvAssociatedImage();
        }

        public EnvImageParameter(SharedParameterElement parameter)
        {
            _name = parameter.Name;

            _guid = parameter.GuidValue.ToString();

            _id = parameter.Id;

            _associatedImage = new EnvAssociatedImage();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string _guid;

        private string _name;

        private ElementId _id;

        private EnvAssociatedImage _associatedImage;

        public string Guid
        {
            get { return _guid; }
            set
            {
                _guid = value;
            }
        }



        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        public ElementId Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public EnvAssociatedImage AssociatedImage
        {
            get { return _associatedImage; }
            set { _associatedImage = value; OnPropertyChanged("AssociatedImage"); }
        }

        /// <summary>
        /// The image is cloned through its own Clone, so editing the copy's image fields leaves the
        /// source alone. Name, Id and Guid are assigned as they are. Clone needs a non-null
        /// AssociatedImage.
        /// </summary>
        public EnvImageParameter Clone()
        {
            EnvImageParameter clone = new EnvImageParameter();

            clone.AssociatedImage = this.AssociatedImage.Clone();
            clone.Name = this.Name;
            clone.Id = this.Id;
            clone.Guid = this.Guid;

            return clone;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
