namespace WalEditorAdvanced.PointsWork
{
    /// <summary>A value with its index in the list it was taken from.</summary>
    internal class p<T1, T2> : IndexedValue<T1, T2>
    {
    }

    /// <summary>The fields of p (a member may not bear its own class's name, so they stand here).</summary>
    internal class IndexedValue<T1, T2>
    {
        public T2 id;
        public T1 p;
    }
}
