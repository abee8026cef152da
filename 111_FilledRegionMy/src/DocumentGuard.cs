using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;
using System;
using System.Linq;

/// <summary>
/// 表皮追踪器
/// </summary>
internal static class DocumentGuard
{
    /// <summary>
    /// 已遍历
    /// </summary>
    private static string _traversed = Data.TraversedByAppName;

    /// <summary>
    /// 表皮追踪器Guid
    /// </summary>
    public static readonly Guid storageGuid = new Guid(Data.DocumentTrackerGuid);

    /// <summary>
    /// 表皮追踪器文件
    /// </summary>
    /// <param name="document"></param>
    /// <returns></returns>
    public static bool IsDocumentDisabled(Document document)
    {
        try
        {
            // Family documents and null count as disabled, so updaters never act on them.
            if (document == null || document.IsFamilyDocument)
            {
                return true;
            }

            // If no tracker exists and the tracker schema is known, one is created, which needs an
            // open transaction; a failure lands in the catch and reports disabled.
            DataStorage tracker = GetTracker(document);
            bool exist = IsFlagSet(tracker);
            return exist;
        }
        catch
        {
            // Errors are treated as disabled so the add-in stays inactive when the state cannot be
            // read.
            return true;
        }
    }

    /// <summary>
    /// 表皮追踪器文件
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static bool IsFlagSet(Element element)
    {
        Schema schema = Schema.Lookup(storageGuid);
        if (schema == null)
        {
            return false;
        }

        Entity entity = null;
        try
        {
            entity = element.GetEntity(schema);
        }
        catch
        {
            //ignore
        }
        // An absent entity reads as not set, so a fresh tracker leaves the document enabled.
        if (entity == null || element.GetEntity(schema).Schema == null)
        {
            return false;
        }

        if (!EntityIsValid(entity))
        {
            return false;
        }
        string traversedStr = entity.Get<string>(_traversed);
        if (string.IsNullOrEmpty(traversedStr))
        {
            return false;
        }

        try
        {
            // Only text parsing as "true" in any casing disables; other text returns false.
            bool result = Convert.ToBoolean(traversedStr);
            return result;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// 实体是有效值
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    private static bool EntityIsValid(Entity entity)
    {
        return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
    }

    /// <summary>
    /// 获取表皮追踪器
    /// </summary>
    /// <param name="doc"></param>
    /// <returns></returns>
    private static DataStorage GetTracker(Document doc)
    {
        return GetTrackerInternal(doc) ?? GetTrackerInternalNew(doc);
    }

    /// <summary>
    /// 新建表皮追踪器
    /// </summary>
    /// <param name="doc"></param>
    /// <returns></returns>
    private static DataStorage GetTrackerInternalNew(Document doc)
    {
        Schema schema = Schema.Lookup(storageGuid);
        if (schema == null)
        {
            return null;
        }

        DataStorage storage = DataStorage.Create(doc);
        storage.SetEntity(new Entity(schema));
        return storage;
    }

    /// <summary>
    /// 获取表皮追踪器
    /// </summary>
    /// <param name="doc"></param>
    /// <returns></returns>
    private static DataStorage GetTrackerInternal(Document doc)
    {
        // Finds the first DataStorage carrying an entity of the tracker schema; null when none
        // exists.
        return new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).WherePasses(
            new ExtensibleStorageFilter(storageGuid)).Cast<DataStorage>().FirstOrDefault();
    }
}
