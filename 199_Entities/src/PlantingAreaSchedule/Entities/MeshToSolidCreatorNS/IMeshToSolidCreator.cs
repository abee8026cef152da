/*
 * Declares one call that builds a list of solids from a mesh and a flag.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule.Entities.MeshToSolidCreatorNS
{
    public interface IMeshToSolidCreator
    {
        IList<Solid> Create(Mesh mesh, bool isSingle);
    }
}
