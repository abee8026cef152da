/// <summary>
/// Declares a module-level attribute holding one integer tag per module. It also provides a string
/// lookup by integer id that returns a cached value when present and otherwise defers to Decode.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleTagAttribute : System.Attribute {
    public readonly int Tag;
    public ModuleTagAttribute(int tag) {
        this.Tag = tag;
    }
}
internal static partial class ResourceStringDecoder {
    private static System.Collections.Concurrent.ConcurrentDictionary<int, string> cache = new System.Collections.Concurrent.ConcurrentDictionary<int, string>();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string Lookup(int id) {
        string value;
        // On a cache miss, Lookup passes true to Decode.
        if (cache.TryGetValue(id, out value)) {
            return value;
        }
        return ResourceStringDecoder.Decode(id, true);
    }
}
