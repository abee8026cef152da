/*
 * Keeps a list of analysis level records, which the parameterless constructor leaves null.
 */
using System.Collections.Generic;

internal sealed partial class LevelRangeFactory : IElementCollector
{
    #region Private Members

    private IList<AnalysisLevelInfo> _levels;

    #endregion

    public LevelRangeFactory()
    {
    }
}
