/*
 * Pairs a schema creation rule with a display name that CreateName computes once in the
 * constructor; Name returns that cached string.
 */
using ColorAnalyseCommonSchemas.Misc;

internal sealed partial class SchemaRuleWrapper
{
    #region Private Members

    private readonly SchemaCreationRule _rule;
    private readonly string _name;

    #endregion

    #region Constructors

    public SchemaRuleWrapper(SchemaCreationRule rule)
    {
        _rule = rule;
        _name = CreateName(rule);
    }

    #endregion

    #region Public Properties

    public string Name
    {
        get { return _name; }
    }

    #endregion
}
