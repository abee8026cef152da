using System.Collections.Generic;
using Autodesk.Revit.DB;
using UEConnector;
using Xunit;

namespace EnvLoader.Tests
{
    public class UEConnectorTests
    {
        [Fact]
        public void OnA2024OrLaterHost_TheToposolidConnectorAnswers()
        {
            var doc = new Document();
            var topo = UEConnAfter24Tests.NewToposolid(doc, 6);

            Assert.Equal(8, UEConnStatic.GetTopoGeometry(new List<ElementId> { topo.Id }, doc, 10, -1, 10, -1).Count);
        }
    }
}
