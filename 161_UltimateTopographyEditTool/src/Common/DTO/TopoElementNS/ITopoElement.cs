/*
 * Common contract for a Revit topography element, tagged by a TopoElemType. Through it the editing
 * tools read the element's points, boundary and sketch curves, creases, meshes, faces and bounding
 * boxes. They change the element through it too: adding, moving, lifting or deleting points,
 * editing creases and the sketch, changing its type, simplifying it or deleting it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS
{
    internal interface ITopoElement
    {
        /// <summary>
        /// Settable, unlike Id, so the kind can change on an existing element.
        /// </summary>
        TopoElemType Type { get; set; }
        ElementId Id { get; }
        IList<XYZ> GetPoints();
        IList<ElementId> GetDependentIds();
        Document Document { get; }
        bool AllowCreases { get; }
        void ChangePointsElevation(IList<ITopoPoint> points, IList<double> elevations);
        void MovePoints(IList<ITopoPoint> points, XYZ vector);
        void TryToCreateNewElem(IList<ITopoPoint> pointsToAdd);

        bool IsElemValid ();
        void AddPointsMain(IList<XYZ> xyzes);
        bool IsBoundaryPoint(XYZ point);
        bool DeleteTopoPointsMain(IList<ITopoPoint> topoPoints);
        XYZ GetClosestPoint(XYZ testPoint);
        IList<Curve> GetFlatCurves();
        IList<ITopoPoint> GetCornerOrEdgePoints(IList<ITopoPoint> topoPoints);
        double GetMinDistanceBetweenPoints ();
        void DeletePointsWithoutSketchModifying(IList<XYZ> pointsToDelete);
        IList<XYZ> TryToAddPointsInsideMain(IList<XYZ> points);
        IList<Mesh> GetTopMeshes();
        IList<IList<Curve>> GetCurveBorders();
        ElementId GetCategoryId();
        IList<XYZ> GetCornerPoints(IList<XYZ> missedPoints);
        void ModifySketch(IList<Curve> referenceGeometrySketchCurves);
        void SetTypeId(ElementId newTypeId);
        IList<Face> GetCopyOfTopFaces();
        IList<Curve> GetCurveEdges();
        /// <summary>
        /// Returns the Revit SlabShapeEditor, the API object that edits slab and toposolid shape
        /// points.
        /// </summary>
        SlabShapeEditor InitPointsTree();
        IList<BoundingBoxXYZ> GetCommonBoundingBoxes(View view);
        void InsertLinesAsCreases(IList<Line> lines);
        IList<Line> GetCreasesAsLines();
        IList<EnvCrease> GetCreases();
        void DeleteCreases(IList<Line> creases);
        int GetInteriorPointsCount();
        void Simplify(double percentageValue);
        Mesh GetTriangleMeshUnder(XYZ origin, XYZ direction);
        /// <summary>
        /// Subscribers receive the affected vertices as an XYZ list.
        /// </summary>
        event Action<IList<XYZ>> VerticesChanged;
        void UpdateVisualisationData();
        void DeleteElem(Document document);
    }
}
