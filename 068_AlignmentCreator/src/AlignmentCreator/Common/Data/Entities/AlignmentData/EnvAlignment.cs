/*
 * Holds one alignment's path, cross sections and the 3D geometry derived from them, and draws its
 * trajectory as colored shapes. The constructor that takes an existing element loads its stored
 * cross sections and calls Build. Build makes an AlignmentStructure either from HorizontalCurves
 * or from the element's JSON, moved by that JSON's general transform. RebuildCrossSectionGeometry
 * sweeps solids between consecutive cross sections into ReferenceSurfaceGeometry and SideEdges,
 * and Flip mirrors section positions before rebuilding. CreateColoredPresentationCurves reads
 * Structure.TrajectoryCurves, so Build must have set Structure first.
 */
using PointCloudAnalyzer.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry.Curves;
using AlignmentCreator.Storages;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using System;
using System.Collections.Generic;
using System.Linq;
namespace AlignmentCreator.Common.Data.Entities.AlignmentData
{
    using CrossSection = AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection; // the tool's cross section, not the global CrossSection namespace of another part
    /// <summary>
    ///     Represent entity of alignment.
    /// </summary>
    public class EnvAlignment
    {
        /// <summary>
        ///     Entity unuque Id.
        /// </summary>
        public Guid Guid;
        /// <summary>
        ///     Related corridor.
        /// </summary>
        public object Instance; //Alignment / Corridor
        /// <summary>
        /// Path geometry queried by normalized parameter; stays null until a Build call gets far
        /// enough to create it.
        /// </summary>
        public AlignmentStructure Structure;
        public List<ControlledCurve> ControlledCurves = new List<ControlledCurve>();
        public List<DrawingPoint> DrawingControlPoints = new List<DrawingPoint>();
        /// <summary>
        /// Input for a new alignment: Build chains these into curve loops and uses only the first
        /// non-empty loop.
        /// </summary>
        public List<Curve> HorizontalCurves = new List<Curve>();
        /// <summary>
        /// Set only by Build for an existing element, parsed from its JSON and then moved by the
        /// JSON's own general transform.
        /// </summary>
        public RootJson RootJson;
        public bool IsReversed = false;
        /// <summary>
        /// True from the parameterless constructor, false when wrapping an existing element.
        /// </summary>
        public bool IsNewInstance = true;
        /// <summary>
        /// Each section sits at a NormalizedParameter from 0 to 1 along Structure;
        /// RebuildCrossSectionGeometry leaves this list sorted by that value.
        /// </summary>
        public List<CrossSection> CrossSections = new List<CrossSection>();
        /// <summary>
        /// Output of RebuildCrossSectionGeometry: the valid span solids plus any end-cap geometry.
        /// </summary>
        public List<GeometryObject> ReferenceSurfaceGeometry = new List<GeometryObject>();
        /// <summary>
        /// Curves collected during RebuildCrossSectionGeometry, including the edges of end-cap
        /// solids, drawn with the gray line style when it exists.
        /// </summary>
        public List<Curve> SideEdges = new List<Curve>();


        /// <summary>
        ///     Create new EnvAlignment class instance
        /// </summary>
        public EnvAlignment()
        {
            // Every instance gets a fresh id, even when it wraps an element that was loaded
            // before.
            Guid = Guid.NewGuid();
            IsNewInstance = true;
        }

        /// <summary>
        ///     Create new EnvAlignment class instance
        /// </summary>
        public EnvAlignment(object alignment)
        {
            Guid = Guid.NewGuid();
            Instance = alignment;
            IsNewInstance = false;
            // Cross sections are loaded before Build because Build walks this list.
            CrossSections = AlignmentStorage.GetCrossSections(alignment.Element());
            Build();
        }

