using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
using Xunit;

namespace EnvLoader.Tests
{
    public class CurveDrawerNSTests
    {
        // The copy-paste manager as the loader starts it: the host's Copy to Clipboard keeps the selected element's
        // geometry, and the curve provider hands it out projected onto the working plane (line and polyline
        // segments; the polyline's too-short segment and the point are dropped).
        [Fact]
        public void CopyToClipboard_KeepsTheSelection_AndTheCurveProviderHandsOutItsCurvesOnThePlane()
        {
            var uiApp = new UIControlledApplication();
            new CopyPastemanagerNS.ExternalApplication().OnStartup(uiApp);
            var doc = new Document();
            DirectShape shape;
            using (var t = new Transaction(doc, "shape"))
            {
                t.Start();
                shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                shape.SetShape(new List<GeometryObject>
                {
                    Line.CreateBound(new XYZ(0, 0, 2), new XYZ(10, 0, 2)),
                    PolyLine.Create(new[] { new XYZ(0, 0, 0), new XYZ(0, 5, 0), new XYZ(0, 5.001, 0), new XYZ(3, 5, 0) }),
                    Point.Create(new XYZ(1, 1, 1))
                });
                t.Commit();
            }
            new UIDocument(doc).Selection.SetElementIds(new[] { shape.Id });
            uiApp.Bindings.Single(b => b.RevitCommandId == RevitCommandId.LookupPostableCommandId(PostableCommand.CopyToClipboard)).RaiseBeforeExecuted(doc);

            var projector = new SketchPlaneProjector(null);
            projector.Project3(null, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));
            var provider = new CurveProvider(projector);
            provider.LoadCurves(new UIApplication(new Application()));
            IList<Curve> curves = provider.LoadCurves();

            Assert.Equal(3, curves.Count);
            Assert.True(curves[0].GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0)));
            Assert.True(curves[2].GetEndPoint(1).IsAlmostEqualTo(new XYZ(3, 5, 0)));
        }

        // Stored curves win over the listener and signal the change; an empty list stores nothing and signals nothing.
        [Fact]
        public void StoredCurvesWinOverTheListener_AnEmptyListIsIgnored()
        {
            var provider = new CurveProvider(null);
            provider.LoadCurves(new UIApplication(new Application()));
            int changes = 0;
            provider.LoadCurves(() => changes++);
            provider.LoadCurves(new List<Curve>());
            Assert.Equal(0, changes);
            var stored = Line.CreateBound(XYZ.Zero, XYZ.BasisX);
            provider.LoadCurves(new List<Curve> { stored });
            Assert.Equal(1, changes);
            Assert.Same(stored, Assert.Single(provider.LoadCurves()));
        }

        // The spiral parameter follows radius and length (A = sqrt(R * L)), and a length follows its parameter back.
        [Fact]
        public void CurveSettings_SyncsSpiralParametersWithRadiusAndLengths()
        {
            var settings = new CurveSettings { CurveRadius = 400 };
            settings.SpiralInLength = 100;
            Assert.Equal(200, settings.SpiralInValue, 6);
            settings.SpiralOutValue = 100;
            Assert.Equal(25, settings.SpiralOutLength, 6);
        }

        // A copy equals its original, keeps the spiral parameters as they are, and holds the plain arc as a clothoid spiral.
        [Fact]
        public void CurveSettings_CloneKeepsValues_AndArcIsHeldAsClothoid()
        {
            var settings = new CurveSettings { CurveRadius = 400, CurveType = AssociatedSpiralType.Arc };
            settings.SpiralInLength = 100;
            settings.SpiralOutValue = 50;
            CurveSettings copy = settings.Clone();
            Assert.Equal(settings, copy);
            Assert.Equal(200, copy.SpiralInValue, 6);
            Assert.Equal(BralaVik.Common.SpiralType.Clothoid, copy.InscribedCreationOptions.SpiralType);
            copy.CurveRadius = 100;
            Assert.NotEqual(settings, copy);
        }
    }
}
