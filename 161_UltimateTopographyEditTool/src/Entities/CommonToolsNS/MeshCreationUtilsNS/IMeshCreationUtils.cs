/*
 * Builds a single Revit Mesh from a list of TessellatedFace objects.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshCreationUtilsNS
{
    internal interface IMeshCreationUtils
    {
        Mesh Create(IList<TessellatedFace> faces);
    }
}
