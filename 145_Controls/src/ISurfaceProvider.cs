using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISurfaceProvider
{
    /// <summary>
    /// The four overloads differ in both arguments and return type.
    /// </summary>
    void ProvideSurface(Document p0, SurfaceEditOperation p1);
    SurfaceEditOperation ProvideSurface(Toposolid p0);
    void ProvideSurface(IList<Element> p0);
    /// <summary>
    /// The only overload returning an id.
    /// </summary>
    Guid ProvideSurface();
}
