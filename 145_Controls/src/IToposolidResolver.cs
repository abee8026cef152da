using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IToposolidResolver
{
    ITopoElementWrapper ResolveToposolid(Document p0, Toposolid p1, bool p2);
    /// <summary>
    /// The second overload adds one more flag to the first one's arguments.
    /// </summary>
    ITopoElementWrapper ResolveToposolid(Document p0, Toposolid p1, bool p2, bool p3);
}
