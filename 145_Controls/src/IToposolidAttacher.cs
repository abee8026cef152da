using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IToposolidAttacher
{
    void FilterToposolid(Toposolid p0);
    void DetachToposolid(Toposolid p0);
    /// <summary>
    /// The overload with no argument returns an element filter.
    /// </summary>
    ElementFilter FilterToposolid();
}
