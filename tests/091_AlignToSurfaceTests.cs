using System;
using System.Collections.Generic;
using System.Linq;
using AlignToSurface.Entities.Common;
using AlignToSurface.Entities.Filters;
using AlignToSurface.Entities.SelectionProvider;
using AlignToSurface.Entities.SurfaceAligner;
using AlignToSurface.ExternalApplication;
using AlignToSurface.IoC;
using AlignToSurface.Tools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Xunit;

namespace EnvLoader.Tests
{
    public class AlignToSurfaceTests
    {
        // The tool's application starts once per process, as the host starts it: its warning stays defined.
        private static readonly Lazy<UIControlledApplication> Started = new Lazy<UIControlledApplication>(() =>
        {
            var application = new UIControlledApplication();
            Assert.Equal(Result.Succeeded, new ExtApp().OnStartup(application));
            return application;
        });

        private static FailureDefinitionId NoHostWarning => new FailureDefinitionId(new Guid(ProjectGuid.HostDoesntFound));

        // A floor whose top is the square [x, x + 10] x [0, 10] at height z.
        private static Floor FloorAt(Document doc, double x, double z)
        {
            var p = new[] { new XYZ(x, 0, z), new XYZ(x + 10, 0, z), new XYZ(x + 10, 10, z), new XYZ(x, 10, z) };
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                var floor = Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList()) },
                    ElementId.InvalidElementId, ElementId.InvalidElementId);
                t.Commit();
                return floor;
            }
        }

        // A planting element: an instance of a model family placed on one level.
        private static FamilyInstance Plant(Document doc, XYZ point, FamilyPlacementType placement = FamilyPlacementType.OneLevelBased)
        {
            var family = doc.AddElement(new Family { FamilyPlacementType = placement });
            var symbol = doc.AddElement(new FamilySymbol { Family = family, Category = new Category(BuiltInCategory.OST_Planting) });
            return doc.AddElement(new FamilyInstance { Symbol = symbol, Location = new LocationPoint(point) });
        }

        private static XYZ At(Element element) => ((LocationPoint)element.Location).Point;

        [Fact]
        public void Start_DefinesTheWarningOfElementsLeftWithoutHost()
        {
            Assert.NotNull(Started.Value);

            Assert.NotNull(FailureDefinition.Find(NoHostWarning));
        }

        // The selection loop ends when the window's OK is given: the hosts that the view shows are found, and the alignment
        // stops at the licence (nothing moves); with no host in view the warning is posted instead; cancelled, nothing happens.
        [Fact]
        public void Selection_ConfirmedWithHostsInView_StopsAtTheLicenceRefusal_WithoutHostsWarns()
        {
            Assert.NotNull(Started.Value);
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new ViewPlan());
            var plant = Plant(doc, new XYZ(5, 5, 20));
            var uiapp = new UIDocument(doc).Application;
            IoCContainer.MainResolve<IFilterFactory>().Init();
            var state = IoCContainer.MainResolve<ICurrentState>();
            var provider = IoCContainer.MainResolve<ISelectionProvider>();

            state.SelectionMode = SelectionMode.FindMyHost;
            state.Status = Status.Cancel;
            provider.Start(uiapp, new List<Element> { plant });
            Assert.Empty(doc.PostedFailures);

            state.Status = Status.Ok;
            provider.Start(uiapp, new List<Element> { plant });
            Assert.Equal(NoHostWarning, Assert.Single(doc.PostedFailures).FailureDefinitionId);

            FloorAt(doc, 0, 3);
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => provider.Start(uiapp, new List<Element> { plant }));
            Assert.Equal(20, At(plant).Z);
        }

        // Each element goes onto the highest host surface at its plan position, plus the offset, a host in a link included
        // (through a copy made for the run); one with no host under or over it stays, and the warning is posted.
        [Fact]
        public void Aligner_SetsEachElementOnTheHighestHostAtItsPlace_AndWarnsOfThoseWithoutOne()
        {
            Assert.NotNull(Started.Value);
            var doc = new Document();
            var low = FloorAt(doc, 0, 3);
            var high = FloorAt(doc, 0, 8);
            var linkDoc = new Document();
            var linked = FloorAt(linkDoc, 0, 2);
            var link = doc.AddElement(new RevitLinkInstance(linkDoc, Transform.CreateTranslation(new XYZ(100, 0, 0))));
            var above = Plant(doc, new XYZ(5, 5, 20));
            var inLink = Plant(doc, new XYZ(105, 5, 0));
            var nowhere = Plant(doc, new XYZ(50, 50, 3));
            var count = doc.Elements.Count();

            IoCContainer.MainResolve<ISurfaceAligner>().Align(doc, new List<Element> { above, inLink, nowhere },
                new List<Reference> { new Reference(low), new Reference(high), new Reference(linked).CreateLinkReference(link) }, 0.5);

            Assert.Equal(8.5, At(above).Z, 9);
            Assert.Equal(2.5, At(inLink).Z, 9);
            Assert.Equal(3, At(nowhere).Z);
            Assert.Equal(NoHostWarning, Assert.Single(doc.PostedFailures).FailureDefinitionId);
            Assert.Equal(count, doc.Elements.Count());
        }

        // Hosts are floors, roofs, ceilings, stairs, topography and (on the versions that have them) toposolids, in the model or
        // in a link; the elements to align are instances of one-level families.
        [Fact]
        public void Filters_PassHostsInTheModelAndInLinks_AndOneLevelFamiliesToAlign()
        {
            Assert.NotNull(Started.Value);
            var doc = new Document();
            var filters = IoCContainer.MainResolve<IFilterFactory>();
            filters.Init();
            var linkDoc = new Document();
            var linkedFloor = FloorAt(linkDoc, 0, 0);
            var linkedPlant = Plant(linkDoc, XYZ.Zero);
            var link = doc.AddElement(new RevitLinkInstance(linkDoc, Transform.Identity));

            Assert.True(filters.HostElementFilter.PassesFilter(FloorAt(doc, 0, 0)));
            using (var t = new Transaction(doc, "topo"))
            {
                t.Start();
                var topo = Toposolid.Create(doc, new List<CurveLoop> { CurveLoop.Create(new List<Curve> { Line.CreateBound(XYZ.Zero, XYZ.BasisX), Line.CreateBound(XYZ.BasisX, XYZ.BasisY), Line.CreateBound(XYZ.BasisY, XYZ.Zero) }) },
                    doc.AddElement(new ToposolidType(1, false)).Id, ElementId.InvalidElementId);
                Assert.True(filters.HostElementFilter.PassesFilter(topo));
                t.Commit();
            }
            Assert.False(filters.HostElementFilter.PassesFilter(Plant(doc, XYZ.Zero)));
            var host = filters.HostFilter();
            Assert.True(host.AllowElement(link));
            Assert.True(host.AllowReference(new Reference(linkedFloor).CreateLinkReference(link), XYZ.Zero));
            Assert.False(host.AllowReference(new Reference(linkedPlant).CreateLinkReference(link), XYZ.Zero));
            Assert.True(filters.ScatterElementFilter().AllowElement(Plant(doc, XYZ.Zero)));
            Assert.False(filters.ScatterElementFilter().AllowElement(Plant(doc, XYZ.Zero, FamilyPlacementType.WorkPlaneBased)));
            Assert.False(filters.ScatterElementFilter().AllowElement(FloorAt(doc, 0, 0)));
        }

        private sealed class Closeable : ICloseable
        {
            public bool Closed { get; private set; }

            public void Close() => Closed = true;
        }

        // The window's OK needs a valid offset, and when the hosts are picked, at least one of them; an invalid offset counts as 0.
        [Fact]
        public void Window_OkNeedsAValidOffsetAndPickedHosts_AndTellsTheLoop()
        {
            Assert.NotNull(Started.Value);
            var state = IoCContainer.MainResolve<ICurrentState>();
            state.SelectionMode = SelectionMode.AlignToSelectedElements;
            state.IsHostSelectionStarted = false;
            var vm = new OffsetViewModel(new Document());
            var accessor = IoCContainer.MainResolve<IElementCountAccessor>();
            accessor.SetElementCountModel(vm);
            vm.Reset(1.5);

            Assert.False(vm.IsOkEnabled);
            accessor.SetElementsCountString("2");
            Assert.True(vm.IsOkEnabled);
            Assert.Equal(1.5, accessor.GetElementCount());
            vm.IsOffsetValid = false;
            Assert.False(vm.IsOkEnabled);
            Assert.Equal(0, accessor.GetElementCount());

            // Finding the hosts in view needs no picks (the loop clears them on the change of mode).
            vm.IsOffsetValid = true;
            vm.IsFindMyHost = true;
            accessor.SetElementsCountString("0");
            Assert.True(vm.IsOkEnabled);
            Assert.Equal(SelectionMode.FindMyHost, state.SelectionMode);
            Assert.Equal(Status.ChangeSelectionMode, state.Status);
            var window = new Closeable();
            vm.OkCommand.Execute(window);
            Assert.Equal(Status.Ok, state.Status);
            Assert.True(window.Closed);
        }

        // Leaving host finding while nothing is picked takes OK away again.
        [Fact]
        public void Window_OkFollowsAChangeOfMode()
        {
            Assert.NotNull(Started.Value);
            var state = IoCContainer.MainResolve<ICurrentState>();
            state.SelectionMode = SelectionMode.FindMyHost;
            state.IsHostSelectionStarted = false;
            var vm = new OffsetViewModel(new Document());
            vm.Reset(1.5);
            Assert.True(vm.IsOkEnabled);

            vm.IsFindMyHost = false;

            Assert.False(vm.IsOkEnabled);
        }

        // Points closer than the tolerance in plan become one (the first of them), and the triangles that fold up go.
        [Fact]
        public void TopoSimplifier_MergesPointsWithinTheToleranceAndDropsFoldedTriangles()
        {
            var doc = new Document();
            var points = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 1), new XYZ(10, 10, 2), new XYZ(0, 10, 3), new XYZ(10.2, 10.1, 5) };
            var facets = new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2), new PolymeshFacet(0, 2, 3), new PolymeshFacet(1, 4, 2) };
            var topo = TopographySurface.Create(doc, points, facets);

            var mesh = new AlignToSurface.Entities.TopoSimplifierNS.TopoSimplifier().Simplify(topo, 1.0);

            Assert.Equal(2, mesh.NumTriangles);
            var corners = Enumerable.Range(0, mesh.NumTriangles).SelectMany(i => Enumerable.Range(0, 3).Select(j => mesh.get_Triangle(i).get_Vertex(j)));
            Assert.DoesNotContain(corners, v => v.IsAlmostEqualTo(points[4]));
        }
    }
}
