/*
 * Declares reference-surface handling. It is initialised with a Document, fed References together
 * with an offset, and queried for its highlight state, its highlighted ITopoPoint items or their
 * count. ChangeElevation takes only an offset.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS
{
    interface IReferenceSurfaceManager
    {
        void Init(Document doc);
        void Proceed(Reference reference, double offset);
        void UnhighlightCurrent();
        bool IsSomethingHighlighted();
        /// <summary>
        /// The clone flag has the same name as the one on IMatchReferenceSurfaceProvider.GetPoints.
        /// </summary>
        IList<ITopoPoint> GetHighlightedReferenceSurfacePoints(bool clone);
        int GetHighlightedReferenceSurfacePointsCount();
        void ChangeElevation(double offset);
    }
}
