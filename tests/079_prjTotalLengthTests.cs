using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using prjTotalLength;
using Xunit;

namespace EnvLoader.Tests
{
    // 079: the total-length commands measure the selected lines, shared stretches once.
    public class prjTotalLengthTests
    {
        [Theory]
        [InlineData(typeof(clCmdPathLength))]
        [InlineData(typeof(clCmdTotalLength))]
        [InlineData(typeof(clTotalLength))]
        public void Commands_StopAtTheLicenceRefusal(Type command)
        {
            var doc = new Document();
            var line = doc.Create.NewModelCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), null);
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            uiapp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { line.Id });
            string message = string.Empty;
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() =>
                ((IExternalCommand)Activator.CreateInstance(command)).Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        [Fact]
        public void PathLength_SplitsCrossingLinesAndArcsWhereTheyMeet_AndKeepsEachStretchOnce()
        {
            var curves = new List<Curve>
            {
                Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), Line.CreateBound(new XYZ(5, -5, 0), new XYZ(5, 5, 0)),
                Arc.Create(new XYZ(5, 0, 0), new XYZ(-5, 0, 0), new XYZ(0, 5, 0)), Arc.Create(new XYZ(-5, 8, 0), new XYZ(5, 8, 0), new XYZ(0, 3, 0)),
            };

            var pieces = new ClPathLength().ProcessCurves(curves);

            Assert.Equal(4 + 6, pieces.Count);
            Assert.Equal(20 + 10 * Math.PI, pieces.Sum(c => c.Length), 1);
        }

        [Fact]
        public void UnionLength_CountsOverlapsOnceAndSeparateLinesInFull()
        {
            var overlapping = new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), Line.CreateBound(new XYZ(5, 0, 0), new XYZ(15, 0, 0)) };
            Assert.Equal(15, CurveJoiner.GetUnionLength(overlapping, 500, 0.00001), 3);

            var apart = new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), Line.CreateBound(new XYZ(0, 5, 0), new XYZ(4, 5, 0)) };
            Assert.Equal(14, CurveJoiner.GetUnionLength(apart, 500, 0.00001), 3);
        }
    }
}
