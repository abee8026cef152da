/*
 * Copies a Revit element's name and id into an object the interface can bind to; the property
 * setters raise PropertyChanged, and Clone gives a separate instance carrying the same two values.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// 为了将Revit的系统材料转译到界面需要的数据结构
    /// </summary>
    public class EnvUIMaterial : INotifyPropertyChanged
    {
        public EnvUIMaterial() { }

        /// <summary>The entry of a material element of the document: its name and id.</summary>
        public EnvUIMaterial(Autodesk.Revit.DB.Element material)
        {
            // Name is read once here, so a later rename of the element in the document does not
            // show in this object.
            name = material.Name;
            id = material.Id;
        }

        private string name;

        public string Name
        {
            get { return name; }
            set 
            {
                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        private ElementId id;

        public ElementId Id
        {
            get { return id; }
            set 
            {
                id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public EnvUIMaterial Clone()
        {
            EnvUIMaterial clone = new EnvUIMaterial();
            // Fields are set directly, so the copy raises no events and starts with no subscribers
            // of its own.
            clone.id = this.Id;
            clone.name = this.Name;
            return clone;
        }

        #region 属性通知

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