        /// <summary>
        ///     Build real geometry of EnvAlignment
        /// </summary>
        public void Build()
        {
            // The "!= true" test sends a null Instance, a null element and a deleted or invalid
            // element alike down the new-alignment branch.
            if (Instance?.Element()?.IsValidObject != true)
            {
                //новый альняемент
                var horizontalCurves = CurveFunctions
                    .CreateCurveLoops(HorizontalCurves.Select(x => (Curve)x).ToList()).Where(x => x.Any())
                    .FirstOrDefault();
                // If no non-empty loop can be formed, Build stops and leaves Structure as it was.
                if (horizontalCurves is null)
                    return;
                Structure = new AlignmentStructure(horizontalCurves);
            }
            else
            {
                //редактируемый Альняемент
                var jsonstr = Instance is null ? null : AlignmentFactory.GetJSON(Instance);
                // Empty or whitespace JSON ends Build without touching Structure or RootJson.
                if (string.IsNullOrWhiteSpace(jsonstr))
                    return;
                RootJson = RootJson.GetFrom(jsonstr);
                try
                {
                    // A missing general transform falls back to Identity. Any exception while
                    // transforming is swallowed, so the structure is then built from the
                    // untransformed data.
                    var transform = RootJson?.GetGeneralTransform();
                    transform = transform is null ? Transform.Identity : transform;
                    RootJson?.Transform(transform);
                }
                catch (Exception)
                {
                    // ignored
                }

                // The structure takes both the horizontal curves and the vertical profile curves
                // from the JSON core component.
                Structure = new AlignmentStructure(RootJson.CoreComponent.curveGeometry.horizontalGeometry.curves,
                    RootJson.CoreComponent.curveGeometry.profileGeometry.curves);
            }

            // Each section is located on the structure by its normalized parameter.
            foreach (var item in CrossSections)
            {
                var point = Structure?.GetPointByNormalizatedParameter(item.NormalizedParameter, out _);
                // A section whose point cannot be found ends the whole loop, not just that
                // section.
                if (point is null)
                    return;
                // Sections without a profile loop are skipped.
                if (!item.Profile?.ProfileLoop?.Any() is true)
                    continue;
                var oriented_profile = CurveLoop.CreateViaTransform(item.Profile.ProfileLoop,
                    Transform.CreateTranslation(point));
                var direction = Structure?.GetDirectionAtNormalizedParameter(item.NormalizedParameter);
                var angle = Math.Atan2(XYZ.BasisY.Y - direction.Y, XYZ.BasisY.X - direction.X) * 2;
                oriented_profile = CurveLoop.CreateViaTransform(oriented_profile,
                    Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, point));
            }
        }

        /// <summary>
        ///     Convert the alignment into reversed alignment.
        /// </summary>
        public void Flip()
        {
            // Reversing the path mirrors every position, so a section at 0.25 moves to 0.75.
            Structure?.Flip();
            foreach (var item in CrossSections)
            {
                item.NormalizedParameter = 1 - item.NormalizedParameter;
            }

            // The solids and edges depend on section order and position, so they are rebuilt after
            // the mirror.
            RebuildCrossSectionGeometry();
        }

