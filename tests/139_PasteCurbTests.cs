using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteCurb.Commands;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Entities.CurbCreatorNS.HostSetterNS;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;
using PasteCurb.Entities.StorageSubstituteManagerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.Storages.Obsolete;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.ExternalApp;
using PasteCurb.IoC;
using PasteCurb.Messages;
using PasteCurb.Updaters.CurbUpdaters;
using Xunit;

namespace EnvLoader.Tests
{
    public class PasteCurbTests
    {
        // The tool's application starts once per process, as the host starts it: its updaters and failure definitions stay registered.
        private static readonly Lazy<UIControlledApplication> Started = new Lazy<UIControlledApplication>(() =>
        {
            var application = new UIControlledApplication();
            Assert.Equal(Result.Succeeded, new App().OnStartup(application));
            return application;
        });

        private static CurveLoop Square(double x)
        {
            var p = new[] { new XYZ(x, 0, 0), new XYZ(x + 10, 0, 0), new XYZ(x + 10, 10, 0), new XYZ(x, 10, 0) };
            return CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
        }

        // A curb: a railing linked to its openings (the curb filter looks for that link).
        private static Railing Curb(Document doc, ElementId typeId, params Element[] openings)
        {
            var curb = Railing.Create(doc, Square(0), typeId, ElementId.InvalidElementId);
            RailingToOpeningIdentityStorageV2.LinkElements(curb, openings.ToList());
            return curb;
        }

        [Fact]
        public void CommandStopsAtTheLicenceRefusal()
        {
            var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(new Document()) };
            var message = string.Empty;

