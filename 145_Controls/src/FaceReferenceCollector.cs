/*
 * Holds the reference resolver, grouper and comparer for an IReferenceHighlighter, plus
 * panel-state bookkeeping: a set of states, a list of states, a current state and a current index.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceReferenceCollector : IReferenceHighlighter
{
    private readonly IReferenceResolver2 referenceResolver;
    private readonly IReferenceGrouper2 referenceGrouper;
    private readonly IReferenceComparer refComparer;
    /// <summary>
    /// The constructor sets none of the state fields: states, currentState and stateList start
    /// null, and currentIndex starts at 0.
    /// </summary>
    private HashSet<IPanelState> states;
    private IPanelState currentState;
    private int currentIndex;
    private IList<IPanelState> stateList;
    public FaceReferenceCollector(IReferenceResolver2 referenceResolver, IReferenceGrouper2 referenceGrouper, IReferenceComparer refComparer)
    {
        this.referenceResolver = referenceResolver;
        this.referenceGrouper = referenceGrouper;
        this.refComparer = refComparer;
    }
}
