using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;
using VALRARO.MVVM.Entities;
using VALRARO.Storage;
using Xunit;

namespace EnvLoader.Tests
{
    public class VALRAROTests
    {
        [Fact]
        public void WallLayoutSettings_AViewHasThemOnlyOnceWritten_AndTheSplineReadsBack()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewSection());
            Assert.False(EnvWallLayoutSettingsStorage.DoesElementHaveStorage(view));
            Assert.False(EnvWallLayoutSettingsStorage.DoesElementHaveStorage(null));
            Assert.Equal(string.Empty, EnvWallLayoutSettingsStorage.GetWallLayoutJsonData(view));

            var points = new List<XYZ> { new XYZ(0, 0, 1), new XYZ(5, 2.5, 1), new XYZ(10, 0, 1) };
            var data = new StorageData
            {
                DistanceToFrontLine = 2,
                LocationSplineControlPoints = points.Select(p => new SerializableXYZ(p)).ToList(),
                SideDetect = new SerializableXYZ(XYZ.BasisY)
            };
            using (var transaction = new Transaction(doc, "store"))
            {
                transaction.Start();
                EnvWallLayoutSettingsStorage.StorageWallLayoutJsonData(view, "{}", true);
                EnvWallLayoutSettingsStorage.StorageWallLayoutJsonData(view, JsonConvert.SerializeObject(data), true);
                transaction.Commit();
            }

            Assert.True(EnvWallLayoutSettingsStorage.DoesElementHaveStorage(view));
            Assert.Single(view.GetEntitySchemaGuids(), EnvWallLayoutSettingsStorage.GetStorageGuid());
            var read = JsonConvert.DeserializeObject<StorageData>(EnvWallLayoutSettingsStorage.GetWallLayoutJsonData(view));
            Assert.Equal(2, read.DistanceToFrontLine);
            Assert.Equal(points.Count, read.LocationSplineControlPoints.Count);
            Assert.All(points.Zip(read.LocationSplineControlPoints, (p, s) => (p, s)), x => Assert.True(x.p.IsAlmostEqualTo(x.s.ToXYZ())));
            Assert.True(XYZ.BasisY.IsAlmostEqualTo(read.SideDetect.ToXYZ()));
        }

        [Fact]
        public void VerticalScaleSettings_ADocumentKeepsThemOnOneDataStorage()
        {
            var doc = new Document();
            Assert.Equal(string.Empty, EnvWallLayoutVerticalScaleSettingsStorage.GetVerticalScaleJsonData(doc));

            using (var transaction = new Transaction(doc, "store"))
            {
                transaction.Start();
                EnvWallLayoutVerticalScaleSettingsStorage.StorageVerticalScaleJsonData(doc, JsonConvert.SerializeObject(new StorageVerticalScaleData { VerticalScaleStep = 1 }), true);
                EnvWallLayoutVerticalScaleSettingsStorage.StorageVerticalScaleJsonData(doc, JsonConvert.SerializeObject(new StorageVerticalScaleData { VerticalScaleStep = 3.28 }), true);
                transaction.Commit();
            }

            Assert.Single(doc.Elements.OfType<DataStorage>());
            var read = JsonConvert.DeserializeObject<StorageVerticalScaleData>(EnvWallLayoutVerticalScaleSettingsStorage.GetVerticalScaleJsonData(doc));
            Assert.Equal(3.28, read.VerticalScaleStep);
            Assert.Equal(string.Empty, EnvWallLayoutVerticalScaleSettingsStorage.GetVerticalScaleJsonData(new Document()));
        }
    }
}