            Assert.Equal(Result.Cancelled, new PasteCurbCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        [Fact]
        public void StartRegistersTheCurbUpdatersAndFollowsSynchronisation()
        {
            var application = Started.Value;
            var names = UpdaterRegistry.GetRegisteredUpdaters().Select(u => u.GetUpdaterName()).ToList();
            Assert.Subset(new HashSet<string>(names), new HashSet<string> { "PasteCurb", "Opening Updater", "ChangeCurbType", "Rail Curb Updater", "Curb Change Type Updater", "Curb Create Updater" });
            Assert.NotNull(FailureDefinition.Find(new FailureDefinitionId(MessageRailingTypeIsInvalid.Guid)));

            var synchronisation = IoCContainer.MainResolve<ISynchronisationManager>();
            application.ControlledApplication.RaiseSynchronizing(new Document(), false);
            Assert.True(synchronisation.IsSynchronisationActive);
            application.ControlledApplication.RaiseSynchronizing(new Document(), true);
            Assert.False(synchronisation.IsSynchronisationActive);
        }

        // A curb type: one rail at height 0 whose profile family draws a 0.5 wide outline right of its axis.
        private static RailingType CurbType(Document doc)
        {
            var family = doc.AddElement(new Family());
            var familyDoc = doc.EditFamily(family);
            using (var transaction = new Transaction(familyDoc, "Type"))
            {
                transaction.Start();
                familyDoc.FamilyManager.NewType("0");
                transaction.Commit();
            }
            var p = new[] { new XYZ(0, 0, 0), new XYZ(0.2, 0, 0), new XYZ(0.2, 0.5, 0), new XYZ(0, 0.5, 0) };
            foreach (var i in Enumerable.Range(0, 4))
                familyDoc.AddElement(new CurveElement { GeometryCurve = Line.CreateBound(p[i], p[(i + 1) % 4]) });
            var profile = doc.AddElement(new FamilySymbol { Family = family, Category = new Category(BuiltInCategory.OST_GenericModel) });
            var type = doc.AddElement(new RailingType());
            type.RailStructure.AddNonContinuousRail("", 0, 0).ProfileId = profile.Id;
            return type;
        }

        // What Apply makes of a picked loop: a curb of the chosen type on the host's level, hosted through its comments,
        // and openings of the profile's width cut along it in the host.
        [Fact]
        public void ACurbRunsAlongThePickedLoopWithOpeningsCutInItsHost()
        {
            var doc = new Document();
            var level = doc.AddElement(new Level());
            var floor = doc.AddElement(new Floor { LevelId = level.Id });
            var type = CurbType(doc);
            var info = new CurbCreationInfo(doc, type.Id, new List<CurbCurve>(), false);
            Assert.Equal(0.5, info.ProfileInfo.Width, 6);
            Assert.Equal(ProfileSide.Positive, info.ProfileInfo.Side);

            Railing curb;
            IList<Element> openings;
            using (var transaction = new Transaction(doc, "Curbs Creation"))
            {
                transaction.Start();
                curb = (Railing)new RailingCreator().Create(new RailingCreationOptions(info, floor.Id, Square(0)));
                transaction.Commit();
            }
            Assert.Equal(floor.Id.ToString(), curb.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
            var hostSetter = IoCContainer.MainResolve<IHostSetter>();
            Assert.Equal(CurbCreationResult.Rollback, hostSetter.SetHosts(new List<Element>()));
            Assert.Equal(CurbCreationResult.Succeed, hostSetter.SetHosts(new List<Element> { curb }));
            using (var transaction = new Transaction(doc, "Curbs Binding"))
            {
                transaction.Start();
                openings = new OpeningCreator().Create(curb, info.ProfileInfo.Width);
                transaction.Commit();
            }

            Assert.Equal(type.Id, curb.GetTypeId());
            Assert.Equal(level.Id, curb.LevelId);
            Assert.Equal(floor.Id, curb.HostId);
            Assert.Equal(string.Empty, curb.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
            Assert.Equal(4, curb.GetPath().Count);
            Assert.NotEmpty(openings);
            Assert.All(openings, o => Assert.Equal(floor.Id, ((Opening)o).Host.Id));
        }

        // A curb whose type changes to one that can't carry a curb loses its openings and data; a curb of its stored type is left.
        [Fact]
        public void ACurbTurnedToAnUnsuitableTypeLosesItsOpeningsAndData()
        {
            var application = Started.Value;
            var doc = new Document();
            var handrail = doc.AddElement(new RailingType { TopRailType = new ElementId(7) });
            var opening = doc.AddElement(new FamilyInstance { Category = new Category(BuiltInCategory.OST_CurtainWallMullions) });
            var curb = Curb(doc, handrail.Id, opening);
            var updater = new CurbChangeTypeUpdater(application.ActiveAddInId);
            var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(doc) };

            StorageRailingTypeIdToCurb.Set(curb, handrail.Id);
            updater.Execute(new UpdaterData(doc, new List<ElementId>(), new List<ElementId> { curb.Id }, new List<ElementId>()));
            ExternalEvent.ExecutePending(uiapp);
            Assert.NotNull(doc.GetElement(opening.Id));

            StorageRailingTypeIdToCurb.Set(curb, new ElementId(8));
            updater.Execute(new UpdaterData(doc, new List<ElementId>(), new List<ElementId> { curb.Id }, new List<ElementId>()));
            ExternalEvent.ExecutePending(uiapp);
            Assert.Null(doc.GetElement(opening.Id));
            Assert.Empty(RailingToOpeningIdentityStorageV2.GetLinkedElementsId(curb));
            Assert.Contains(doc.PostedFailures, f => f.FailureDefinitionId.Equals(new FailureDefinitionId(MessageRailingTypeIsInvalid.Guid)));
        }

        // A copied curb carries the original's mark, which no longer matches it: it loses the curb data, the original keeps it.
        [Fact]
        public void ACopiedCurbLosesTheCurbData()
        {
            var doc = new Document();
            var opening = doc.AddElement(new FamilyInstance());
            var type = doc.AddElement(new RailingType()).Id;
            var original = Curb(doc, type, opening);
            StorageMarkCurbV2.Set(original);
            var copy = Curb(doc, type, opening);
            StorageMarkCurbV2.SetToElem(copy, original.UniqueId);

            new CurbCreateUpdater(new AddInId(Guid.NewGuid())).Execute(new UpdaterData(doc, new List<ElementId> { original.Id, copy.Id }, new List<ElementId>(), new List<ElementId>()));

            Assert.Empty(RailingToOpeningIdentityStorageV2.GetLinkedElementsId(copy));
            Assert.Equal(new[] { opening.UniqueId }, RailingToOpeningIdentityStorageV2.GetLinkedElementsId(original));
        }

        // The old schemas, which stored integer ids, move to the new ones by unique id and are cleaned.
        [Fact]
        public void ObsoleteStoragesMoveToTheNewSchemas()
        {
            var doc = new Document();
            var opening = doc.AddElement(new FamilyInstance());
            var curb = doc.AddElement(new Railing());
#pragma warning disable CS0618
            RailingToOpeningIdentityStorage.LinkElements(curb, new List<Element> { opening });
            StorageMarkCurb.Set(curb);
#pragma warning restore CS0618
            var manager = new StorageSubstituteManager();

            Assert.True(manager.DoObsoleteStoragesExist(doc));
            manager.SubstituteObsoleteStoragesWithNewOnes(doc);
            Assert.False(manager.DoObsoleteStoragesExist(doc));
            Assert.Equal(new[] { opening.UniqueId }, RailingToOpeningIdentityStorageV2.GetLinkedElementsId(curb));
            Assert.Equal(curb.UniqueId, StorageMarkCurbV2.Get(curb));
        }

        // A type carries a curb only as one rail at height 0: a top rail, a baluster family or a raised rail rule it out.
        [Fact]
        public void TypesWithTopRailsBalustersOrRaisedRailsCarryNoCurb()
        {
            var doc = new Document();
            var topRail = doc.AddElement(new RailingType { TopRailType = new ElementId(7) });
            var baluster = doc.AddElement(new RailingType());
            baluster.RailStructure.AddNonContinuousRail("", 0, 0);
            baluster.BalusterPlacement.BalusterPattern.AddBaluster(new BalusterInfo { BalusterFamilyId = new ElementId(9) });
            var raised = doc.AddElement(new RailingType());
            raised.RailStructure.AddNonContinuousRail("", 0, 0);
            raised.RailStructure.AddNonContinuousRail("", 1, 0);

            Assert.False(RailingTypeManager.IsSuitableType(topRail));
            Assert.False(RailingTypeManager.IsSuitableType(baluster));
            Assert.False(RailingTypeManager.IsSuitableType(raised));
            Assert.Equal(ElementId.InvalidElementId, raised.GetProfileId());
        }

        // Without its language file the translator gives the built-in English texts, and nothing for a key they lack.
        [Fact]
        public void TextsFallBackToTheBuiltInEnglishOnes()
        {
            var translator = new MultiLangManager();

            Assert.Equal("Apply", translator.Translate2(MultiLangKey.btnApplyText));
            Assert.Equal(string.Empty, translator.Translate2(MultiLangKey.SelectHostText));
        }

        // Floors, roofs and topography host curbs; toposolids only from version 2024 on.
        [Fact]
        public void ToposolidsHostCurbsFrom2024On()
        {
            var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application { VersionNumber = "2023" });
            var doc = new Document();
            var type = doc.AddElement(new ToposolidType(1.0, false));
            Toposolid toposolid;
            using (var transaction = new Transaction(doc, "Toposolid"))
            {
                transaction.Start();
                toposolid = Toposolid.Create(doc, new List<CurveLoop> { Square(0) }, type.Id, ElementId.InvalidElementId);
                transaction.Commit();
            }
            var versions = IoCContainer.MainResolve<IMessageSink>();
            versions.ReadVersionNumber(uiapp);
            Assert.True(FiltersFactory.GetHostFilter().PassesFilter(new Floor()));
            Assert.False(FiltersFactory.GetHostFilter().PassesFilter(toposolid));

            uiapp.Application.VersionNumber = "2024";
            versions.ReadVersionNumber(uiapp);
            Assert.True(FiltersFactory.GetHostFilter().PassesFilter(toposolid));
            Assert.False(FiltersFactory.GetHostFilter().PassesFilter(new Wall()));
        }

        // A topography's edges are its triangles' edges less those two triangles share: two triangles over a square give one closed loop of four.
        [Fact]
        public void ATopographyGivesItsOutlineAsOneClosedLoop()
        {
            var doc = new Document();
            var p = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0) };
            var surface = TopographySurface.Create(doc, p, new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2), new PolymeshFacet(0, 2, 3) });

            var collector = new PasteCurb.Common.EdgeCollectorNS.EdgeCollector(surface);

            Assert.True(collector.IsValid);
            Assert.Equal(4, Assert.Single(collector.Loops).Count);
        }

        // Loops are peeled from the outside in: the outline comes first, counter-clockwise, and the hole in it next, clockwise.
        [Fact]
        public void AnOutlineComesBeforeItsHole()
        {
            var p = new[] { new XYZ(3, 3, 0), new XYZ(6, 3, 0), new XYZ(6, 6, 0), new XYZ(3, 6, 0) };
            var hole = Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList();

            var loops = PasteCurb.Utils.GeomUtilsNS.GeomUtils.ReorderByNesting(new List<List<Curve>> { hole, Square(0).ToList() });

            Assert.Equal(0, loops[0].Min(c => c.GetEndPoint(0).X), 6);
            Assert.Equal(3, loops[1].Min(c => c.GetEndPoint(0).X), 6);
        }

        // Hosts whose curves were picked get their framework lock back when the pick ends, also after one of them was deleted.
        [Fact]
        public void PickedHostsGetTheirLockBack_AlsoWhenOneWasDeleted()
        {
            var doc = new Document();
            Floor Host()
            {
                var floor = doc.AddElement(new Floor());
                floor.AddParameter(new Parameter(new InternalDefinition("Lock", BuiltInParameter.CONSTRUCTION_FRAMEWORK_LOCK), StorageType.Integer));
                return floor;
            }
            var deleted = Host();
            var kept = Host();
            var setter = new PasteCurb.Entities.ConformToCurveSetterNS.ConformToCurveSetter();
            setter.Init(doc);
            using (var transaction = new Transaction(doc, "Pick"))
            {
                transaction.Start();
                setter.Set(deleted);
                setter.Set(kept);
                kept.get_Parameter(BuiltInParameter.CONSTRUCTION_FRAMEWORK_LOCK).Set(0);
                doc.Delete(deleted.Id);
                setter.ResetToAll();
                transaction.Commit();
            }
            Assert.Equal(1, kept.get_Parameter(BuiltInParameter.CONSTRUCTION_FRAMEWORK_LOCK).AsInteger());
        }
    }
}
