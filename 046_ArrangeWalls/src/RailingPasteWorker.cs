/*
 * Backs up the railings tied to a set of walls and later rebuilds each one on a new wall.
 * CollectRailings must run first: it sets the shared document and fills railingEntries from each
 * wall's stored railing ids and its dependent railings. It also captures each railing's identity
 * list and copy options. ApplyRailingOptions then re-runs TestCommand per entry, with the
 * surviving identity hosts plus the new wall. Errors for a single wall, railing or entry are
 * caught and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteRailing.Command;
using PasteRailing.Common.FailureProcesors;
using PasteRailing.MainLogic;
using PasteRailing.Storages;

internal sealed class RailingPasteWorker
{
    /// <summary>
    /// Assigned only in CollectRailings; ApplyRailingOptions returns early on an empty
    /// railingEntries, so it reaches _doc only after collection has set it.
    /// </summary>
    private Document _doc = null;

    // 복사됐던 난간과 난간 식별 정보, 난간 복사 정보 튜플 리스트
    public List<(Railing, List<string>, WallRailingOptions)> railingEntries = new List<(Railing, List<string>, WallRailingOptions)>();

    // 스키마 GUID
    public static string SchemaGuid = "{16C695AA-C621-4118-B48F-95A74FC26E7B}";

    // 웰의 요소 없어지기 전에 백업하자.
    public void CollectRailings(List<Wall> originWalls)
    {
        if(!CollectionHelper.IsNotNullOrEmptyList(originWalls))
            return;
        _doc = originWalls.First().Document;

        // Without this schema the method returns before any wall is read, so dependent railings
        // are not collected either.
        var elecSchema = Schema.Lookup(new Guid(SchemaGuid));

        if (elecSchema is null)
            return;

        var railings = new List<Railing>();

        foreach(var originWall in originWalls)
        {
            // 난간이 달려있었나요?
            var entity = originWall.GetEntity(elecSchema);

            if (entity?.IsValidObject == true && entity.IsValid())
            {
                try
                {
                    // 달려있었으면 스키마에 저장된 난간의 ID를 이용해 난간 요소추가
                    var railingIds = entity.Get<IList<string>>("RailingIds").ToList();

                    // Ids that no longer resolve to a live element are dropped; if Cast throws on
                    // a non-railing, that wall's stored list is lost through the catch below.
                    railings.AddRange(railingIds.Select(str => _doc.GetElement(str))
                                                .Where(element => element != null)
                                                .Where(element => element.IsValidObject)
                                                .Cast<Railing>()
                                                .ToList());
                }
                catch (Exception ex)
                {
                }
            }

            try
            {
                // A second source that finds railings depending on the wall even when its storage
                // entity holds none.
                var railingElementIds = originWall.GetDependentElements(new ElementClassFilter(typeof(Railing)));
                var newRailings = railingElementIds.Select(x => _doc.GetElement(x))
                    .OfType<Railing>()
                    .ToList();

                railings.AddRange(newRailings);
            }
            catch
            {

            }
        }

        // 난간 ID가 중복될 수 있으니 중복제거
        railings = railings.GroupBy(x => x.Id).Select(x => x.First()).ToList();

        foreach(var railing in railings)
        {
            try
            {
                // 복사정보 추가
                var copyOption = RailingOptionsStorage.Get(railing);
                var identityInfo = RailingIdentityStorageV2.Get(railing).ToList();

                // Each entry keeps the railing element together with its identity strings and copy
                // options read now, before the walls change.
                railingEntries.Add((railing, identityInfo, copyOption));
            }
            catch (Exception ex)
            {

            }
        }
    }

    // 벽이 방금 만들어졌으니 다시 복사한 난간으로 복원해줘
    public void ApplyRailingOptions(Wall newWall)
    {
        if (newWall is null || !CollectionHelper.IsNotNullOrEmptyList(railingEntries))
            return;

        foreach (var railingIdAndOptionPair in railingEntries)
        {
            try
            {
                // Identity strings whose element is gone are skipped; for example, three ids with
                // one deleted give two hosts plus the new wall.
                var hostIds = railingIdAndOptionPair.Item2
                    .Where(x => _doc.GetElement(x) is not null && 
                                _doc.GetElement(x).IsValidObject)
                    .Select(x => _doc.GetElement(x).Id)
                    .ToList();

                hostIds.Add(newWall.Id);

                using Transaction copyTrans = new Transaction(_doc);

                ErrorSwallower.Set(copyTrans);

                // If a transaction is already open, the command's changes join it, HasStarted
                // stays false and nothing is committed here.
                if (!_doc.IsModifiable)
                {
                    copyTrans.Start("난간 복원");
                }

                var command = new TestCommand();

                command.MainCommand(_doc, hostIds, railingIdAndOptionPair.Item3);

                if (copyTrans.HasStarted())
                {
                    copyTrans.Commit();
                }
            }
            catch (Exception ex)
            {

            }
        }
    }

    private Element GetElement(string elementId)
    {
        return _doc.GetElement(elementId);
    }
}
