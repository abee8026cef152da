/*
 * Records which element type each type name stands for by saving name-to-UniqueId pairs in a
 * document through the injected key-value store, and later resolves those names back to types.
 * CloneEachType builds the pairs and writes them inside one transaction. GetMainEnvironmentType
 * reads the same store and returns types in the order of the requested names, so it finds only
 * pairs that an earlier save put into that document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
///     タイプ対応管理
/// </summary>
internal sealed class ElementTypeMapper : ITypeSetProcessor
{
    private readonly IKeyValueStore mappingStore;

    /// <summary>
    ///     構築関数
    /// </summary>
    /// <param name="store"></param>
    public ElementTypeMapper(IKeyValueStore store)
    {
        mappingStore = store;
    }

    /// <summary>
    ///     タイプ名と対象タイプの対応を記録する
    /// </summary>
    /// <param name="document">記録先書類</param>
    /// <param name="typeNames">タイプ名一覧</param>
    /// <param name="targetTypes">対応するタイプ</param>
    /// <param name="targetDocument">参照書類</param>
    public void CloneEachType(Document                           document, IList<string> typeNames,
                              ElementType[]                      targetTypes, Document targetDocument
    )
    {
        // 対応を生成しその後取引を開始
        Dictionary<string, string> IdSetter =
            GetStringEquity(typeNames, targetTypes, targetDocument);
        // When no pair survives the filtering, no transaction is opened and nothing already stored
        // is changed.
        if ( !IdSetter.Any()) return;
        using ( Transaction Transaction = new(document))
        {
            Transaction.Start("環境部材プラグイン：タイプ取得（WALLSTD300含む）");
            mappingStore.SaveSettings(document, IdSetter);
            Transaction.Commit();
        }
    }

    /// <summary>
    ///     辞書構造を用いて同値度を記録する
    /// </summary>
    /// <param name="typeNames"></param>
    /// <param name="targetTypes"></param>
    /// <param name="targetDocument"></param>
    /// <returns></returns>
    private Dictionary<string, string> GetStringEquity(IList<string> typeNames, ElementType[] targetTypes,
                                                       Document targetDocument
    )
    {
        Dictionary<string, string> returnValue = new();
        // typeNames and targetTypes are read in parallel by index, so targetTypes needs at least
        // as many entries as typeNames.
        for ( int Index = 0; Index < typeNames.Count; Index++ )
        {
            string? TargetTypeName = typeNames[Index];
            if ( TargetTypeName == null ) continue;
            // Document.GetElement with a string looks up by unique id, so an entry is kept only
            // when its name resolves to an ElementType in targetDocument.
            if ( targetDocument.GetElement(TargetTypeName) is not ElementType ) continue;

            ElementType? TargetType = targetTypes[Index];
            if ( TargetType == null ) continue;

            // Add throws on a repeated name, which aborts the save before any transaction starts.
            returnValue.Add(TargetTypeName, TargetType.UniqueId);
        }

        return returnValue;
    }

    /// <summary>
    ///     タイプを取得する
    /// </summary>
    /// <param name="document"></param>
    /// <param name="typeNames"></param>
    /// <returns></returns>
    public ElementType[] GetMainEnvironmentType(Document document, IList<string> typeNames)
    {
        IDictionary<string, string> StringEquity = mappingStore.LoadSettings(document);
        // The result has one slot per name, in the same order; a name with no stored pair, or
        // whose id no longer resolves to an ElementType, gives null.
        return typeNames
              .Select(TypeName => GetTargetType(StringEquity, document, TypeName))
              .ToArray();
    }


    private ElementType? GetTargetType(IDictionary<string, string> hashedType, Document document, string targetName)
    {
        if ( !hashedType.TryGetValue(targetName, out string? Value) ) return null;
        return document.GetElement(Value) as ElementType;
    }
}
