/*
 * Takes the SourceTree that is current at construction and owns its own Random instance.
 * PredicateCache holds two CandidateItem predicate slots and a shared instance.
 */
using System;

internal sealed partial class SourceBinder
{
    private readonly Random random;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private SourceTree sourceTree;
    
    public SourceBinder() {
        random = new global::System.Random();
        SetSourceTree(SourceTree.GetCurrent());
    }
    [global::System.Serializable]
    private sealed class PredicateCache {
        public static global::System.Func<CandidateItem,bool> firstPredicate;
        public static global::System.Func<CandidateItem,bool> secondPredicate;
        public static readonly PredicateCache instance = new PredicateCache();
    }
}
