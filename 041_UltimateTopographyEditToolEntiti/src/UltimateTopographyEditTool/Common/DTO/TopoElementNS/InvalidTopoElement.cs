/*
 * Implements ITopoElement for a topography element that is marked invalid and has no Revit
 * element, document or geometry behind it. Identity members report TopoElemType.Invalid and
 * ElementId.InvalidElementId. Queries for points, dependents, corner or edge points and creases
 * return new empty lists, and the crease and simplification commands do nothing. Members that
 * would read or change geometry, the sketch, meshes or the document throw NotSupportedException.
 * Code holding an ITopoElement can therefore check Type or Id before calling those members, and
 * each returned empty list is a fresh instance that callers may modify freely.
 */
using Autodesk.Revit.DB;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS
{
    using DirectVisualizationData = IList<VisualisationData>;
    internal class InvalidTopoElement : ITopoElement
    {
        public TopoElemType Type
        {
            get => TopoElemType.Invalid;
            // The setter discards any assigned value, so Type keeps reading TopoElemType.Invalid
            // even after an assignment.
            set { }
        }

        /// <summary>
        /// Id is the Revit invalid-id constant rather than null, so callers can compare it with
        /// ElementId.InvalidElementId without a null check.
        /// </summary>
        public ElementId Id => ElementId.InvalidElementId;

        public ElementId InitialElemId { get; }

        public IList<XYZ> GetPoints()
        {
            // A new list is built per call, so callers see zero points and can iterate or add to
            // the result without affecting later calls.
            return new List<XYZ>();
        }
        public IList<ElementId> GetDependentIds()
        {
            return new List<ElementId>();
        }
        /// <summary>
        /// Document is null, so any caller that dereferences it must first rule out this element
        /// through Type or Id.
        /// </summary>
        public Document Document => null;
        /// <summary>
        /// AllowCreases is false, which agrees with the crease members below: they accept input and
        /// ignore it.
        /// </summary>
        public bool AllowCreases => false;
        public void ChangePointsElevation(IList<ITopoPoint> points, IList<double> elevations)
        {
            // Editing calls throw NotSupportedException rather than silently ignoring the request,
            // so an edit that reaches this element surfaces as an exception instead of being lost.
            throw new NotSupportedException();
        }

        public void MovePoints(IList<ITopoPoint> points, XYZ vector)
        {
            throw new NotSupportedException();
        }

        public void TryToCreateNewElem(IList<ITopoPoint> pointsToAdd)
        {
            throw new NotSupportedException();
        }

        public bool IsElemValid()
        {
            // Validity is not answered with false; the call throws, so Type is the shown way to
            // recognise this element without an exception.
            throw new NotSupportedException();
        }

        public void AddPointsMain(IList<XYZ> xyzes)
        {
            throw new NotSupportedException();
        }

        public bool IsBoundaryPoint(XYZ point) 
        {
            throw new NotSupportedException();
        }


        public bool DeleteTopoPointsMain(IList<ITopoPoint> topoPoints)
        {
            throw new NotSupportedException();
        }

        public XYZ GetClosestPoint(XYZ testPoint)
        {
            throw new NotSupportedException();
        }

        public ITopoElement Copy()
        {
            throw new NotSupportedException();
        }

        public IList<Curve> GetFlatCurves()
        {
            throw new NotSupportedException();
        }

        public double GetDefaultElevation() {
            throw new NotSupportedException();
        }

        public IList<ITopoPoint> GetCornerOrEdgePoints(IList<ITopoPoint> topoPoints) {
            // The argument is never read, so any input, null included, yields an empty list,
            // unlike GetCornerPoints below, which throws.
            return new List<ITopoPoint>();
        }

        public double GetMinDistanceBetweenPoints()
        {
            // A fixed 14 is returned without touching geometry, so this query is one of the few
            // that does not throw.
            return 14;
        }

        public void DeletePointsWithoutSketchModifying(IList<XYZ> pointsToDelete)
        {
            throw new NotSupportedException();
        }

        public IList<CurveLoop> GetSketchCurveLoops()
        {
            throw new NotSupportedException();
        }

        public IList<XYZ> TryToAddPointsInsideMain(IList<XYZ> points)
        {
            throw new NotSupportedException();
        }

        public IList<Mesh> GetTopMeshes()
        {
            throw new NotSupportedException();
        }

        public IList<IList<Curve>> GetCurveBorders()
        {
            throw new NotSupportedException();
        }

        public ElementId GetCategoryId() {
            throw new NotSupportedException();
        }

        public ReferenceGeometry GetReferenceGeometry() {
            throw new NotSupportedException();
        }
        public event Action<BufferType, DirectVisualizationData> VisualisationChanged;
        public IList<XYZ> GetCornerPoints(IList<XYZ> missedPoints)
        {
            throw new NotSupportedException();
        }

        public void ModifySketch(IList<Curve> referenceGeometrySketchCurves)
        {
            throw new NotSupportedException();
        }

        public void SetTypeId(ElementId newTypeId)
        {
            throw new NotSupportedException();
        }

        public IList<Face> GetCopyOfTopFaces() {
            throw new NotSupportedException();
        }

        public IList<Curve> GetCurveEdges() {
            throw new NotSupportedException();
        }
        public event Action<IList<XYZ>> VerticesChanged;
        public SlabShapeEditor InitPointsTree() {
            throw new NotSupportedException();
        }

        public IList<BoundingBoxXYZ> GetCommonBoundingBoxes(View view) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Crease commands are no-ops: the lines are not stored, so GetCreasesAsLines and
        /// GetCreases stay empty afterwards.
        /// </summary>
        public void InsertLinesAsCreases(IList<Line> curves)
        {
        }

        public void UpdatePreviewCreases()
        {
        }

        public IList<Line> GetCreasesAsLines()
        {
            return new List<Line>();
        }

        public IList<EnvCrease> GetCreases()
        {
            return new List<EnvCrease>();
        }

        public void DeleteCreases(IList<Line> creases)
        {
        }

        public int GetInteriorPointsCount()
        {
            // Reports one interior point, not zero, although no geometry exists, so a caller
            // testing the count against zero treats the element as non-empty.
            return 1;
        }

        /// <summary>
        /// Any percentageValue, including an out-of-range one, is ignored and nothing changes.
        /// </summary>
        public void Simplify(double percentageValue)
        {
        }

        public Mesh GetTriangleMeshUnder(XYZ origin, XYZ direction)
        {
            // Both GetTriangleMeshUnder overloads, IntersectWithRay and IsAnyIntersectionUnder
            // throw, so ray-based hit testing must skip this element beforehand.
            throw new NotSupportedException();
        }

        public void UpdateVisualisationData() {
            throw new NotSupportedException();
        }

        public void DeleteElem(Document document) {
            throw new NotSupportedException();
        }

        public Mesh GetTriangleMeshUnder(Document doc, XYZ origin, XYZ direction) {
            throw new NotSupportedException();
        }

        public XYZ IntersectWithRay(XYZ origin, XYZ direction) {
            throw new NotSupportedException();
        }

        public bool IsAnyIntersectionUnder(XYZ screenRevitPoint, XYZ normalize) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Like the other crease methods, rebuilding creases does nothing and cannot throw.
        /// </summary>
        public void RecreateCreases() {
        }

        public BoundingBoxXYZ GetCommonBoundingBox(View view) {
            throw new NotSupportedException();
        }

        public IList<CurveElement> GetSketchCurveElements()
        {
            throw new NotSupportedException();
        }

        public IList<XYZ> GetInsideOrOnBorderPoints(IList<XYZ> modifiedPoints) {
            throw new NotSupportedException();
        }

        public IList<Curve> GetSketchCurves() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creating a reference element throws, which agrees with Document being null: there is no
        /// document to create it in.
        /// </summary>
        public void CreateReferenceElement() {
            throw new NotSupportedException();
        }
    }
}
