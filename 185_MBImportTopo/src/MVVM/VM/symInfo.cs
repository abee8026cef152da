/*
 * Holds a Revit element's id and name, copied once at construction, so later renames of the
 * element are not reflected. ToString returns the name, which WPF list controls show for the item
 * when no template is set.
 */
using System;
using Autodesk.Revit.DB;

namespace MBImportTopo.MVVM.VM
{
    public class symInfo
    {
        #region properties
        ElementId _id;
        String _name;
        #endregion


        #region functions
        public ElementId Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        #endregion

        #region constructors
        public symInfo(Element obj)
        {
            Id = obj.Id;
            Name = obj.Name;
        }


        public override string ToString()
        {
            return Name;
        }
        #endregion

    }
}
