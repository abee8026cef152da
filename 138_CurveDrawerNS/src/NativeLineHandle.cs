/// <summary>
/// A RadialAnnotation built from a native handle with the default InternalUnitType.
/// </summary>
internal sealed class NativeLineHandle : RadialAnnotation
    {
        public NativeLineHandle(nint handle) : base(handle, default(InternalUnitType))
        {
        }
    }
