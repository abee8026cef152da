/*
 * Declares three operations. SetTopoForSettings takes an ITopoElement,
 * SubstituteInOverrideSettingsDictionary takes a source and a new ElementId, and
 * RestoreOverrideSettings takes no arguments.
 */
using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS
{
    internal interface IOverrideSettingsManager
    {
        void SetTopoForSettings(ITopoElement topoElement);

        void SubstituteInOverrideSettingsDictionary(ElementId sourceId, ElementId newId);

        void RestoreOverrideSettings();
    }
}
