/*
 * Builds Revit toposolids that serve as reference surfaces, from another toposolid's extracted
 * points, from point sets, from boundary curve loops, or from loops and points together, and
 * adjusts an existing toposolid against a reference one. Each creation path takes its type id from
 * the properties manager's reference surface type and its level from the current properties. The
 * document field is shared state: the public methods that take a document or toposolid set it,
 * while SmartCreate, CreateSimpleToposolid, CreateFromTopography and the private helpers use
 * whichever document was set last, so Init or one of those setters must run first. Most
 * point-based paths pass the same points to the missed-points adder right after creation.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMissedPointsAdderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSolidsAlignerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

// ReSharper disable All
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS
{
    internal class ReferenceToposolidCreator : IReferenceToposolidCreator
    {
        private readonly ITopoSolidsAligner _topoSolidsAligner;
        private readonly IPropertiesManager _propertiesManager;
        private readonly IPointsExtractor _pointsExtractor;
        private readonly IToposolidMissedPointsAdder _toposolidMissedPointsAdder;

        /// <summary>
        /// Set by Init, Initialise, CreateFromPoints, CreateFromLoops and CreateFromLoopsAndPoints;
        /// read by every later Revit call in this class.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Written to the source's void curve condition when the source has one but the reference
        /// reports none.
        /// </summary>
        private const int DefaultCurveCondition = 2;

        public ReferenceToposolidCreator(
            ITopoSolidsAligner topoSolidsAligner,
            IPropertiesManager propertiesManager,
            IPointsExtractor pointsExtractor,
            IToposolidMissedPointsAdder toposolidMissedPointsAdder
            )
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

        public Toposolid CreateFromToposolidWithExtendedPoints(Toposolid toposolid)
        {
            // The document comes from the toposolid itself, so this path works without a prior
            // Init.
            Initialise(toposolid);

            var points = GetPointsFromToposolid(toposolid);

            var toposolidTypeId = _propertiesManager.GetReferenceSurfaceTypeId();

            var levelId = _propertiesManager.GetCurrentProperties().LevelId;

            var iniToposolid = Toposolid.Create(_doc, points, toposolidTypeId, levelId);
            _toposolidMissedPointsAdder.AddMissedPoints(iniToposolid, points);
            // Regenerates so the added points are part of the model before the toposolid is
            // returned.
            _doc.Regenerate();
            return iniToposolid;
        }

        private IList<XYZ> GetPointsFromToposolid(Toposolid toposolid)
        {
            return _pointsExtractor.GetReferenceSurfacePoints(toposolid);
        }

        /// <summary>
        /// The source is left alone when its condition is 0 or its parameter is missing (read as
        /// -1). Otherwise it copies the reference's value, or the default when that is below 1.
        /// Example: source 1, reference 3 gives 3; source 1, reference missing gives 2; source 0
        /// stays 0.
        /// </summary>
        private void SetCurveEdgeCondition(Toposolid source, Toposolid reference)
        {
            var refToposolidCurveEdgeCondition = CurveEdgeCondition(reference);
            if (CurveEdgeCondition(source) < 1)
                return;

            if (refToposolidCurveEdgeCondition < 1)
            {
                SetCurveEdgeConditionToElem(source, DefaultCurveCondition);
                return;
            }

            SetCurveEdgeConditionToElem(source, refToposolidCurveEdgeCondition);
        }

        /// <summary>
        /// Returns -1 for a missing parameter, so callers treat absence like any value below 1.
        /// </summary>
        private int CurveEdgeCondition(Element elem)
        {
            var parameter = elem.get_Parameter(BuiltInParameter.TOPOSOLID_VOID_CURVE_CONDITION);
            if (parameter is null)
                return -1;

            return parameter.AsInteger();
        }

        /// <summary>
        /// Does nothing on elements without the parameter instead of throwing.
        /// </summary>
        private void SetCurveEdgeConditionToElem(Element elem, int value)
        {
            var parameter = elem.get_Parameter(BuiltInParameter.TOPOSOLID_VOID_CURVE_CONDITION);

            if (parameter is null)
                return;

            parameter.Set(value);
        }

        /// <summary>
        /// Returns null when creation fails, because CreateIniToposolid catches the error;
        /// CreateToposolidThrowPoints relies on that null to try its convex hull fallback.
        /// </summary>
        public Toposolid CreateFromPoints(Document doc, IList<XYZ> points)
        {
            _doc = doc;
            var toposolidId = GetToposolidTypeId();
            // If the id does not resolve to a ToposolidType this is null, and reading its Id
            // inside CreateIniToposolid's try ends in a null result.
            var toposolidType = _doc.GetElement(toposolidId) as ToposolidType;

            var levelId = _propertiesManager.GetCurrentProperties().LevelId;

            var toposolid = CreateIniToposolid(points, toposolidType, levelId);

            return toposolid;
        }

        private ElementId GetToposolidTypeId()
        {
            return _propertiesManager.GetReferenceSurfaceTypeId();
        }

        public Toposolid CreateFromLoops(Document doc, IList<CurveLoop> loops)
        {
            _doc = doc;
            var toposolidTypeId = _propertiesManager.GetReferenceSurfaceTypeId();

            var levelId = _propertiesManager.GetCurrentProperties().LevelId;
            var toposolidType = _doc.GetElement(toposolidTypeId) as ToposolidType;

            // A type lookup that is not a ToposolidType is passed on as InvalidElementId.
            var toposolid = Toposolid.Create(_doc, loops, toposolidType?.Id ?? ElementId.InvalidElementId, levelId);

            return toposolid;
        }

        public Toposolid CreateFromLoopsAndPoints(Document doc, IList<CurveLoop> loops, IList<XYZ> points)
        {
            _doc = doc;
            var toposolidTypeId = _propertiesManager.GetReferenceSurfaceTypeId();

            var levelId = _propertiesManager.GetCurrentProperties().LevelId;
            var toposolidType = _doc.GetElement(toposolidTypeId) as ToposolidType;

            var toposolid = Toposolid.Create(_doc, loops, points, toposolidType?.Id ?? ElementId.InvalidElementId, levelId);
            _toposolidMissedPointsAdder.AddMissedPoints(toposolid, points);
            return toposolid;
        }

        /// <summary>
        /// The aligner computes the extra points from both toposolids before the curve condition is
        /// changed and the points are drawn into the adjusted one.
        /// </summary>
        public void Adjust(Toposolid referenceToposolid, Toposolid toposolidToAdjust)
        {
            var additionalPoints = GetAdditionalPoints(referenceToposolid, toposolidToAdjust); 

            SetCurveEdgeCondition(toposolidToAdjust, referenceToposolid);

            AddAdtionalPoints(toposolidToAdjust, additionalPoints);
        }

        /// <summary>
        /// Uses the stored document, so Init or another setter must have run. The boundary is a
        /// fixed quadrilateral at elevation 0.
        /// </summary>
        public Toposolid CreateSimpleToposolid(ElementId typeId)
        {
            var level = _propertiesManager.GetCurrentProperties().LevelId;

            var loops = CreateTestLoops();

            return Toposolid.Create(_doc, loops, typeId, level);
        }

        /// <summary>
        /// With no loops, only the point paths are used. Otherwise loops and points are created
        /// together; any exception there falls back to a loops-only toposolid with the points drawn
        /// in through the shape editor. The doc argument is not read; the stored document is used.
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

        public Toposolid CreateFromTopography(IList<XYZ> points)
        {
            // A temporary topography surface is built from the points only to be converted; it is
            // deleted once the toposolid exists.
            var topography = TopographySurface.Create(_doc, points);
            var toposolidTypeId = GetToposolidTypeId();

            var levelId = _propertiesManager.GetCurrentProperties().LevelId;

            var toposolid = Toposolid.CreateFromTopographySurface(_doc, topography.Id, toposolidTypeId, levelId);
            _toposolidMissedPointsAdder.AddMissedPoints(toposolid, points);
            _doc.Delete(topography.Id);
            return toposolid;
        }

        /// <summary>
        /// Returns null when the loops produce no toposolid, so no shape editing is attempted.
        /// </summary>
        private Toposolid CreateToposolidThrowLoopsAndAddPoints(IList<XYZ> points, IList<CurveLoop> loops)
        {
            var toposolid = CreateFromLoops(_doc, loops);

            if (toposolid is null)
                return null;

            AddAdtionalPoints(toposolid, points);
            return toposolid;
        }

        private Toposolid CreateToposolidThrowPointsAndLoops(IList<XYZ> points, IList<CurveLoop> loops)
        {
            return CreateFromLoopsAndPoints(_doc, loops, points);
        }

        private Toposolid CreateToposolidThrowPoints(IList<XYZ> points)
        {
            var toposolid = CreateFromPoints(_doc, points);
            // Falls back to a convex hull boundary only when plain point creation returned null.
            toposolid ??= CreateFromPointsAndConvexHullBorder(_doc, points);
            return toposolid;
        }

        private Toposolid CreateFromPointsAndConvexHullBorder(Document doc, IList<XYZ> points)
        {
            try
            {
                // Any exception from the hull or from creation is swallowed and turns into a null
                // result.
                var dataCopierConvexHull = IoCContainer.ResolveMain<IConvexHullCreator>().Get(doc, points);
                var borders = GetBorders(dataCopierConvexHull);
                // The hull points, flattened, give the boundary; all survey points, with their
                // elevations, are the interior points.
                var toposolid = CreateFromLoopsAndPoints(_doc, borders, points);
                return toposolid;
            }
            catch
            {
                return null;
            }
        }

        private IList<CurveLoop> GetBorders(IList<XYZ> points)
        {
            // Hull points are flattened to elevation 0 so the boundary lies in plan, then passed
            // through the container's comparer in XY mode before being joined.
            var xyzes = points.Select(s => s.SetElevation(0)).ToList();
            IList<XYZ> borders =
                IoCContainer.ResolveMain<IRTreeXYZComparer>().InitialiseAndDistinct(xyzes, XYZComparisonTypesEnum.XY, true);
            var loop = new CurveLoop();

            // The last index wraps to 0 to close the loop. With 4 points the segments are 0-1,
            // 1-2, 2-3 and 3-0, each starting where the previous one ended, as CurveLoop.Append
            // needs.
            for (int i = 0; i < borders.Count; i++)
            {
                var point = i != borders.Count - 1 ? i + 1 : 0;
                loop.Append(Line.CreateBound(borders[i], borders[point]));
            }

            return new List<CurveLoop> { loop };
        }

        private IList<CurveLoop> CreateTestLoops()
        {
            var points1 = new List<XYZ>
            {
                XYZ.Zero,
                XYZ.BasisX,
                new XYZ(10, 10, 0),
                XYZ.BasisY
            };

            var lines = new List<Line>();
            // Same wrap-around as GetBorders: the fourth point connects back to the origin.
            for (int i = 0; i < points1.Count; i++)
            {
                var point = i != points1.Count - 1 ? i + 1 : 0;
                lines.Add(Line.CreateBound(points1[i], points1[point]));
            }

            return new List<CurveLoop> { CurveLoop.Create(lines.Cast<Curve>().ToList()) };
        }

        private void AddAdtionalPoints(Toposolid toposolid, IList<XYZ> additionalPoints)
        {
            // The editor is disposed at the end of the method. A disabled editor is enabled and
            // the document regenerated before any points are added.
            using var slabShapeEditor = toposolid.GetSlabShapeEditor();
            if (!slabShapeEditor.IsEnabled)
            {
                slabShapeEditor.Enable();
                _doc.Regenerate();
            }

            // The version check chooses between one bulk AddPoints call and drawing the points one
            // at a time.
            if (IoCContainer.ResolveMain<IVersionChecker>().IsPluralAddingPointsAvailable())
                AddPointsPlural(slabShapeEditor, additionalPoints);
            else
                AddPointsPointByPoint(slabShapeEditor, additionalPoints);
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
        /// If Toposolid.Create throws, the variable stays null and nothing is deleted. If the later
        /// point adding throws, the created toposolid is deleted so a half-finished element is not
        /// left behind, and null is returned.
        /// </summary>
        private Toposolid CreateIniToposolid(IList<XYZ> points, ToposolidType toposolidType, ElementId levelId)
        {
            Toposolid toposolid = null;
            try
            {
                toposolid = Toposolid.Create(_doc, points, toposolidType.Id, levelId);
                _toposolidMissedPointsAdder.AddMissedPoints(toposolid, points);
                return toposolid;
            }
            catch
            {
                if (toposolid != null)
                    _doc.Delete(toposolid.Id);
                return null;
            }
        }

        private void Initialise(Toposolid toposolid)
        {
            // Takes the document from the given toposolid, replacing any document stored earlier.
            _doc = toposolid.Document;
        }
    }
}
