/*
 * Gathers Revit element filters, selection filters and boolean element tests. Members come in
 * three kinds. ElementFilter values are for element collectors, ISelectionFilter values are for
 * interactive picking, and bool predicates test a single Element, FamilySymbol or View. Several
 * selection-filter getters take the UIDocument or Document they act in. Some also take preview
 * creators or a point move plane manager from other namespaces, so those filters depend on
 * caller-supplied objects.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory
{
    internal interface IFiltersFactory
    {
        /// <summary>
        /// Unlike TopoPointElementFilter and WorkPlaneElementFilter, which are properties, this
        /// ElementFilter and CurveElementFilter are obtained through method calls.
        /// </summary>
        ElementFilter GetAddLinesSelectionElementFilter ();
        /// <summary>
        /// These three selection filters are parameterless properties, so they cannot depend on
        /// per-call data.
        /// </summary>
        ISelectionFilter MatchReferenceTopoSelectionFilter { get; }
        ISelectionFilter TopoPointsSelectionFilter { get; }
        bool IsTopoElement ( Element elem );
        bool IsElemTopoPoint ( Element elem );
        bool IsElemBorderPoint ( Element elem );
        /// <summary>
        /// Takes a HashSet of ITopoPoint values and one ITopoPoint. The related selection filter
        /// further down takes an IList plus a curve list instead.
        /// </summary>
        bool IsElemBorderPointWithinSet ( Element elem , HashSet<CommonToolsNS.TopoPointNS.ITopoPoint> set ,
                                          CommonToolsNS.TopoPointNS.ITopoPoint topoPoint );
        
        ElementFilter TopoPointElementFilter { get; }
        ISelectionFilter BorderTopoPointsSelectionFilter { get; }
        /// <summary>
        /// The set, the point and the curves are all parameters, so unlike the
        /// BorderTopoPointsSelectionFilter property, this filter depends on caller data.
        /// </summary>
        ISelectionFilter BorderTopoPointsSelectionFilterWithinSet (
            IList<CommonToolsNS.TopoPointNS.ITopoPoint> set,
            CommonToolsNS.TopoPointNS.ITopoPoint topoPoint , IList<Curve> curves );
        ISelectionFilter GetTopoMovePointSelectionFilter ( UIDocument uiDoc , XYZ firstPoint ,
                                                           StartModeNS.PointsMoverNS.PointMovePlaneManagerNS.IPointMovePlaneManager pointMovePlaneManager , bool isMovePreview );
        ISelectionFilter GetAddPointsSelectionFilter ( UIDocument uiDoc , ElementId topoId );
        ISelectionFilter GetAddFacesSelectionFilter ( UIDocument uidoc );
        bool IsProperLineFamilySymbol ( FamilySymbol familySymbol );
        bool IsFloorOrCeilingOrRoofButNotToposolid ( Element elem );
        ElementFilter CurveElementFilter ();
        ISelectionFilter GetSurfaceFromEdgeSelectionFilter ( ElementId topoId , UIDocument uiDocument );
        /// <summary>
        /// The AddLineSelectionCadMode argument picks the mode per call.
        /// GetAddLinesCADBoundingBoxSelectionFilter takes a list of element ids instead.
        /// </summary>
        ISelectionFilter GetAddLinesSelectionFilter ( UIDocument uidoc , AddLineSelectionCadMode addLineSelectionCadMode );
        ISelectionFilter GetSurfaceRegionSelectionFilter ( UIDocument uidoc ,
                                                           StartModeNS.SpecifySurfaceRegionNS
                                                               .SpecifySurfaceRegionPreviewCreatorNS
                                                               .ISpecifySurfaceRegionPreviewCreator previewCreator );
        bool IsViewProperForSpecifyBorder ( View view );
        bool IsFakeUnderlyeElement ( Element element );
        bool IsElementsBoundingBoxProper ( Element element );
        ISelectionFilter GetInsertMidPointsPreviewFilter ( InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS
                                                               .IInsertMidPointsSelectionPreviewCreator previewCreator ,
                                                           Document doc );
        ElementFilter WorkPlaneElementFilter { get; }
        bool IsViewValidForSelecting ( View view );
        /// <summary>
        /// The forbidenIds list is passed in with each request, so the excluded ids can differ from
        /// one call to the next.
        /// </summary>
        ISelectionFilter GetExternalPointsSelectionFilter ( IList<ElementId> forbidenIds );
        bool IsTopoElementDependentElement ( Element arg );
        ISelectionFilter GetSplitLineSelectionFilter ( UIDocument uiDoc , ElementId topoId );
        ISelectionFilter GetHighlightedTopoElementSelectionFilter ();
        bool HasDefineSlopeElement ( Element element );
        ISelectionFilter GetImportCadSelectionFilter ( Document doc );
        ISelectionFilter GetAddLinesCADBoundingBoxSelectionFilter ( IList<ElementId> ids );
        bool IsAlignment ( Element element );
        ISelectionFilter GetTemporaryPointsSelectionFilter ();
        ISelectionFilter GetEmptySelectionFilter ();
        /// <summary>
        /// Unlike the other selection getters, this one returns the concrete
        /// MoveByMouseSelectionFiler type rather than ISelectionFilter, so callers can reach
        /// members beyond that interface.
        /// </summary>
        MoveByMouseSelectionFiler GetMoveByMouseSelectionFiler ( UIDocument uiAppActiveUiDocument );
    }
}
