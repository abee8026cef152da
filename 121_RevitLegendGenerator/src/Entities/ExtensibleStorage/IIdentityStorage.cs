using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.ExtensibleStorage
{
    public interface IIdentityStorage
    {
        void Save(Element elem, ElementId elemId);

        ElementId Get(Element elem);

        bool IsMarked(Element elem);
    }
}
