/*
 * Operations on a topo element that Create or SetNewTopoElement supplies, and that GetTopoElement
 * and GetTopoId read back. Point edits take ITopoPoint lists, and other members handle creases,
 * type id, element type, borders, simplification and the count of interior points. Changed
 * vertices are reported through an event carrying an XYZ list, and UpdateVisualisation is a
 * separate call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS
{
    /// <summary>
    /// Provides changes for topo and creates it, so do not hold any information about topo.
    /// </summary>
    internal interface ITopoManager
    {
        void Create(UIApplication uiApp, ITopoElement topoElem);

        /// <summary>
        /// Takes a list of elevations next to the point list, while ChangePointsElevation takes one
        /// double for all points.
        /// </summary>
        void ChangePointsElevationIndividually(IList<ITopoPoint> points, IList<double> elevation);

        void ChangePointsElevation(IList<ITopoPoint> points, double elevation);

        /// <summary>
        /// Returns a bool for a displacement vector, like MovePoints but without an explicit point
        /// list.
        /// </summary>
        bool MoveHighlightedTopoElements(XYZ vector);

        /// <summary>
        /// Move points vertically to a distance from outside.
        /// </summary>
        /// <returns>
        /// True if points are moved.
        /// </returns>
        bool MovePoints(IList<ITopoPoint> topoPoints, XYZ vector);

        void DeletePoints(IList<ITopoPoint> topoPoints);

        bool IsTopoExist();

        void AddTopoPointsToTopo(IList<ITopoPoint> topoPoints);

        ElementId GetTopoId();

        bool IsBoundaryPoint(XYZ point);

        bool DoesTopoElementAllowCreases { get; }

        IList<Curve> GetFlatCurves();

        ITopoElement GetTopoElement();

        public ReferenceGeometry GetReferenceGeometry(ElementId initialElemId);

        void SetNewTopoElement(ITopoElement newTopoElement);

        void DeleteTopoithAllTopoPoints();

        void ChangeElement(int savedId, TopoElemType topoElemType);

        /// <returns>
        /// True when all curves are inserted.
        /// </returns>
        bool InsertCurvesAsCreases(IList<Curve> curves, bool addPoints);

        /// <summary>
        /// Tests one Curve and returns a bool, while InsertCurvesAsCreases takes a whole curve list
        /// plus an addPoints flag.
        /// </summary>
        bool DoIntersectAnyExistingCreaseInPlane(Curve curve);

        IList<EnvCrease> GetEnvCreases();

        void DeleteCreases(IList<Line> creases);

        int GetInteriorPointsCount();

        void Simplify(double percentageValue);

        IList<XYZ> GetPointsFromTopoElement();

        IList<IList<Curve>> GetBorders();

        void SetTypeId(ElementId newTypeId);

        event Action<IList<XYZ>> VerticesChanged;

        void UpdateVisualisation();

        void SetTopoElemType(TopoElemType mainTopoElementType);
    }
}
