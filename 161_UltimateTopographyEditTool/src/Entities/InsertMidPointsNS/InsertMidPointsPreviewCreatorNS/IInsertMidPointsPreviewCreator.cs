/*
 * Declares a preview builder that is initialised with a Document and given initial XYZ points. It
 * is built by Create from an int density and a double, which returns a bool, and is then queried
 * for ITopoPoint results. Separate calls reset or delete its points, its main curve and its
 * initial points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsPreviewCreatorNS
{
    interface IInsertMidPointsPreviewCreator
    {
        bool Create(int density, double arcCurve);
        IList<ITopoPoint> GetPoints();
        void Init(Document doc);
        void ResetTopoPoints();
        void ResetMainCurve();
        void DeleteTopoPoints();
        void SetIniPoints(IList<XYZ> points);
        void ResetIniPoints();
    }
}
