/*
 * Declares a contract that builds a topography surface in a document from faces and a level value,
 * with an extra overload that also takes a tolerance.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;

namespace NordeZa.TopographyTools.TopoCreationToolsNS.TopoFromFacesNS;

public interface ITopoFromFaces {
    TopographySurface Create(Document doc, IList<Face> faces, double level, double tolerance);
    TopographySurface Create(Document doc, IList<Face> faces, double level);
}
