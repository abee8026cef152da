using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// A line style offered in the style list: its name and the graphics style (null for "no style").
    /// </summary>
    public class InstanceProperty
    {
        public InstanceProperty(string name, GraphicsStyle graphicsStyle)
        {
            Name = name;
            GraphicsStyle = graphicsStyle;
        }

        public string Name { get; set; }

        public GraphicsStyle GraphicsStyle { get; set; }

        public override string ToString() => Name;
    }
}
