using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

internal interface IToposolidAttacher
{
    void FilterToposolid(Toposolid p0);
    void DetachToposolid(Toposolid p0);
    /// <summary>
    /// The overload with no argument returns an element filter.
    /// </summary>
    ElementFilter FilterToposolid();
}
