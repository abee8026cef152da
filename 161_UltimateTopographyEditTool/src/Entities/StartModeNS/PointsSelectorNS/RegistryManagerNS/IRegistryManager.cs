/*
 * Two save and get pairs, one for a String path and one for a Boolean status, each with its own
 * method.
 */
using System;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS
{
    public interface IRegistryManager
    {
        void SavePath(String path);
        String GetPath();
        void SaveStatus(Boolean isRestored);
        Boolean GetStatus();
    }
}
