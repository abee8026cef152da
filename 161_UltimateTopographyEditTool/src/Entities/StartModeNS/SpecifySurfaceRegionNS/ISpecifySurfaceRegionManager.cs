/*
 * Entry contract for the surface region feature with one method, Start, which takes the Revit
 * UIApplication. The imported namespaces hold the borders, points getter and preview creator
 * contracts declared nearby, but only UIApplication appears in the signature.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionBordersManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPointsGetterNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.UpdatersNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS
{
    internal interface ISpecifySurfaceRegionManager
    {
        /// <summary>
        /// Start returns void, so callers get no result or status back from it.
        /// </summary>
        void Start(UIApplication uiapp);
    }
}
