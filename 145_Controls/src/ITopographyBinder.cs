using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using System;

internal interface ITopographyBinder
{
    void BindSlope(Element p0, SlopeSettings p1);
    SlopeSettings BindSlope(TopographySurface p0);
    /// <summary>
    /// The overload with no arguments returns an id.
    /// </summary>
    Guid BindSlope();
}