        /// <summary>
        ///     Rebuild the geometry of Alignment CrossSections
        /// </summary>
        public void RebuildCrossSectionGeometry(bool needShowMessages = true)
        {
            // With no sections, both outputs are reset to empty lists so stale geometry is not
            // kept.
            if (!CrossSections.Any())
            {
                ReferenceSurfaceGeometry=new List<GeometryObject>();
                SideEdges=new List<Curve>();
                return;
            }
            CrossSections = CrossSections.OrderBy(x => x.NormalizedParameter).ToList();
            // These flags mark a lone AlignToEdge section exactly at the start or the end. Later
            // each is passed to the cap at the opposite end: the start flag to the cap at 1 and
            // the end flag to the cap at 0.
            bool isSingleStartAlignToEdge = (CrossSections.Count.Equals(1) &&
                          CrossSections.First().Profile.ProfileType.Equals(Enums.ProfileType.AlignToEdge) &&
                          CrossSections.First().NormalizedParameter.Equals(0));
            bool isSingleEndAlignToEdge = (CrossSections.Count.Equals(1) &&
                          CrossSections.First().Profile.ProfileType.Equals(Enums.ProfileType.AlignToEdge) &&
                          CrossSections.First().NormalizedParameter.Equals(1));
            
            // Working copy padded out to 0 and 1; moved or added sections are clones, so the
            // entries in CrossSections keep their positions.
            var outerCrossSections = CrossSections.ToList();
            // A single section, say at 0.4, becomes two clones at 0 and 1, so one span covers the
            // whole alignment with that profile.
            if (outerCrossSections.Count == 1)
            {
                outerCrossSections[0]=outerCrossSections[0].Clone();
                outerCrossSections[0].NormalizedParameter = 0;
                var outerCrossSection = outerCrossSections[0].Clone();
                outerCrossSection.NormalizedParameter = 1;
                outerCrossSections.Add(outerCrossSection);
            }
            else
            {
                // Otherwise the ends are padded with copies, using an exact comparison against 0
                // and 1: sections at 0.2 and 0.7 give 0 (copy of 0.2), 0.2, 0.7 and 1 (copy of
                // 0.7).
                if (!outerCrossSections.Any(x=>x.NormalizedParameter.Equals(0)))
                {
                    outerCrossSections.Insert(0, outerCrossSections.First().Clone());
                    outerCrossSections.First().NormalizedParameter = 0;
                }
                if (!outerCrossSections.Any(x=>x.NormalizedParameter.Equals(1)))
                {
                    outerCrossSections.Add(outerCrossSections.Last().Clone());
                    outerCrossSections.Last().NormalizedParameter = 1;
                }
                
            }
            outerCrossSections = outerCrossSections.OrderBy(x => x.NormalizedParameter).ToList();

            // Warnings are gathered across all spans and shown once at the end.
            bool is_oops = false;
            bool is_cant_rotate = false;

            List<GeometryObject> volumes = new List<GeometryObject>();

            // Each neighbouring pair is one span, so n padded sections give n-1 spans.
            for (int i = 0; i < outerCrossSections.Count - 1; i++)
            {
                
                // A span that starts at a BreakPoint produces no solid, which leaves a gap up to
                // the next section.
                if (outerCrossSections[i].Profile.ProfileType.Equals(Enums.ProfileType.BreakPoint))
                {
                    continue;
                }

                // Boundary loop between the two sections. A null or empty loop skips the span.
                CurveLoop line_profile =
                    new CrossSectionSolidBuilder(this, false)
                        .BuildSectionBoundary(this, outerCrossSections[i], outerCrossSections[i + 1]);
                if (line_profile is null || !line_profile.Any())
                    continue;
                List<GeometryObject> line_profileGeo = new List<GeometryObject>();
                // If CreateSolids throws, the span adds nothing and the loop moves on to the next
                // pair.
                try
                {
                    // The loop's curve start fractions from GetParameters are passed along. The
                    // out flags report that a solid could not be rotated or that an intersection
                    // occurred.
                    line_profileGeo = new CrossSectionSolidBuilder(this, false).CreateSolids(this, line_profile,
                        outerCrossSections[i].Profile, outerCrossSections[i + 1].Profile, GetParameters(line_profile), out bool is_cr,
                        out bool is_iss);
                    if (!is_cant_rotate && is_cr)
                    {
                        is_cant_rotate = true;
                    }

                    if (!is_oops && is_iss)
                    {
                        is_oops = true;
                    }
                }
                catch
                {
                }

                volumes.AddRange(line_profileGeo);
            }

            CrossSections = CrossSections.OrderBy(x => x.NormalizedParameter).ToList();
            // Invalid geometry objects are dropped. Curves added to volumes after this point reach
            // only SideEdges.
            ReferenceSurfaceGeometry = volumes.Where(x => x.IsValidObject).ToList();

            if (outerCrossSections.Any())
            {
                // An AlignToEdge section at the start gets extra cap geometry. The cap's solids go
                // to ReferenceSurfaceGeometry and their edges, as curves, go to SideEdges.
                if (outerCrossSections.First().NormalizedParameter == 0 &&
                    outerCrossSections.First().Profile.ProfileType == Enums.ProfileType.AlignToEdge)
                {
                    var leftVolumes = new CrossSectionBuilder(this)
                        .GetCrossSectionGeometry(outerCrossSections.First(), isSingleEndAlignToEdge);
                    ReferenceSurfaceGeometry.AddRange(leftVolumes);
                    var leftEdges = leftVolumes.OfType<Solid>()
                        .SelectMany(x => x.Edges.Cast<Edge>().Select(edge => edge.AsCurve())).ToList();
                    volumes.AddRange(leftEdges);
                }

                if (outerCrossSections.Last().NormalizedParameter == 1 &&
                    outerCrossSections.Last().Profile.ProfileType == Enums.ProfileType.AlignToEdge)
                {
                    var rightVolumes = new CrossSectionBuilder(this)
                        .GetCrossSectionGeometry(outerCrossSections.Last(), isSingleStartAlignToEdge);
                    ReferenceSurfaceGeometry.AddRange(rightVolumes);
                    var rightEdges = rightVolumes.OfType<Solid>()
                        .SelectMany(x => x.Edges.Cast<Edge>().Select(edge => edge.AsCurve())).ToList();
                    volumes.AddRange(rightEdges);
                }
            }

            // Holds every Curve in volumes, which covers span output that is a curve and the cap
            // edges.
            SideEdges = volumes.OfType<Curve>().ToList();
            // The gray style is applied only when its element still exists in the document.
            if (AlignmentSetup.GrayLineStyle.Item2?.IsValidObject is true)
            {
                foreach (Curve volumesCurve in SideEdges)
                {
                    volumesCurve.SetGraphicsStyleId(AlignmentSetup.GrayLineStyle.Item2.Id);
                }
            }

            // Messages appear only if some geometry was produced and the caller allows them.
            if (is_cant_rotate && ReferenceSurfaceGeometry.Any() && needShowMessages)
            {
                FailureDefinitions.ShowInfoMessage(AlignmentSetup.Document, FailureDefinitions.SOLID_NOT_ROTATE_Str_3009);
            }

            if (is_oops && ReferenceSurfaceGeometry.Any() && needShowMessages)
            {
                FailureDefinitions.ShowInfoMessage(AlignmentSetup.Document, FailureDefinitions.INSTERSECTION_309);
            }
        }

