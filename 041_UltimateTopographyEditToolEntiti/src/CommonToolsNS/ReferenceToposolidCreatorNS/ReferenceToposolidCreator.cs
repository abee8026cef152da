/*
 * Builds Revit toposolids of the reference-surface type on the current level, from points, curve
 * loops, a temporary topography surface or an existing toposolid, and reshapes an existing
 * toposolid to match a reference one. The type id and level come from the properties manager, and
 * after most point-based creations the missed-points adder puts back points the new element lacks.
 * SmartCreate picks a route: points only when there are no loops, otherwise loops with points,
 * falling back to loops followed by slab-shape points if that throws. The points-only route falls
 * back to a convex-hull border. _doc is shared state set by Init, by
 * CreateFromToposolidWithExtendedPoints or by the methods that take a Document; SmartCreate,
 * CreateFromTopography and CreateSimpleToposolid use whichever document was set last, so one of
 * those must run first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSolidsAlignerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMissedPointsAdderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS
{
    internal class ReferenceToposolidCreator : IReferenceToposolidCreator
    {
        private readonly ITopoSolidsAligner _topoSolidsAligner;
        private readonly IPropertiesManager _propertiesManager;
        private readonly IPointsExtractor _pointsExtractor;
        private readonly IToposolidMissedPointsAdder _toposolidMissedPointsAdder;
        /// <summary>
        /// Target document for every creation, regeneration and deletion; each entry point that
        /// receives a document or toposolid overwrites it.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Written to ROOF_EDGE_TYPE on an adjusted toposolid when the reference toposolid has no
        /// usable value.
        /// </summary>
        private const int DefaultCurveCondition = 2;

        public ReferenceToposolidCreator(
            ITopoSolidsAligner topoSolidsAligner,
            IPropertiesManager propertiesManager,
            IPointsExtractor pointsExtractor,
            IToposolidMissedPointsAdder toposolidMissedPointsAdder)
        {
            _topoSolidsAligner = topoSolidsAligner;
            _propertiesManager = propertiesManager;
            _pointsExtractor = pointsExtractor;
            _toposolidMissedPointsAdder = toposolidMissedPointsAdder;
        }

        public void Init(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
        }


        /// <summary>
        /// Takes the document from the source toposolid, builds a new one from its
        /// reference-surface points, and regenerates the document before the missed-points adder
        /// runs, so the new element is up to date when it is read.
        /// </summary>
        public Toposolid CreateFromToposolidWithExtendedPoints(Toposolid toposolid)
        {
            Initialise(toposolid);
            var points = GetPointsFromToposolid(toposolid);
            var typeId = _propertiesManager.GetReferenceSurfaceTypeId();
            var levelId = _propertiesManager.GetCurrentProperties().LevelId;
            var iniToposolid = Toposolid.Create(_doc, points, typeId, levelId);
            _doc.Regenerate();
            _toposolidMissedPointsAdder.AddMissedPoints(iniToposolid, points);
            return iniToposolid;
        }

        private IList<XYZ> GetPointsFromToposolid(Toposolid toposolid)
        {
            return _pointsExtractor.GetReferenceSurfacePoints(toposolid);
        }

        /// <summary>
        /// Copies the reference's ROOF_EDGE_TYPE onto source only when source already has a value
        /// of 1 or more. Examples: source 1, reference 3 gives 3; source 1, reference 0 or missing
        /// gives DefaultCurveCondition; source 0 or missing leaves source unchanged.
        /// </summary>
        private void SetCurveEdgeCondition(Toposolid source, Toposolid reference)
        {
            var refCondition = CurveEdgeCondition(reference);
            if(CurveEdgeCondition(source) < 1)
                return;
            if (refCondition < 1)
            {
                SetCurveEdgeConditionToElem(source, DefaultCurveCondition);
                return;
            }

            SetCurveEdgeConditionToElem(source, refCondition);
        }

        /// <summary>
        /// Returns -1 when the parameter does not exist, so the "&lt; 1" checks above treat a
        /// missing parameter the same as an unset one.
        /// </summary>
        private int CurveEdgeCondition(Element elem)
        {
            var par = elem.get_Parameter(BuiltInParameter.ROOF_EDGE_TYPE);
            if (par == null)
                return -1;
            return par.AsInteger();
        }

        /// <summary>
        /// Does nothing when the element has no ROOF_EDGE_TYPE parameter.
        /// </summary>
        private void SetCurveEdgeConditionToElem(Element elem, int value)
        {
            var par = elem.get_Parameter(BuiltInParameter.ROOF_EDGE_TYPE);
            if (par == null)
                return;
            par.Set(value);

        }
        

        /// <summary>
        /// Returns null instead of throwing when creation fails, because CreateIniToposolid catches
        /// every exception; CreateToposolidThrowPoints relies on that null to try the convex-hull
        /// border.
        /// </summary>
        public Toposolid CreateFromPoints(Document doc, IList<XYZ> points)
        {
            _doc = doc;
            var typeId = GetToposolidTypeId();
            // If the id does not resolve to a ToposolidType, type is null, the access to its Id in
            // CreateIniToposolid throws inside the try, and the result is null.
            var type = _doc.GetElement(typeId) as ToposolidType;
            var levelId = _propertiesManager.GetCurrentProperties().LevelId;
            return CreateIniToposolid(points, type, levelId);
        }

        private ElementId GetToposolidTypeId()
        {
            return _propertiesManager.GetReferenceSurfaceTypeId();
        }

        public Toposolid CreateFromLoops(Document doc, IList<CurveLoop> loops)
        {
            _doc = doc;
            var typeId = _propertiesManager.GetReferenceSurfaceTypeId();
            var type = _doc.GetElement(typeId) as ToposolidType;
            var levelId = _propertiesManager.GetCurrentProperties().LevelId;
            // When the type lookup fails, InvalidElementId is passed on to Revit in place of a
            // type id.
            return Toposolid.Create(_doc, loops, type?.Id ?? ElementId.InvalidElementId, levelId);
        }

        public Toposolid CreateFromLoopsAndPoints(Document doc, IList<CurveLoop> loops, IList<XYZ> points)
        {
            _doc = doc;
            var typeId = _propertiesManager.GetReferenceSurfaceTypeId();
            var type = _doc.GetElement(typeId) as ToposolidType;
            var levelId = _propertiesManager.GetCurrentProperties().LevelId;
            // Loops give the boundary and points the interior shape; exceptions from this call are
            // not caught here, and SmartCreate depends on them to switch to its fallback.
            var toposolid =  Toposolid.Create(_doc, loops, points, type?.Id ?? ElementId.InvalidElementId, levelId);
            _toposolidMissedPointsAdder.AddMissedPoints(toposolid, points);
            return toposolid;
        }

        /// <summary>
        /// The aligner computes the points toposolidToAdjust must gain to follow the reference.
        /// They are added through the slab shape editor, and then the edge condition is copied.
        /// </summary>
        public void Adjust(Toposolid referenceToposolid, Toposolid toposolidToAdjust)
        {
            var points = GetAdditionalPoints(referenceToposolid, toposolidToAdjust);
            AddAdtionalPoints(toposolidToAdjust, points);
            SetCurveEdgeCondition(toposolidToAdjust, referenceToposolid);
        }

        /// <summary>
        /// Builds a fixed quadrilateral toposolid of the given type in the current _doc.
        /// </summary>
        public Toposolid CreateSimpleToposolid(ElementId typeId)
        {
            var levelId = _propertiesManager.GetCurrentProperties().LevelId;
            var loops = CreateTestLoops();
            return Toposolid.Create(_doc, loops, typeId, levelId);
        }

        /// <summary>
        /// An empty loop list sends the call to the points-only route. Any exception from the
        /// loops-and-points route triggers the loops-only route with points added afterwards
        /// through the slab shape editor.
        /// </summary>
        public Toposolid SmartCreate(Document doc, IList<XYZ> points, IList<CurveLoop> loops)
        {
            if (!loops.Any())
                return CreateToposolidThrowPoints(points);
            try
            {
                return CreateToposolidThrowPointsAndLoops(points, loops);
            }
            catch
            {
                return CreateToposolidThrowLoopsAndAddPoints(points, loops);
            }
        }

        /// <summary>
        /// The topography surface is only an intermediate: it is converted to a toposolid on the
        /// current level and deleted once missing points have been added.
        /// </summary>
        public Toposolid CreateFromTopography(IList<XYZ> points)
        {
            var extr = TopographySurface.Create(_doc, points);

            var toposolidTypeId = GetToposolidTypeId();
            var levelId = _propertiesManager.GetCurrentProperties().LevelId;
            var toposolid = Toposolid.CreateFromTopographySurface(_doc, 
                extr.Id, toposolidTypeId, levelId);
            
            _toposolidMissedPointsAdder.AddMissedPoints(toposolid, points);

            _doc.Delete(extr.Id);

            return toposolid;
        }


        /// <summary>
        /// Returns null when the loops-only creation gives null; otherwise the points are drawn
        /// onto the new toposolid.
        /// </summary>
        private Toposolid CreateToposolidThrowLoopsAndAddPoints(IList<XYZ> points, IList<CurveLoop> loops)
        {
            var toposolidThrowLoops = CreateFromLoops(_doc, loops);
            if (toposolidThrowLoops is null)
                return null;
            AddAdtionalPoints(toposolidThrowLoops, points);
            return toposolidThrowLoops;
        }

        private Toposolid CreateToposolidThrowPointsAndLoops(IList<XYZ> points, IList<CurveLoop> loops)
        {
            return CreateFromLoopsAndPoints(_doc, loops, points);
        }

        /// <summary>
        /// Points-only creation returns null on failure, which is the signal to retry with a
        /// convex-hull border around the same points.
        /// </summary>
        private Toposolid CreateToposolidThrowPoints(IList<XYZ> points)
        {
            var toposolid = CreateFromPoints(_doc, points);

            if (toposolid is null)
                toposolid = CreateFromPointsAndConvexHullBorder(_doc, points);
            return toposolid;

        }

        

        /// <summary>
        /// Any failure in the hull, the border or the creation yields null rather than an
        /// exception.
        /// </summary>
        private Toposolid CreateFromPointsAndConvexHullBorder(Document doc, IList<XYZ> points)
        {
            try
            {
                var convexPoints = IoCContainer.ResolveMain<IConvexHullCreator>().Get(doc, points);
                var border = GetBorders(convexPoints);
                // All survey points are passed as interior points, so points inside the hull
                // are part of this toposolid.
                return CreateFromLoopsAndPoints(_doc, border, points);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Flattens the points to zero elevation and drops duplicates with the R-tree comparer, so
        /// points sharing XY but differing in Z collapse into one. Each point is joined to the next
        /// and the last back to the first; for distinct A, B, C that gives A-B, B-C, C-A. The
        /// points must come in boundary order for the loop to be valid.
        /// </summary>
        private IList<CurveLoop> GetBorders(IList<XYZ> points)
        {
            var zeroPoints = points.Select(s => GeomUtils.SetElevation(s, 0)).ToList();
            var distinctPoints = IoCContainer.ResolveMain<IRTreeXYZComparer>().InitialiseAndDistinct(zeroPoints);
            var loop = new CurveLoop();
            for (var i = 0; i < distinctPoints.Count; i++)
            {
                var i2 = i == distinctPoints.Count - 1 ? 0 : i + 1;
                loop.Append(Line.CreateBound(distinctPoints[i], distinctPoints[i2]));
            }

            return new List<CurveLoop> { loop };
        }

        /// <summary>
        /// Closed loop through (0,0), (1,0), (2,2) and (0,1), built by the same wrap-around
        /// indexing as GetBorders.
        /// </summary>
        private IList<CurveLoop> CreateTestLoops()
        {
            var points = new List<XYZ>
            {
                XYZ.Zero,
                XYZ.BasisX,
                new XYZ(2,2,0),
                XYZ.BasisY
            };
            var lines = new List<Line>();
            for (var i = 0; i < points.Count; i++)
            {
                var i2 = i == points.Count - 1 ? 0 : i + 1;
                lines.Add(Line.CreateBound(points[i], points[i2]));
            }

            return new List<CurveLoop> {CurveLoop.Create(lines.Cast<Curve>().ToList())};
        }

        /// <summary>
        /// Shape editing is enabled, and the document regenerated, before points are added. The
        /// editor is disposed when the using block ends.
        /// </summary>
        private void AddAdtionalPoints(Toposolid toposolid, IList<XYZ> additionalPoints)
        {
            using (var slabShapeEditor = toposolid.GetSlabShapeEditor())
            {
                if (!slabShapeEditor.IsEnabled)
                {
                    slabShapeEditor.Enable();
                    _doc.Regenerate();
                }

                // Adds points one by one with DrawPoint unless the version checker reports that
                // AddPoints can add the whole list at once.
                var pointByPoint = IoCContainer.ResolveMain<IVersionChecker>().IsPluralAddingPointsAvailable()
                    ? false
                    : true;

                if (pointByPoint)
                {
                    AddPointsPointByPoint(slabShapeEditor, additionalPoints);
                }
                else
                {
                    AddPointsPlural(slabShapeEditor, additionalPoints);
                }
            }
        }

        private void AddPointsPointByPoint(SlabShapeEditor slabShapeEditor, IList<XYZ> additionalPoints)
        {
            foreach (var point in additionalPoints)
            {
                slabShapeEditor.DrawPoint(point);
            }
        }


        private void AddPointsPlural(SlabShapeEditor slabShapeEditor, IList<XYZ> additionalPoints)
        {
            slabShapeEditor.AddPoints(additionalPoints);
        }




        private IList<XYZ> GetAdditionalPoints(Toposolid toposolid, Toposolid iniToposolid)
        {
            return _topoSolidsAligner.Align(toposolid, iniToposolid);
        }

        /// <summary>
        /// Returns null on any failure. If the element was created but the missed-points adder
        /// threw, the element is deleted so no partly built toposolid stays in the document.
        /// </summary>
        private Toposolid CreateIniToposolid(IList<XYZ> points, ToposolidType toposolidType, ElementId levelId)
        {
            Toposolid toposolid = null;
            Toposolid ini = null;
            try
            {
                ini = Toposolid.Create(_doc, points, toposolidType.Id, levelId);
                _toposolidMissedPointsAdder.AddMissedPoints(ini, points);

                toposolid = ini;
            }
            catch
            {
                if (ini != null)
                    _doc.Delete(ini.Id);
            }

            return toposolid;
        }

        /// <summary>
        /// Points later creation at the document that owns the source toposolid.
        /// </summary>
        private void Initialise(Toposolid toposolid)
        {
            _doc = toposolid.Document;
        }
    }
}
