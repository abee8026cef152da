// Stand-in for the host (Revit API): the type of a floor.

namespace Autodesk.Revit.DB
{
    public class FloorType : HostObjAttributes
    {
        public bool IsFoundationSlab { get; set; }

        public bool IsValidType { get; set; } = true;
    }
}
