using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class CurveChainBuilder2 : IPointGrouper {
  /// <summary>
  /// Groups consecutive connected lines into chains, joins the last chain onto the first when they
  /// meet, and turns each valid chain into a loop relative to origin.
  /// </summary>
  public IList<SketchLoop> GroupPoints( IList<SplitLine2> lines,
                                        Autodesk.Revit.DB.XYZ origin ) {
    // Reverse the IList<SplitLine2> to maintain the original order
    Stack<SplitLine2> pending = new Stack<SplitLine2>( lines.Reverse() );
    List<IList<SplitLine2>> chains = new List<IList<SplitLine2>>();
    // Process the IList<SplitLine2> using a stack
    while ( pending.Any() ) {
      SplitLine2 first = pending.Pop();
      List<SplitLine2> chain = new List<SplitLine2>{ first };
      // Find consecutive lines
      CollectConnected( first, chain, pending );
      // Add the found chain to the list
      chains.Add( chain );
    }

    MergeWrapAround( chains );
    return chains.Where( IsValidChain ).Select( chain => CreateLoop( chain, origin ) ).ToList();
  }

  /// <summary>
  /// Closes a loop that the input order split across the start and end of the list, as when the
  /// first line of the list is mid-ring.
  /// </summary>
  private void MergeWrapAround( List<IList<SplitLine2>> chains ) {
    if ( chains.Count < 2 )
      return;
    IList<SplitLine2> lastChain = chains.Last();
    SplitLine2 lastLine = lastChain.Last();
    IList<SplitLine2> firstChain = chains.First();
    SplitLine2 firstLine = firstChain.First();
    if ( !AreConnected( lastLine, firstLine ) )
      return;
    // The last chain goes first so the merged lines stay in end-to-start order.
    List<SplitLine2> merged = lastChain.Concat( firstChain ).ToList();
    // Index 0 is removed before the last index so the second index is computed on the shortened
    // list and still points at the old last chain.
    chains.RemoveAt( 0 );
    chains.RemoveAt( chains.Count - 1 );
    // Add the merged chain
    chains.Add( merged );
  }

  /// <summary>
  /// Only the top of the stack is checked, so a chain only grows through lines that follow each
  /// other in the input order.
  /// </summary>
  private void CollectConnected( SplitLine2 current, List<SplitLine2> chain, Stack<SplitLine2> pending ) {
    if ( !pending.Any() )
      return;
    SplitLine2 next = pending.Peek();
    if ( !AreConnected( current, next ) )
      return;
    pending.Pop();
    chain.Add( next );
    CollectConnected( next, chain, pending );
  }

  /// <summary>
  /// The test is one-way: it checks that current holds the start of next, not the reverse.
  /// </summary>
  private bool AreConnected( SplitLine2 current, SplitLine2 next ) { return current.ContainsStartOf( next ); }
}
