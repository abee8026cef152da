// Stand-in for the host (Revit API): the phases of a project, in project order.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class PhaseArray : List<Phase>
    {
    }
}
