/*
 * Declares the calls that turn lines, points or one SurfaceLoop into a flat triangle list. All
 * five take a Document, and all but the SurfaceLoop one take a TriangulationMode.
 */
using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using ResultingSurfaceIoC.Services.Common;

using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangulator
{
    IList<ITriangle> Triangulate(Document document, IList<IRevitLine> lines, TriangulationMode mode);

    IList<ITriangle> Triangulate(Document document, IList<EnvPoint> points, TriangulationMode mode);

    /// <summary>
    /// Its parameters match Triangulate over lines exactly, so it needs its own name to exist
    /// alongside it.
    /// </summary>
    IList<ITriangle> TriangulateLines(Document document, IList<IRevitLine> lines, TriangulationMode mode);

    IList<ITriangle> Triangulate(Document document, IList<IRevitLine> lines, TriangulationMode mode, bool firstFlag, bool secondFlag);

    IList<ITriangle> Triangulate(Document document, SurfaceLoop face);
}
