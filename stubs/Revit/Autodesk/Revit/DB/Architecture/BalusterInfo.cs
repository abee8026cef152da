// Stand-in for the host (Revit API): one baluster or post of a railing type, by its family type.
namespace Autodesk.Revit.DB.Architecture
{
    public class BalusterInfo
    {
        public ElementId BalusterFamilyId { get; set; } = ElementId.InvalidElementId;
    }
}
