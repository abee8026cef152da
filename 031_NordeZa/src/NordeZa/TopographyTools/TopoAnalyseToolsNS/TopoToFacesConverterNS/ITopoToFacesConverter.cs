/*
 * Declares a contract that converts a topography surface into a list of faces, given geometry
 * options and a transform.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;

namespace NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoToFacesConverterNS;

public interface ITopoToFacesConverter {
    IList<Face> Convert(TopographySurface topo, Options options, Autodesk.Revit.DB.Transform transform);
}
