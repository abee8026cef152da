// Stand-in for the host (Revit API): the system type of ducts.
namespace Autodesk.Revit.DB.Mechanical
{
    public class MechanicalSystemType : MEPSystemType { }
}
