/*
 * Gathers six element services behind IDataCopier2 and stores them as passed.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class ParameterCopyTask : IDataCopier2
{
    private readonly IParameterCopier parameterCopier;
    private readonly IElementJoiner elementJoiner;
    private readonly IElementConnector elementConnector;
    private readonly IElementRelation elementRelation;
    private readonly IElementPairLinker2 pairLinker;
    private readonly IElementSwapper elementSwapper;
    /// <summary>
    /// The parameter order differs from the field order. elementSwapper is the fourth argument, and
    /// elementRelation and pairLinker are the fifth and sixth, so positional callers must follow
    /// the parameter list, not the field list.
    /// </summary>
    public ParameterCopyTask(IParameterCopier parameterCopier, IElementJoiner elementJoiner, IElementConnector elementConnector, IElementSwapper elementSwapper, IElementRelation elementRelation, IElementPairLinker2 pairLinker)
    {
        this.parameterCopier = parameterCopier;
        this.elementJoiner = elementJoiner;
        this.elementConnector = elementConnector;
        this.elementRelation = elementRelation;
        this.pairLinker = pairLinker;
        this.elementSwapper = elementSwapper;
    }


}
