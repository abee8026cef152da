/*
 * An immutable pair of values with value equality. Equals and GetHashCode use the default
 * comparers of both parts, and ToString fills a string table template with both parts.
 */
using System;

internal sealed class Pair<T0, T1> {
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    
    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    public Pair(T0 a, T1 b) {
        this.first = a;
        this.second = b;
    }
    
    public T0 GetFirst() {
        return this.first;
    }
    
    public T1 GetSecond() {
        return this.second;
    }
    
    /// <summary>
    /// True for the same object, or for another Pair&lt;T0, T1&gt; whose two parts match. A null or
    /// differently typed argument becomes null through the as-cast, so the result is false.
    /// </summary>
    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    public override bool Equals(object a) {
        Pair<T0, T1> b = (a as Pair<T0, T1>);
        return (object.ReferenceEquals(this, b) 
                    || ((object.ReferenceEquals(b, null) == false) 
                    && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, b.first) 
                    && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, b.second)));
    }
    
    /// <summary>
    /// Seeds with a constant, multiplies by another, then adds the second hash, so swapping the
    /// parts usually changes the result. A null part contributes 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    public override int GetHashCode() {
        return ((((-192790464 + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first)) 
                    * -1521134295) 
                    + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second)));
    }
    
    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    public override string ToString() {
        string a = StringTable.GetString(521925981);
        // Null parts are passed as null, which string.Format renders as empty text. The null
        // provider means current-culture formatting.
        object[] b = new object[] {
                (this.first != null ? this.first.ToString() : null),
                (this.second != null ? this.second.ToString() : null)};
        return string.Format(((global::System.IFormatProvider)(null)), a, b);
    }
}
