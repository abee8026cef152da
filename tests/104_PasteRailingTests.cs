using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteRailing.MainLogic;
using PasteRailing.Storages;
using PasteRailing.Storages.Obsolete;
using Xunit;

#pragma warning disable CS0618 // the older storages are obsolete: the storage manager reads them to move their data on
namespace EnvLoader.Tests
{
    public class PasteRailingStoragesTests
    {
        // A railing of the type, hosted by a wall 10 ft long.
        private static Railing RailingOnWall(Document doc, out Wall wall)
        {
            var type = doc.AddElement(new RailingType { Name = "900 mm" });
            wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), doc.AddElement(new WallType { Width = 0.5 }), null, 3));
            return doc.AddElement(new Railing { TypeId = type.Id, HostId = wall.Id });
        }

        // The older storages keep their ids in the fields' type, long: the journal's record reads back its railing, walls,
        // host and type, and the wall's railing ids move to the current storage.
        [Fact]
        public void OlderStorages_ReadBackTheIdsTheyHoldAsLong()
        {
            var doc = new Document();
            var railing = RailingOnWall(doc, out var wall);
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Older storages");
                RailingJournal.Add(new List<(Railing, List<long>, List<long>)>(), new WallRailingOptions(0.25, 1, true) { Document = doc });
                var record = new Entity(Schema.Lookup(new Guid(RailingExtendedOptionsStorage.Guid)));
                record.Set("railingId", (long)railing.Id.IntegerValue);
                record.Set("railingTypeUniqueId", (long)railing.GetTypeId().IntegerValue);
                record.Set("hostId", (long)wall.Id.IntegerValue);
                record.Set<IList<long>>("parentWalls", new List<long> { wall.Id.IntegerValue });
                var journalSchema = Schema.Lookup(new Guid(RailingJournal.Guid));
                var storage = new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).First(e => e.GetEntity(journalSchema).IsValid());
                var journal = storage.GetEntity(journalSchema);
                journal.Set<IList<Entity>>("entities", new List<Entity> { record });
                storage.SetEntity(journal);
                RailingIdentityStorage.Add(wall, new[] { railing.Id });

                new RailingIdentityStorage().SubstituteStorage(doc);
                transaction.Commit();
            }

            Assert.Equal(new[] { wall.Id }, RailingJournal.GetWallsConnectedToRailings(doc, new[] { railing.Id }));
            Assert.Equal(new[] { wall.Id }, RailingJournal.GeWallsConnectedToHost(doc, new[] { wall.Id }));
            Assert.Equal(doc.GetElement(railing.GetTypeId()).UniqueId, RailingJournal.CollectAllOptions(doc, new[] { railing.Id }).Single().RailingTypeUniqueId);
            Assert.Equal(new[] { railing.UniqueId }, RailingIdentityStorageV2.Get(wall));
        }

        // The current journal's record of an older one: a wall deleted since is left out of its walls.
        [Fact]
        public void CurrentRecordOfAnOlderOne_LeavesOutAWallDeletedSince()
        {
            var doc = new Document();
            var railing = RailingOnWall(doc, out var wall);
            var deleted = doc.AddElement(new Wall(Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 5, 0)), wall.WallType, null, 3));
            doc.Delete(deleted.Id);

            var record = RailingExtendedOptionsStorageV2.CreateEntityFromInfo(doc, (railing.Id, new WallRailingOptions(0.25, 1, true), new List<ElementId> { wall.Id, deleted.Id }, wall.Id));

            Assert.Equal(new[] { wall.UniqueId }, RailingExtendedOptionsStorageV2.GetWallIds(record));
        }
    }
}
