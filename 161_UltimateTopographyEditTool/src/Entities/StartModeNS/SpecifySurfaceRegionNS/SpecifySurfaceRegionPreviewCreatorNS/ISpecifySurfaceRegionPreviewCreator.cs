/*
 * Init takes the UIApplication; AddPoint and RebuildPreview each take one XYZ; Clear takes
 * nothing; GetBorderPoints returns an XYZ list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPreviewCreatorNS
{
    internal interface ISpecifySurfaceRegionPreviewCreator
    {
        void Init(UIApplication uiapp);
        void RebuildPreview(XYZ point);
        void AddPoint(XYZ point);
        void Clear();
        IList<XYZ> GetBorderPoints();
    }
}
