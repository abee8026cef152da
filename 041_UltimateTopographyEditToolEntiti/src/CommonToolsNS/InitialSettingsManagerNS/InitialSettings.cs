/*
 * Groups one settings object per editing tool into a single bundle, so the whole set can be read
 * from or written to a Revit document in one call by InitialSettingsManager.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS
{
    /// <summary>
    /// GetInitialSettings fills each property and SaveInitialSettings reads it back. A property
    /// left null is passed to that tool's manager as is, and the slope-path manager skips a null
    /// value.
    /// </summary>
    internal class InitialSettings
    {
        public SlopePathInitialSettings SlopePathInitialSettings { get; set; }
        public AddPointsInitialSettings AddPointsInitialSettings { get; set; }
        public PointsSelectionInitialSettings  PointsSelectionInitialSettings { get; set; }
        public AddLineInitialSettings AddLineInitialSettings { get; set; }
        public FromEdgeInitialSettings FromEdgeInitialSettings { get; set; }
        public FromFaceInitialSettings FromFaceInitialSettings { get; set; }
        public SplitLineInitialSettings SplitLineInitialSettings { get; set; }
    }
}
