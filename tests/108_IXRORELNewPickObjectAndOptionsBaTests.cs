using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using IXROREL.NewPickObjectAndOptionsBar.StorageUtils;
using Xunit;

namespace EnvLoader.Tests
{
    public class IXRORELNewPickObjectAndOptionsBaTests
    {
        [Fact]
        public void OptionsBar_KeepsEachValueInOneStorage_WritingOneLeavesTheOthers()
        {
            var doc = new Document();
            MLNewOptionBarStorage.StorageMLOptionsElevation(doc, 12.5, true);
            MLNewOptionBarStorage.StorageMLOptionsIncrement(doc, 0.25, true);
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, "311", true);
            MLNewOptionBarStorage.StorageMLOptionsKeepReadable(doc, true, true);
            MLNewOptionBarStorage.StorageMLOptionsElevation(doc, 14, true);

            Assert.Single(doc.Elements.OfType<DataStorage>());
            Assert.Equal((14.0, 0.25, "311"), MLNewOptionBarStorage.GetMLOptionsBarData(doc));
            Assert.True(MLNewOptionBarStorage.GetMLOptionsBarKeepReadable(doc));
            Assert.Equal(0.25, MLNewOptionBarStorage.GetMLOptionsIncrement(doc));
        }

        [Fact]
        public void ADocumentWithoutOptions_ReadsZeroesAndNoBaseLevel()
        {
            var doc = new Document();

            Assert.Equal((0.0, 0.0, string.Empty), MLNewOptionBarStorage.GetMLOptionsBarData(doc));
            Assert.False(MLNewOptionBarStorage.GetMLOptionsBarKeepReadable(doc));
            Assert.Equal(string.Empty, MLNewOptionBarStorage.GetMLOptionsBaseLevelId(doc));
        }
    }
}
