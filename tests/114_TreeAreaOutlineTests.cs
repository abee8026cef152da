using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyContentParameterSettings.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using TreeAreaOutline.Entities;
using TreeAreaOutline.MainBL;
using TreeAreaOutline.Settings;
using TreeAreaOutline.StorageUtils;
using Xunit;
using static EnvLoader.Tests.TreeAreaOutlineTests;

namespace EnvLoader.Tests
{
    // 114's core of the outline tool: the outlines of picked plants and of picked regions, and what a region stores
    // about its assembly for the assembly content settings to read.
    public class TreeAreaOutline114Tests
    {
        public TreeAreaOutline114Tests()
        {
            GlobalSettings.ResetAllSettings();
            Directory.CreateDirectory(Path.GetDirectoryName(GlobalSettings.MultiLangJsonFile));
            if (!File.Exists(GlobalSettings.MultiLangJsonFile))
                File.WriteAllText(GlobalSettings.MultiLangJsonFile, "{}");
        }

        private static UIApplication Open(Document doc) =>
            new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };

        [Fact]
        public void PlantsOfOneAssembly_TheRegionRecordsItAndShowsItsName()
        {
            var (doc, view, type, placing) = Site();
            var a = Tree(doc, 0, 3);
            var b = Tree(doc, 4, 3);
            var assembly = AssemblyInstance.Create(doc, new List<ElementId> { a.Id, b.Id }, new ElementId(BuiltInCategory.OST_GenericModel));
            placing.Commit();
            var model = Picked(doc, view, type, assembly);
            model.SelectedCommentType = model.TypesOfCommentToFilledRegion.Single(c => c.CommentTypeName == CommentTypeName.AssemblyName);

            Modes.WorkWithFilledRegions(Open(doc));
            ApplicationFacade.CloseHandlers(); // the next pick round it asks for

            var region = Assert.Single(doc.Elements.OfType<FilledRegion>());
            Assert.Equal(assembly.Name, region.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
            Assert.Equal(assembly.Id, FilledRegionStorage.GetAssemblyFromFilledRegion(doc, region));
            // What the assembly content settings read: the assembly's map of regions, and the region's kind of comment.
            var map = assembly.GetEntity(Schema.Lookup(new System.Guid(PlantingRegionAssemblyStorage.ASMBLPARAMETERSTORAGEGUID_2020)));
            Assert.Contains(region.Id, map.Get<IDictionary<ElementId, string>>(Constants.EntityFullName).Keys);
            var kind = region.GetEntity(Schema.Lookup(new System.Guid(PlantingRegionStorage.ASMBLPARAMETERSTORAGEGUID_2020)));
            Assert.Equal(Constants.EntityFieldInstanceValue, kind.Get<string>(Constants.FieldName));
        }

        [Fact]
        public void EditingARegion_RebuildsItAroundItsStoredPlants_AndReplacesIt()
        {
            var (doc, view, type, placing) = Site();
            var a = Tree(doc, 0, 3);
            var b = Tree(doc, 4, 3);
            placing.Commit();
            Picked(doc, view, type, a, b);
            Modes.WorkWithFilledRegions(Open(doc));
            ApplicationFacade.CloseHandlers(); // the next pick round it asks for
            var old = Assert.Single(doc.Elements.OfType<FilledRegion>());
            // The second tree is moved away; the edited region follows it.
            b.Location = new LocationPoint(new XYZ(20, 0, 0));
            b.SetShape(new List<GeometryObject> { new GeometryInstance(new GeometryElement(new GeometryObject[] { Arc.Create(new XYZ(20, 0, 0), 3, 0, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY) })) });
            Picked(doc, view, type, old);

            Modes.WorkWithFilledRegions(Open(doc));
            ApplicationFacade.CloseHandlers(); // the next pick round it asks for

            Assert.Null(doc.GetElement(old.Id));
            var regions = doc.Elements.OfType<FilledRegion>().ToList();
            var rebuilt = Assert.Single(regions);
            Assert.Equal(view.Id, rebuilt.OwnerViewId);
            Assert.Equal(new[] { a.Id, b.Id }, FilledRegionStorage.GetPlantsFromFilledRegion(doc, rebuilt));
            Assert.InRange(Outline(rebuilt).Max(p => p.X), 22.9, 23.1);
        }

        [Fact]
        public void KeepingTheStoredKind_ARegionShowingTheContentParameterTakesItsText()
        {
            var (doc, view, type, placing) = Site();
            var tree = Tree(doc, 0, 3);
            var assembly = AssemblyInstance.Create(doc, new List<ElementId> { tree.Id }, new ElementId(BuiltInCategory.OST_GenericModel));
            var content = assembly.AddParameter(new Parameter(new InternalDefinition("Assembly Content"), StorageType.String) { GUID = ParameterUtils.GetAsmblContParameterGUID() });
            content.Set("2 Oak");
            var region = FilledRegion.Create(doc, type.Id, view.Id, new List<CurveLoop> { TreeAreaOutline.GeomUtils.SplineUtils.CreateTempCurveLoop(doc, 1) });
            var contentKind = new EnvCommentType { CommentTypeName = CommentTypeName.AssemblyContentParameter };
            FilledRegionStorage.StorageAssemblyToFilledRegion(doc, region, assembly.Id, contentKind.ToStringName(), string.Empty, true);
            placing.Commit();

            Main.UpdateRegionsStorageWithAssemblyAndSetParameter(Open(doc), new List<(FilledRegion, List<(Element, ElementId)>)> { (region, new List<(Element, ElementId)>()) },
                new EnvCommentType { CommentTypeName = CommentTypeName.Empty }, string.Empty);

            Assert.Equal("2 Oak", region.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
        }

        [Fact]
        public void KeepingTheStoredKind_ARegionShowingTheNameOfAnAssemblySinceDeletedKeepsItsComment()
        {
            var (doc, view, type, placing) = Site();
            var assembly = AssemblyInstance.Create(doc, new List<ElementId> { Tree(doc, 0, 3).Id }, new ElementId(BuiltInCategory.OST_GenericModel));
            var region = FilledRegion.Create(doc, type.Id, view.Id, new List<CurveLoop> { TreeAreaOutline.GeomUtils.SplineUtils.CreateTempCurveLoop(doc, 1) });
            region.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set(assembly.Name);
            FilledRegionStorage.StorageAssemblyToFilledRegion(doc, region, assembly.Id, new EnvCommentType { CommentTypeName = CommentTypeName.AssemblyName }.ToStringName(), string.Empty, true);
            doc.Delete(assembly.Id);
            placing.Commit();

            Main.UpdateRegionsStorageWithAssemblyAndSetParameter(Open(doc), new List<(FilledRegion, List<(Element, ElementId)>)> { (region, new List<(Element, ElementId)>()) },
                new EnvCommentType { CommentTypeName = CommentTypeName.Empty }, string.Empty);

            Assert.Equal(assembly.Name, region.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
        }
    }
}
