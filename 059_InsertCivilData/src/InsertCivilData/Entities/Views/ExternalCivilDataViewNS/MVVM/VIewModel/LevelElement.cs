using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// A level offered in the level list, like a CategoryInstance row: its name and id; every level can be
    /// chosen.
    /// </summary>
    public class LevelElement
    {
        public LevelElement(Level level)
        {
            Name = level.Name;
            ElementId = level.Id;
            IsRowEnabled = true;
            IsSelectable = true;
        }

        public string Name { get; set; }

        public ElementId ElementId { get; set; }

        public bool IsRowEnabled { get; set; }

        public bool IsSelectable { get; set; }

        public override string ToString() => Name;
    }
}
