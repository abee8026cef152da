using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsLinesIntersectorNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up;
using Xunit;

namespace EnvLoader.Tests
{
    // The tool's modes and panels open WPF windows, which Mono lacks: these tests hold the rules
    // the modes call.
    public class TopoViewsTests
    {
        // A stand-in for the tool's service interfaces: named members answer the given values, the
        // rest their defaults.
        private sealed class Fake<T> : RealProxy
        {
            private readonly Dictionary<string, object> _answers;

            private Fake(Dictionary<string, object> answers) : base(typeof(T)) => _answers = answers;

            public static T With(Dictionary<string, object> answers) => (T)new Fake<T>(answers).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (System.Reflection.MethodInfo)call.MethodBase;
                var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
                var value = _answers.TryGetValue(name, out var answer) ? answer
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        private static InsertMidPointsLinesIntersector Intersector(bool topoExists)
        {
            var tolerance = Fake<IProjectTolerance>.With(new Dictionary<string, object> { ["MinDistanceBetweenPoints"] = 0.01 });
            var topo = Fake<ITopoManager>.With(new Dictionary<string, object> { ["IsTopoExist"] = topoExists });
            return new InsertMidPointsLinesIntersector(null, new RectangleCreator(tolerance), topo);
        }

        // The add-lines panel offers the spacing and the segment count; the smart points are the
        // standard options' (and the split lines') own, so the combo box leaves them out.
        [Fact]
        public void AddLinesComboBox_OffersSpacingAndSegmentCount_TheStandardOptionIsTheSmartPoints()
        {
            var offered = Enum.GetValues(typeof(AddLinesTesCurveOption)).Cast<AddLinesTesCurveOption>()
                .Select(o => new AddLinesComboBoxItem(o)).Where(i => i.IsForComboBox).Select(i => i.Option).Distinct().ToList();

            Assert.Equal(new[] { AddLinesTesCurveOption.DistanceBetweenPoints, AddLinesTesCurveOption.DivideIntoSegments }, offered);
            Assert.Equal(AddLinesTesCurveOption.SmartPoints, AddLinesTesCurveOption.Standard);
            Assert.Equal(AddLinesTesCurveOption.Standard, AddLinesTesCurveOption.Line);
        }

        // The mid points go where the new line crosses the terrain's flat lines: every crossing
        // counts (a contour met twice gives two), in order along the line; without terrain, none.
        [Fact]
        public void InsertMidPoints_CrossingsOfTheFlatLines_EachOneInOrderAlongTheLine_NoneWithoutTerrain()
        {
            var line = Line.CreateBound(new XYZ(0, 0, 5), new XYZ(10, 0, 5));
            var contour = Arc.Create(new XYZ(1, -1, 0), new XYZ(9, -1, 0), new XYZ(5, 3, 0));

            var parameters = Intersector(true).GetIntersectionPoints(new List<Curve> { contour }, line);

            Assert.Equal(2, parameters.Count);
            Assert.True(parameters[0] < parameters[1]);
            Assert.All(parameters, p => Assert.InRange(p, 0.0, 1.0));
            Assert.Empty(Intersector(false).GetIntersectionPoints(new List<Curve> { contour }, line));
        }

        // The preview needs the two picked points to draw its curve: short of them it reports
        // failure, and the mode starts picking again.
        [Fact]
        public void InsertMidPointsPreview_WithoutTwoPickedPoints_IsNotBuilt()
        {
            var creator = new InsertMidPointsPreviewCreator(null, null, null, null, null, null, null);
            creator.SetIniPoints(new List<XYZ> { new XYZ(0, 0, 0) });

            Assert.False(creator.Create(3, 0));
            creator.ResetIniPoints();
            Assert.False(creator.Create(3, 0.5));
        }
    }
}
