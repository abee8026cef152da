/*
 * Carries the coordinate system and display style saved per document. CreateDefault supplies
 * Shared and ShadingWithEdges, which are used when nothing is stored.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.InitialSettingsStorageNS;

internal class InitialSettings
{
    public InitialSettings()
    {
    }

    public CoordinateSystem CoordinateSystem { get; set; }
    public DisplayStyle DisplayStyle { get; set; }
    
    public static InitialSettings CreateDefault()
    {
        var toRet = new InitialSettings
        {
            CoordinateSystem = CoordinateSystem.Shared,
            DisplayStyle = DisplayStyle.ShadingWithEdges
        };
        return toRet;
    }
}
