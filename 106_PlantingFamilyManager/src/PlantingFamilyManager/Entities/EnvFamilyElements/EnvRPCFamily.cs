using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvParameters;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    /// <summary>
    /// Stored RPC (photo-realistic content) family: the path and settings of its RPC tile.
    /// </summary>
    public class EnvRPCFamily : EnvGeometryObject
    {
        public string RpcPath { get; set; }
        public string RpcSettings { get; set; }
    }
}
