using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace EnvLoader.Tests
{
    using CrossSection = AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection; // the tool's cross section, not the global CrossSection namespace of another part
    using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;

    // Rules the alignment creator's modes rest on: the preview of the cross-section geometry, the
    // drape's thinning of the draped points and the transition profile between two sections.
    public class AlignmentCreatorModesTests
    {
        [Fact]
        public void PreviewShapes_Update_WhenPreviewIsOff_DeletesTheShownPreview()
        {
            var doc = new Document();
            using (var t = new Transaction(doc))
            {
                t.Start("preview");
                PreviewShapes.FirstPreview = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                t.Commit();
            }
            ElementId shown = PreviewShapes.FirstPreview.Id;
            PreviewShapes.IsPreviewing = false;

            PreviewShapes.Update(doc, null, false);

            Assert.Null(doc.GetElement(shown));
            Assert.Null(PreviewShapes.FirstPreview);
        }

        [Fact]
        public void DrapePreview_SimplifyPolyline_DropsPointsOnAnEvenGradeAndKeepsGradeBreaks()
        {
            var points = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(2, 0, 0), new XYZ(3, 0, 1) };

            new DrapePreview(new Document(), null).SimplifyPolyline(points, 0.01);

            Assert.Equal(new[] { 0.0, 2.0, 3.0 }, points.Select(p => p.X));
        }

        [Fact]
        public void CreateTransitionShape_HalfwayBetweenSections_BlendsTheirHeights()
        {
            CrossSection Section(double parameter, double z) => new CrossSection(parameter, new CrossProfile
            {
                ProfileLoop = CurveLoop.Create(new List<Curve> { Line.CreateBound(new XYZ(-1, 0, z), new XYZ(1, 0, z)) })
            });

            CurveLoop loop = new AlignmentSectionBuilder(null, true).CreateTransitionShape(null, Section(0.2, 0), Section(0.6, 2), 0.4);

            List<XYZ> ends = loop.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            Assert.All(ends, p => Assert.Equal(1.0, p.Z, 9));
            Assert.Equal(2.0, ends.Max(p => p.X) - ends.Min(p => p.X), 9);
        }
    }
}
