using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// A host type offered in a list (the toposolid and floor types): its name and id.
    /// </summary>
    public class RevitTypeInstance
    {
        public RevitTypeInstance(string name, ElementId elementId)
        {
            Name = name;
            ElementId = elementId;
        }

        public string Name { get; set; }

        public ElementId ElementId { get; set; }

        public override string ToString() => Name;
    }
}
