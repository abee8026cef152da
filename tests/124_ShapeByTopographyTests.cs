using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ShapeByTopography;
using ShapeByTopography.Entitites.StructuralLayerLiftMessageNS;
using telreDex;
using Xunit;

namespace EnvLoader.Tests
{
    public class ShapeByTopographyTests
    {
        private static readonly FailureDefinitionId LiftWarning = new FailureDefinitionId(new Guid("B3DDBE2A-399C-4BE4-A35C-C5F698237A11"));

        // The loader starts the application once; the host refuses a second registration of the warning.
        private static readonly Lazy<Result> Started = new Lazy<Result>(() =>
            new ExternalApp().OnStartup(new UIControlledApplication(new ControlledApplication())));

        [Fact]
        public void OnStartup_RegistersTheStructuralLayerWarning()
        {
            Assert.Equal(Result.Succeeded, Started.Value);
            FailureDefinition warning = Autodesk.Revit.ApplicationServices.Application.GetFailureDefinitionRegistry().FindFailureDefinition(LiftWarning);
            Assert.Equal(FailureSeverity.Warning, warning.Severity);
            Assert.False(string.IsNullOrWhiteSpace(warning.MessageString));
            Assert.Equal(Result.Succeeded, new ExternalApp().OnShutdown(new UIControlledApplication(new ControlledApplication())));
        }

        [Fact]
        public void Post_PostsTheWarningInItsOwnCommittedTransaction()
        {
            _ = Started.Value;
            var doc = new Document();

            new StructuralLayerLiftMessage().Post(doc);

            Assert.Equal(LiftWarning.Guid, doc.PostedFailures.Single().FailureDefinitionId.Guid);
            Assert.False(doc.IsModifiable);
        }

        [Fact]
        public void OutsidePerimeterPointsDeleter_KeepsOnlyPointsInsideTheFloorBoundary()
        {
            XYZ a = new XYZ(0, 0, 0), b = new XYZ(10, 0, 0), c = new XYZ(10, 10, 0), d = new XYZ(0, 10, 0);
            var perimeter = new List<Curve> { Line.CreateBound(a, b), Line.CreateBound(b, c), Line.CreateBound(c, d), Line.CreateBound(d, a) };
            var points = new List<XYZ> { new XYZ(5, 5, 3), new XYZ(-2, 5, 3), new XYZ(5, 12, 3), new XYZ(10, 5, 3) };

            OutsidePerimeterPointsDeleter.Run(points, perimeter, 10);

            Assert.True(new XYZ(5, 5, 3).IsAlmostEqualTo(Assert.Single(points)));
        }
    }
}
