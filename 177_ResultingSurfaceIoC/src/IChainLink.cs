using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Link in a chain; SetNext attaches the following handler.
/// </summary>
internal interface IChainLink
{
    void SetNext(IChainLink next);

    bool HasNext();

    IList<ITriangle> GetTriangles(Document document);
}
