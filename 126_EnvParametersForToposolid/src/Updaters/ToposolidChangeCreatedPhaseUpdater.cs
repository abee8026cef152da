/*
 * Keeps cut/fill data on modified toposolids up to date through a Revit dynamic model updater. For
 * each modified element, the updater reads the element's level and picks one of two paths. If the
 * level is not a building story, the element is unlinked from its stored existing-topo id and its
 * from/to shared parameters are cleared. The new topo elements found for it are then queued for
 * calculation, but only those on building-story levels. If the level is a building story, the
 * updater clears every toposolid whose stored ExistingTopoId points at the element. Queued items
 * are calculated in one batch after the loop. The constructor sets the static id that every other
 * member relies on, so it must run first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using CutFillCalculation.Calculation;
using EnvParametersForToposolid.Entities;
using EnvParametersForToposolid.Events;
using EnvParametersForToposolid.Storages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EnvParametersForToposolid.Updaters
{
    // 標高管理アップデータ
    public partial class ToposolidChangeCreatedPhaseUpdater : IUpdater
    {
        // アップデータID
        private const string ID = "3fc52a32-1d6a-4a82-a212-ab5a2205dcf8";
        /// <summary>
        /// Static, so the most recently constructed instance's id is what GetUpdaterId returns for
        /// every instance.
        /// </summary>
        private static UpdaterId Updater_id { get; set; }
        // アップデータの起動
        public ToposolidChangeCreatedPhaseUpdater(AddInId addInId)
        {
            // The GUID is fixed, so the updater keeps the same id across sessions for the same
            // add-in id.
            Updater_id = new UpdaterId(addInId, new Guid(ID));
            // Registration comes before the trigger setup, because Revit only accepts triggers for
            // an updater id that is already registered.
            RegisterUpdater();
            // アップデータトリガー登録
            RegisterTriggers();
            return;
        }
        //アップデータ登録
        public void RegisterUpdater()
        {
            // Revit refuses to register an id twice, so an existing registration and its triggers
            // are removed first and then replaced by this instance.
            if (UpdaterRegistry.IsUpdaterRegistered(Updater_id) == true)
            {
                UpdaterRegistry.UnregisterUpdater(Updater_id);
                UpdaterRegistry.RemoveAllTriggers(Updater_id);
            }
            // Passing false registers the updater as non-optional.
            UpdaterRegistry.RegisterUpdater(this, false);
        }
        public void Execute(UpdaterData data)
        {
            // Nothing runs while RvtEvents.IsSuspended is true; the empty branch just lets
            // execution continue otherwise.
            if (RvtEvents.IsSuspended is false) { } else { return; }
            Document doc = data.GetDocument();
            UIDocument UiDoc = new(doc);
            // Only modified ids are read; ids that Revit reports as added or deleted are not
            // handled here.
            ICollection<ElementId> getModeElements = data.GetModifiedElementIds();
            // Each id is looked up twice; ids that no longer resolve to an element are dropped.
            List<Element> modifiedElements = getModeElements.Where(x => doc.GetElement(x) is not null).Select(x => doc.GetElement(x)).ToList(); // 準備
            // The selection is read once, before the loop, and every CalculateItem receives this
            // same list.
            List<ElementId> elementIds = UiDoc.Selection.GetElementIds().ToList();
            List<CalculateItem> calculateItems = new();

            foreach (Element e in modifiedElements)
            {
                // The element's level id is read; elements without a level carry
                // InvalidElementId and are skipped entirely.
                ElementId? id = e.LevelId;
                if (id is null) { id = ElementId.InvalidElementId; }
                ElementId levelId = (ElementId)id;
                //（1）どのレベルに属するかを確認する
                if (levelId.Value != ElementId.InvalidElementId.Value)
                {
                    Element? levelElement = doc.GetElement(levelId);
                    //（2）属するレベルの内容を確認し，
                    if (levelElement is null) { continue; }
                    // レベルタイプを確認
                    Parameter? paramLevelType = levelElement.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY);
                    // A level without the building-story parameter counts as 0 and goes to the
                    // non-story branch; a value of 1 goes to the building-story branch below.
                    int levelType = paramLevelType is null ? 0 : paramLevelType.AsInteger();
                    if (levelType == 0)//（2）レベルでないときは
                    {
                        // EnvTopoExistingTopoIdプロパティの項目の値に対応する共有パラメータを探す
                        Schema? envTopoSchema = EnvTopoCalculationStorage.GetStorageIfExist(doc, false);
                        if (envTopoSchema is not null)
                        {
                            Field fbExistingTopoId = envTopoSchema.GetField("ExistingTopoId");
                            // The link record is deleted only when the element actually carries an
                            // entity of this schema, which is when the entity's Schema is not
                            // null.
                            if (e.GetEntity(envTopoSchema).Schema is not null)
                            {
                                EnvTopoCalculationStorage.DeleteLinkedExistingTopoId(doc, e.Id);
                            }
                        }
                        // 今作ったトポソリッドを探して，属性を順次取得（GetParameter）
                        Parameter? pFromLevel = e.get_Parameter(SharedParameters.FromLevel);
                        Parameter? pToLevel = e.get_Parameter(SharedParameters.ToLevel);
                        Parameter? pFromTopo = e.get_Parameter(SharedParameters.FromTopo);
                        Parameter? pToTopo = e.get_Parameter(SharedParameters.ToTopo);
                        Parameter? pStartdate = e.get_Parameter(SharedParameters.Startdate);
                        // Clearing happens only when all five shared parameters exist; Startdate
                        // is checked but its value is left untouched.
                        if (pStartdate is not null && pFromLevel is not null && pFromTopo is not null && pToLevel is not null && pToTopo is not null)
                        {
                            // 属性値クリア
                            if (pFromLevel.HasValue) { pFromLevel.ClearValue(); }
                            if (pFromTopo.HasValue) { pFromTopo.ClearValue(); }
                            if (pToLevel.HasValue) { pToLevel.ClearValue(); }
                            // ToTopo is cleared without a HasValue check, unlike the three
                            // parameters above.
                            pToTopo.ClearValue();
                        }

                        // （2）属するレベル情報が存在するときは，属性を書き替える
                        List<Element> newTopoElements = new();
                        try
                        {
                            // Any exception, including one from an element that is not a
                            // Toposolid, leaves the list empty, so nothing is queued for this
                            // element.
                            newTopoElements = CutFillProcessing.FindNewTopoElements(e as Toposolid);
                        }
                        catch (Exception) { }
                        // Candidates must have a FromLevel parameter and a FromTopo value, and
                        // IsFirstPhase must be 0; for example, an element with IsFirstPhase 1 is
                        // skipped.
                        List<Element> newTopoElementsAfter = newTopoElements.Where(x => x.get_Parameter(SharedParameters.FromLevel) is not null).Where(x => x.get_Parameter(SharedParameters.FromTopo).HasValue).Where(x => x.get_Parameter(SharedParameters.IsFirstPhase).AsInteger() == 0).ToList();
                        foreach (Element x in newTopoElementsAfter)
                        {
                            Parameter? fromLevel = x.get_Parameter(SharedParameters.FromLevel);
                            Parameter? fromTopo = x.get_Parameter(SharedParameters.FromTopo);
                            Parameter? toLevel = x.get_Parameter(SharedParameters.ToLevel);
                            Parameter? toTopo = x.get_Parameter(SharedParameters.ToTopo);
                            // The non-short-circuit | evaluates every null test; an item is built
                            // only when all four parameters exist.
                            if (!(fromLevel is null | fromTopo is null | toLevel is null | toTopo is null))
                            {
                                // 属性値コピー
                                ElementId? elementId = x.LevelId;
                                if (elementId is null) { elementId = ElementId.InvalidElementId; }
                                ElementId levelElementId = (ElementId)elementId;
                                //（1）どのレベルに属するかを確認する
                                if (levelElementId.Value != ElementId.InvalidElementId.Value)
                                {
                                    Element? levelElementThis = doc.GetElement(levelElementId);
                                    if (levelElementThis is not null)
                                    {
                                        //（2）属するレベルの内容を確認し，
                                        Parameter? paramLevelTypeThis = levelElementThis.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY);
                                        int levelTypeThis = paramLevelTypeThis is null ? 0 : paramLevelTypeThis.AsInteger();
                                        // Only new topo elements on a building-story level are
                                        // queued; those on other levels are ignored.
                                        if (levelTypeThis > 0)
                                        //（3）属するレベルの範囲情報に該当項目の値がある時のみ、属する属性値としてコピー
                                        {
                                            // Items queued by this updater are always marked as
                                            // not first phase.
                                            bool fbIsFirstPhase = false;

                                            CalculateItem calculateItem = new(x, fromLevel, fromTopo, toLevel, toTopo, fbIsFirstPhase, elementIds);
                                            calculateItems.Add(calculateItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Because of this check, a negative story value does nothing in this
                        // branch.
                        if (levelType > 0)
                        {
                            // 「施工対象」の場合
                            Schema? envTopoSchema = EnvTopoCalculationStorage.GetStorageIfExist(doc, false);
                            if (envTopoSchema is not null)
                            {
                                Field fbExistingTopoId = envTopoSchema.GetField("ExistingTopoId");
                                // When ExistingTopoId is not stored as a String field, the whole
                                // Execute returns here, so items already queued for earlier
                                // elements are never calculated.
                                if (!fbExistingTopoId.ValueType.Name.Equals("String")) return;
                                // Only toposolids that carry an entity of the storage schema are
                                // collected, so others are never examined.
                                List<Element> searchTopoes = new FilteredElementCollector(doc).OfClass(typeof(Toposolid)).WherePasses(new ExtensibleStorageFilter(EnvTopoCalculationStorage.GetStorageGuid())).ToList();
                                List<Element> removeItems = new();
                                try
                                {
                                    // Only toposolids whose stored ExistingTopoId equals this
                                    // element's UniqueId are kept; null and empty values are
                                    // excluded first.
                                    removeItems = searchTopoes.Where(x => x.GetEntity(envTopoSchema).Get<string>(fbExistingTopoId) is not null).Where(x => x.GetEntity(envTopoSchema).Get<string>(fbExistingTopoId) != string.Empty).Where(x => x.GetEntity(envTopoSchema).Get<string>(fbExistingTopoId) == e.UniqueId).ToList();
                                }
                                catch (Exception)
                                {
                                    // A failure while reading the stored ids ends the whole
                                    // Execute, which also drops any items queued earlier.
                                    return;
                                }
                                // 既存トポの監視対象トポのデータをクリアする
                                if (removeItems.Any() is true)
                                {
                                    // The same three filters used for new topo elements are
                                    // applied before any data is cleared.
                                    List<Element> removeItems1 = removeItems.Where(x => x.get_Parameter(SharedParameters.FromLevel) is not null).Where(x => x.get_Parameter(SharedParameters.FromTopo).HasValue).Where(x => x.get_Parameter(SharedParameters.IsFirstPhase).AsInteger() == 0).ToList();
                                    foreach (Element removeItem in removeItems1)
                                    {
                                        Parameter? pFromLevelRemove = removeItem.get_Parameter(SharedParameters.FromLevel);
                                        Parameter? pToLevelRemove = removeItem.get_Parameter(SharedParameters.ToLevel);
                                        Parameter? pFromTopoRemove = removeItem.get_Parameter(SharedParameters.FromTopo);
                                        Parameter? pToTopoRemove = removeItem.get_Parameter(SharedParameters.ToTopo);
                                        Parameter? pStartdateRemove = removeItem.get_Parameter(SharedParameters.Startdate);
                                        // The link is deleted before the parameter check, so it is
                                        // removed even when some shared parameters are missing.
                                        EnvTopoCalculationStorage.DeleteLinkedExistingTopoId(doc, removeItem.Id);
                                        if (pStartdateRemove is not null && pFromLevelRemove is not null && pFromTopoRemove is not null && pToLevelRemove is not null && pToTopoRemove is not null)
                                        {
                                            // 属性値クリア
                                            if (pFromLevelRemove.HasValue) { pFromLevelRemove.ClearValue(); }
                                            if (pFromTopoRemove.HasValue) { pFromTopoRemove.ClearValue(); }
                                            if (pToLevelRemove.HasValue) { pToLevelRemove.ClearValue(); }
                                            pToTopoRemove.ClearValue();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The calculation is not created at all when nothing was queued.
            if (calculateItems.Any() is false) { return; }
            CalculationClass retrunAction = new(calculateItems);
            // The UIApplication is built from the changed document's Application and passed to the
            // batch calculation.
            UIApplication uiapp = new(data.GetDocument().Application);
            retrunAction.Calculate(uiapp);
        }
        public string GetAdditionalInformation()
        {
            // The same text as GetUpdaterName is returned as the additional information.
            return "ToposolidChange";
        }

        public ChangePriority GetChangePriority()
        {
            // Revit uses this priority to decide when this updater runs relative to other updaters
            // in the same transaction.
            ChangePriority returnValue = ChangePriority.StructuralAnalysis;
            return returnValue;
        }

        public UpdaterId GetUpdaterId()
        {
            return Updater_id;
        }

        public string GetUpdaterName()
        {
            // ユーザー通知名
            return "ToposolidChange";
        }
    }
}
