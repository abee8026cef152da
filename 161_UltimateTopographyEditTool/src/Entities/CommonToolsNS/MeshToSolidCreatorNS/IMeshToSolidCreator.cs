/*
 * Public contract that turns one Mesh into a list of Solids. isSingle is true when the caller
 * omits it.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS
{
    public interface IMeshToSolidCreator
    {
        IList <Solid> Create(Mesh mesh, bool isSingle = true);
    }
}