        /// <summary>
        /// Returns the sorted, distinct fractions of the loop's length at which each curve starts,
        /// together with 0 and 1. For example, curves of length 2, 3 and 5 in a loop of exact
        /// length 10 give [0, 0.2, 0.5, 1].
        /// </summary>
        private List<double> GetParameters(CurveLoop curveLoop)
        {
            var curves = curveLoop.ToList();
            var doubles = new List<double>() { 0, 1 };
            for (var i = 0; i < curves.Count; i++)
            {
                // Sums the approximate lengths of all curves before curve i, which recomputes the
                // prefix for every i.
                var length = Enumerable.Range(0, i).Select(x => curves[x]).Sum(x => x.ApproximateLength);
                var tuple = length / curveLoop.GetExactLength();
                doubles.Add(tuple);
            }

            if (!doubles.Contains(0))
            {
                doubles.Insert(0, 0);
            }

            if (!doubles.Contains(1))
            {
                doubles.Add(1);
            }

            // Values outside 0 to 1 are discarded; they can occur because approximate lengths are
            // divided by the exact total.
            doubles = doubles.Distinct().Where(x=>x<=1 && x>=0).OrderBy(x=>x)
                .GroupBy(x=>x).Select(x=>x.Key)
                .Distinct().ToList();

            return doubles;
        }

