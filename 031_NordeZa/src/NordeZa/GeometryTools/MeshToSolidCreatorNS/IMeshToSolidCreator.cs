/*
 * Declares a contract that turns a Revit mesh into a list of solids, with an isSingle flag.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeZa.GeometryTools.MeshToSolidCreatorNS;

public interface IMeshToSolidCreator {
    IList<Solid> Create(Autodesk.Revit.DB.Mesh mesh, bool isSingle); 
}
