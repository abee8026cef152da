/*
 * Wraps a schema creation rule as an entry for a selection list. The constructor resolves the
 * rule's localized display name once, through the container's language provider, and keeps both
 * the rule and the name for the control to read.
 */
using System;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;

/// <summary>
/// 对应于界面的选择框
/// </summary>
internal sealed class  SchemaRuleItem
{
    private readonly SchemaCreationRule rule;
    private readonly string name;

    public SchemaRuleItem(SchemaCreationRule rule)
    {
        this.rule = rule;
        // The name is resolved once here and does not follow later language changes.
        name = GetName(rule);
    }


    public SchemaCreationRule GetRule()
    {
        return rule;
    }

    public string Name => name;

    private string GetName(SchemaCreationRule rule)
    {
        var multiLangService = IoCContainer.ResolveMain<IMultilangProvider>();

        var key=  GetKey(rule);
        return multiLangService.GetText(key);
    }

    private MultiLangKey GetKey(SchemaCreationRule rule)
    {
        switch (rule)
        {
     
            case SchemaCreationRule.NumberOfRanges:
                return MultiLangKey.NameNumberOfRanges;
            case SchemaCreationRule.RangeInterval:
                return MultiLangKey.NameRangeInterval;
            default:
                // Only NumberOfRanges and RangeInterval have a text key, so any other rule makes
                // the constructor throw.
                throw new ArgumentOutOfRangeException(nameof(rule), rule, null);
        }
    }
}
