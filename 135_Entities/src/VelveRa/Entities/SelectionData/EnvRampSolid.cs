/*
 * Declares EnvRampSolid as an empty public class without any members.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace VelveRa.Entities.SelectionData
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    public class EnvRampSolid
    {
    }
}
