/*
 * Places a temporary sample of a given element type into a Revit document, building any host it
 * needs (a wall, a ceiling, a level or a line) around a shared anchor point away from existing
 * elements. Callers first get the shared instance through Create, then call the static
 * CreateFamilyInstance, which forwards to it. CreateInstances picks a placement routine from the
 * family's placement type, or hands non-family types to ElementTypePlacer. The host wall and
 * ceiling are cached in fields and reused while still valid. Dispose or ClearCreator deletes those
 * hosts and clears the shared instance and the Initilized flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using PluginLib.Extensions;
using PluginLib.Transact;
using UntilRevit2020;
using AfterRevit2020;

namespace PluginLib.Utils
{
    public class StabFamilyCreator : IDisposable
    {
        /// <summary>
        /// Shared instance returned by Create and used by CreateFamilyInstance; it is cleared by
        /// Dispose.
        /// </summary>
        private static StabFamilyCreator _creator;
        private readonly Document _doc;
        private Wall _wall;
        private Ceiling _ceiling;
        /// <summary>
        /// Static flag that the constructor sets to true and Dispose resets to false.
        /// </summary>
        private static bool _initilized;

        private StabFamilyCreator(Document doc)
        {
            _doc = doc;
            Initilized = true;
        }

        /// <summary>
        /// Computed once, from the active UI document, when the class is first initialized; every
        /// placement point and host line is anchored here.
        /// </summary>
        public static XYZ Zero = GetFarPoint();

        public static XYZ GetFarPoint()
        {
            var point = new XYZ(999, 999, 0);
            var outLine = point.CreateBBInPt(100);

            var lsE = RevitContext.GetUIApplication().ActiveUIDocument.Document.GetCollector()
                .WherePasses(new BoundingBoxIntersectsFilter(outLine)).ToElements();
            // True when at least one element's box meets the outline around (999, 999, 0); in that
            // case the mirrored point (-999, -999, 0) is returned without being checked.
            var isEmpty = lsE.Count > 0;

            if (isEmpty)
                return new XYZ(-999, -999, 0);
            else
                return point;
        }

        public static bool Initilized
        {
            get { return _initilized; }
            set { _initilized = value; }
        }

        /// <summary>
        /// Set for each call: _elType in CreateInstances for families and _view on every call. The
        /// placement routines read these fields instead of taking parameters.
        /// </summary>
        private ElementType _elType;
        private View _view;

        /// <summary>
        /// Returns the placed elements with the instance first and any host it created after it.
        /// </summary>
        private List<Element> CreateInstances(ElementType elType, View view)
        {
            _view = view;
            List<Element> lsE = null;
            var family = elType as FamilySymbol;
            if (family != null)
            {
                _elType = family;
                // Revit requires a symbol to be active before an instance of it can be placed.
                if (!family.IsActive) family.Activate();

                switch (family.Family.FamilyPlacementType)
                {
                    case FamilyPlacementType.OneLevelBased:
                        lsE = CreatePointLineBasedFamilyInstance();
                        break;
                    case FamilyPlacementType.OneLevelBasedHosted:
                        lsE = CreatePointWorkPlaneBasedFamilyInstance();
                        break;
                    case FamilyPlacementType.TwoLevelsBased:
                        lsE = CreatePointOneLevelBasedHostedFamilyInstance();
                        break;
                    case FamilyPlacementType.ViewBased:
                        lsE = CreatePointOneLevelBasedFamilyInstance();
                        break;
                    case FamilyPlacementType.WorkPlaneBased:
                        lsE = CreateFaceBasedFamilyInstance();
                        break;
                    case FamilyPlacementType.CurveBased:
                        lsE = CreateFamilyInstanceCurveD();
                        break;
                    case FamilyPlacementType.CurveBasedDetail:
                        // Nothing is placed for this type, so the caller gets an empty list.
                        lsE = CreateEmptyFamilyInstanceList();
                        break;
                    case FamilyPlacementType.CurveDrivenStructural:
                        lsE = CreateFamilyInstanceCurveDs();
                        break;
                    case FamilyPlacementType.Adaptive:
                        lsE = CreateFamilyInstanceCurveBasedDetail();
                        break;
                    case FamilyPlacementType.Invalid:
                        lsE = null;
                        break;
                    default:
                        StateGuard.ThrowInvalidState();
                        break;
                }
            }
            else
            {
                // Types that are not family symbols are placed by ElementTypePlacer in the type's
                // own document.
                lsE = new ElementTypePlacer(elType.Document).CreateElements(elType, view);
            }
            
            // With two or more elements, the last one, such as the host wall or ceiling, is hidden
            // in the view when it can be, leaving only the sample visible. For example, {instance,
            // wall} has a count of 2, so the wall is hidden.
            if (lsE.Count > 1)
            {
                var hide = new List<Element> { lsE.LastOrDefault() }
                    .Where(e => e != null)
                    .Where(e => e.CanBeHidden(_view))
                    .Select(c => c.Id).ToList();

                if (hide.Any()) _view.HideElements(hide);
            }

            return lsE;
        }

        private List<Element> CreateFamilyInstanceCurveBasedDetail()
        {
            var fins = CreatePointLineBasedFamilyInstance();
            return fins;
        }

        private List<Element> CreateEmptyFamilyInstanceList()
        {
            var fins = new List<Element>();
            return fins;
        }

        private List<Element> CreateFamilyInstanceCurveD()
        {
            // Places the instance along a line of length 30 through Zero, as a non-structural
            // element on the lowest level.
            Curve line = CreateModel(30);
            var fInd = _doc.Create.NewFamilyInstance(line, (FamilySymbol)_elType, GetLevel(),
                StructuralType.NonStructural);
            var fins = new List<Element> { fInd };
            return fins;
        }

        private List<Element> CreateFamilyInstanceCurveDs()
        {
            var line = CreateModel(30);
            // Same line as the non-structural curve case, but placed as a structural beam.
            var fInd = _doc.Create.NewFamilyInstance(line, (FamilySymbol)_elType, GetLevel(),
                StructuralType.Beam);
            var fins = new List<Element> { fInd };
            return fins;
        }

        private List<Element> CreateFaceBasedFamilyInstance()
        {
            var wall = CreateWall();
            // Keeps the wall solids that have positive volume, orders them by volume and uses the
            // largest one, then its planar face with the largest area.
            var solids = GeometryExtraction.GetAllSolids(wall, null, false)
                .Where(c => c.Volume > 0)
                .OrderBy(c => c.Volume)
                .ToList();
            var face = solids.Last().Faces.Cast<PlanarFace>()
                .OrderBy(c => c.Area)
                .Last();
            var point = face.GetMid();
            // Hosts the instance on that face at its middle point, with BasisX as the reference
            // direction.
            var fInd = _doc.Create.NewFamilyInstance(face, point, XYZ.BasisX, (FamilySymbol)_elType);
            var fins = new List<Element> { fInd, wall };
            return fins;
        }

        private List<Element> CreatePointOneLevelBasedFamilyInstance()
        {
            // View-based placement puts the instance at Zero inside the current view.
            var fInd = _doc.Create.NewFamilyInstance(Zero, (FamilySymbol)_elType, _view);
            var fins = new List<Element> { fInd };
            return fins;
        }

        private List<Element> CreatePointOneLevelBasedHostedFamilyInstance()
        {
            var level = GetLevel();
            FamilyInstance fInd = default;
            // Chooses the helper by host version: below 2024 it uses the UntilRevit2020 helper,
            // otherwise the AfterRevit2020 one, both with the same arguments.
            if (int.Parse(_doc.Application.VersionNumber) < 2024)
                fInd = UntilRevit2020.RevitApiOverrideUntil2020.CreateFamilyInstance(Zero, (FamilySymbol)_elType,
                    level, StructuralType.NonStructural);
            else
                fInd = AfterRevit2020.RevitApiOverrideAfter2020.CreateFamilyInstance(Zero, (FamilySymbol)_elType, level,
                    StructuralType.NonStructural);
            // If setting either parameter fails, including when a parameter is missing, the error
            // is logged with the symbol id and the instance is still returned.
            try
            {
                fInd.get_Parameter(BuiltInParameter.HOST_ID_PARAM).Set(10);
                fInd.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM).Set(level.Id);
            }
            catch (Exception e)
            {
                Log.LogError(e, $@"禁止族类别为{fInd.Symbol.Id}");
            }

            var fins = new List<Element> { fInd };
            return fins;
        }

        private List<Element> CreatePointWorkPlaneBasedFamilyInstance()
        {
            var family = (FamilySymbol)_elType;
            Element wall = null;
            FamilyInstance fInd = null;
            var type = family.Family.get_Parameter(BuiltInParameter.SPECIFICATION_TYPE_ID_PARAM);
            // Hosts on a wall only when the family's specification type text equals this exact
            // string; any other value hosts on a ceiling.
            if (type.AsValueString().Equals(@"结构 > 墙体"))
                wall = CreateWall();
            else
                wall = CreateCeil();
            var point = GetMidPoint(wall);
            fInd = _doc.Create.NewFamilyInstance(point, family, wall, StructuralType.NonStructural);
            var level = GetLevel();
            var f = fInd.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            if (!f.IsReadOnly) f?.Set(level.Id);
            // Regenerates so that the location reflects the reference level before it is read.
            _doc.Regenerate();
            var cPoint = (fInd.Location as LocationPoint).Point;
            var dis = cPoint.Z - level.ProjectElevation;
            // Moves the instance by -dis so it sits on the level. For example, Z = 10 on a level
            // at 0 gives dis = 10, which moves it down by 10; offsets within 1e-3 are left alone.
            if (!dis.AlmostEqual(0, 1e-3))
                ElementTransformUtils.MoveElement(_doc, fInd.Id, XYZ.BasisZ * dis * -1);
            var fins = new List<Element> { fInd, wall };
            return fins;
        }
       

        private XYZ GetMidPoint(Element ele)
        {
            BoundingBoxXYZ bb = ele.get_BoundingBox(null);
            // Centre of the bounding box. For example, min (0,0,0) and max (40,2,20) give
            // (20,1,10).
            var mainPoint = (bb.Max - bb.Min) / 2 + bb.Min;
            return mainPoint;
        }

        private List<Element> CreatePointLineBasedFamilyInstance()
        {
            var level = GetLevel();
            // Placed at Zero with the lowest level as host.
            var fInd = _doc.Create.NewFamilyInstance(Zero, (FamilySymbol)_elType, (Element)level, StructuralType.NonStructural);
            var fins = new List<Element> { fInd };
            return fins;
        }

        private Level GetLevel()
        {
            // Lowest level by ProjectElevation, or null if the document has none.
            var level = _doc.GetCollector<Level>()
                .OrderBy(c => c.ProjectElevation)
                .FirstOrDefault();
            return level;
        }

        private Level GetLevel(double x, double y)
        {
            // Lowest level strictly between x and y. For example, levels at 0, 5 and 10 with x=0
            // and y=10 give 5.
            var level = _doc.GetCollector<Level>()
                .Where(c => c.ProjectElevation > x && c.ProjectElevation < y)
                .OrderBy(c => c.ProjectElevation)
                .FirstOrDefault();
            return level;
        }

        private Level GetLevelSecond()
        {
            // Second-lowest level; the indexer throws when there are fewer than two levels.
            var level = _doc.GetCollector<Level>()
                .OrderBy(c => c.ProjectElevation)
                .ToList()[1];
            return level;
        }

        private Wall CreateWall()
        {
            // Reuses the cached wall unless it was never made or has been deleted.
            if (_wall == null || !_wall.IsValidObject)
            {
                var line = CreateModel(40);
                // Among basic wall types it takes the first with positive width, otherwise the
                // thinnest.
                var addType = _doc.GetCollector().OfClass(typeof(WallType)).OfType<WallType>()
                    .Where(c => c.Kind.Equals(WallKind.Basic)).ToList();
                var wType = addType.FirstOrDefault(c => c.Width > 0);
                if (wType == null) wType = addType.OrderBy(c => c.Width).FirstOrDefault();
                // The wall is 40 long on the lowest level, with height 20, base offset 0, not
                // flipped and not structural.
                _wall = Wall.Create(_doc, line, wType.Id, GetLevel().Id, 20, 0, false, false);
                _wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM)?.Set(20);
                // Regenerates so the wall's geometry and bounding box are ready for hosting and
                // solid extraction.
                _doc.Regenerate();
            }

            return _wall;
        }

        private Ceiling CreateCeil()
        {
            if (_ceiling == null || !_ceiling.IsValidObject)
            {
                // Uses the first ceiling type in the document.
                var cl = new FilteredElementCollector(_doc).OfClass(typeof(CeilingType)).Cast<CeilingType>()
                    .FirstOrDefault();
                _ceiling =
                    new ElementTypePlacer(_doc).CreateCeiling(cl) as Ceiling;
                _doc.Regenerate();
            }

            return _ceiling;
        }

        private Curve CreateModel(double lenth)
        {
            Curve line = Line.CreateBound(Zero.MoveXyzByVector(XYZ.BasisX, lenth / 2),
                Zero.MoveXyzByVector(XYZ.BasisX, -lenth / 2));
            return line;
        }

        public static StabFamilyCreator Create(Document doc)
        {
            bool flg;
            // Makes a new instance only when none exists or its document is no longer valid. While
            // the cached one is valid, the doc passed in is ignored.
            flg = _creator == null ||
                  _creator._doc?.IsValidObject != true;

            if (flg)
                _creator = new StabFamilyCreator(doc);
            return _creator;
        }

        public static List<Element> CreateFamilyInstance(ElementType symb, View view)
        {
            // Create must be called first; otherwise this throws a plain Exception.
            if (_creator == null) throw new Exception(@"初始化");
            var fins = _creator.CreateInstances(symb, view);
            return fins;
        }

        /// <summary>
        /// Clears the shared reference first, then deletes each still-valid host in its own
        /// transaction opened with TrAction.Commit.
        /// </summary>
        public void Dispose()
        {
            _creator = null;
            if (_wall?.IsValidObject == true)
                using (var tr = _wall.Document.StartTransaction(@"删除", TrAction.Commit))
                {
                    _wall.Document.Delete(_wall.Id);
                }

            _wall = null;
            if (_ceiling?.IsValidObject == true)
                using (var tr = _ceiling.Document.StartTransaction(@"删除", TrAction.Commit))
                {
                    _ceiling.Document.Delete(_ceiling.Id);
                }

            _ceiling = null;
            Initilized = false;
        }

        /// <summary>
        /// Disposes the shared instance if there is one; Dispose already clears _creator itself.
        /// </summary>
        public static void ClearCreator()
        {
            if (_creator != null)
            {
                _creator.Dispose();
                _creator = null;
            }
        }
    }
}