        /// <summary>
        ///     Convert EnvAlignment edges to DirectShape
        /// </summary>
        public List<DirectShape> CreateColoredPresentationCurves(Document doc)
        {
            // The UI document supplies the active view and applies overrides on opened views.
            UIDocument uidoc = new UIDocument(doc);

            // A transaction is started only when the document is not already modifiable, and it is
            // committed below only if it was started here.
            Transaction t = new Transaction(doc);
            if (!doc.IsModifiable)
                t.Start(StringTable.Get(-1649594089));

            List<DirectShape> directShapes = new List<DirectShape>();

            // Three groups: applicable curves drawn green, non-applicable curves bright red, and
            // curves of any trajectory not at parameter 0 orange. A curve can fall into the orange
            // group and into one of the others.
            var applicableCurves = Structure.TrajectoryCurves.Where(x => x.isApplicable).SelectMany(x => x.Curves);
            var nonApplicableCurves = Structure.TrajectoryCurves.Where(x => x.isApplicable==false).SelectMany(x => x.Curves);
            var noneZeroCurves = Structure.TrajectoryCurves.Where(x => x.NormalizedParameter != 0).SelectMany(x => x.Curves);

            if (applicableCurves.Any())
            {
                // Each shape is created in its own try, so a failure drops only that color group.
                try
                {
                    DirectShape AxisEdges =
                        DirectShape.CreateElement(doc,
                            new ElementId((BuiltInCategory)(-2001012)));
                    AxisEdges?.SetPresentationType(true);

                    TriangleMeshCache.SetShape(AxisEdges, applicableCurves.Select(x => (GeometryObject)x).ToList());
                    var AxisEdges_OverrideGraphicSettings = new OverrideGraphicSettings();
                    // The element's existing overrides in a valid active view are kept, and only
                    // the line color is changed.
                    if (uidoc?.ActiveGraphicalView?.IsValidObject is true)
                        AxisEdges_OverrideGraphicSettings =
                            uidoc.ActiveGraphicalView.GetElementOverrides(AxisEdges.Id);
                    AxisEdges_OverrideGraphicSettings.SetProjectionLineColor(AlignmentSetup.GreenColor);
                    uidoc.SetOverrideGraphicsOnOpenedViews( AxisEdges, AxisEdges_OverrideGraphicSettings);
                    directShapes.Add(AxisEdges);
                }
                catch
                {
                    // ignored
                }
            }
            if (nonApplicableCurves.Any())
            {
                
                try
                {
                    DirectShape NonApplicableEdges =
                        DirectShape.CreateElement(doc,
                            new ElementId((BuiltInCategory)(-2001012)));
                    NonApplicableEdges?.SetPresentationType(true);
                            
                    TriangleMeshCache.SetShape(NonApplicableEdges, nonApplicableCurves.Select(x => (GeometryObject)x).ToList());
                    var NonApplicableEdges_OverrideGraphicSettings = new OverrideGraphicSettings();
                    if (uidoc?.ActiveGraphicalView?.IsValidObject is true)
                        NonApplicableEdges_OverrideGraphicSettings =
                            uidoc.ActiveGraphicalView.GetElementOverrides(NonApplicableEdges.Id);
                    NonApplicableEdges_OverrideGraphicSettings.SetProjectionLineColor(AlignmentSetup.BrightRedColor);
                    uidoc.SetOverrideGraphicsOnOpenedViews(  NonApplicableEdges, NonApplicableEdges_OverrideGraphicSettings);
                    directShapes.Add(NonApplicableEdges);
                }
                catch
                {
                    // ignored
                }
            }

            if (noneZeroCurves.Any())
            {
                try
                {
                    DirectShape ZeroProfileEdges =
                        DirectShape.CreateElement(doc,
                            new ElementId((BuiltInCategory)(-2001012)));
                    ZeroProfileEdges?.SetPresentationType(true);
                            
                    TriangleMeshCache.SetShape(ZeroProfileEdges, noneZeroCurves.Select(x => (GeometryObject)x).ToList());
                    var ZeroProfileEdges_OverrideGraphicSettings = new OverrideGraphicSettings();
                    if ( uidoc?.ActiveGraphicalView?.IsValidObject is true)
                        ZeroProfileEdges_OverrideGraphicSettings =
                            uidoc.ActiveGraphicalView.GetElementOverrides(ZeroProfileEdges.Id);
                    ZeroProfileEdges_OverrideGraphicSettings.SetProjectionLineColor(AlignmentSetup.OrangeColor);
                    uidoc.SetOverrideGraphicsOnOpenedViews(  ZeroProfileEdges, ZeroProfileEdges_OverrideGraphicSettings);
                    directShapes.Add(ZeroProfileEdges);
                }
                catch
                {
                    // ignored
                }
            }

            directShapes.ForEach(x => x.ReCreateIfNullOrInvalid());

            if (t.HasStarted())
                t.Commit();

            // Only shapes that are still valid after the re-creation pass are returned.
            return directShapes.Where(x => x.IsValidObject!=false).ToList();
        }
    }
}
