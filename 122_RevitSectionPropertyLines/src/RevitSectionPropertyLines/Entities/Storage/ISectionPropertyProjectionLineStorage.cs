using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Storage
{
    public interface ISectionPropertyProjectionLineStorage
    {
        void SetEntity(Element projection, ElementId sourceProjectionSketchLineId);

        ElementId GetPropertyLineSketchLine(Element projectionLine);
    }
}
