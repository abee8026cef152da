/*
 * Declares a slope-path preview that is initialised with a Document and initial XYZ points.
 * CreateLinePreview takes no arguments, GetMidPoints returns ITopoPoint items, and three calls
 * reset or delete the curve and the points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathPreviewCreatorNS
{
    interface ISlopePathPreviewCreator
    {
        void CreateLinePreview();
        void Init(Document doc);
        IList<ITopoPoint> GetMidPoints();
        void SetIniPoints(IList<XYZ> points);
        void ResetMainCurve();
        void DeleteTopoPoints();
        void ResetTopoPoints();
    }
}
