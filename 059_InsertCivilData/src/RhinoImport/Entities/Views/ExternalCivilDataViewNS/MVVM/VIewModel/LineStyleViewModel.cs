/*
 * Wraps a Revit graphics style as a list item that keeps only its element id and name, and shows
 * the name through ToString.
 */
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    using Autodesk.Revit.DB;
    public class LineStyleViewModel
    {
        public LineStyleViewModel(GraphicsStyle lineStyle)

        {
            LineStyle = lineStyle.Id;
            Name = lineStyle.Name;
        }

        public ElementId LineStyle { get; }
        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
