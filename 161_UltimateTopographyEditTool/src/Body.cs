/*
 * Describes a method body to be compiled: its flags, local variable types, exception handlers,
 * maximum stack depth and the writer that emits its IL. Each boolean property reads or writes one
 * BodyFlags value inside Flags through GetFlag and SetFlag, so changing one leaves the other bits
 * as they were.
 */
using System.Reflection;

internal sealed class Body : NamedItem {
    public BodyFlags Flags;
    public TypeRef[] LocalTypes;
    public ExceptionHandlerInfo[] ExceptionHandlers;
    public int MaxStack;
    public long Id;
    public object Context;
    public object Tag;
    public string Key;
    public bool Inline;
    public bool IsLoaded;
    public string Text;
    internal BodyWriter Filter;
    internal MethodBase SourceMethod;

    public bool RuntimeInlineEH {
        get { return GetFlag(BodyFlags.RuntimeInlineEH); }
        set { SetFlag(BodyFlags.RuntimeInlineEH, value); }
    }

    public bool InitLocals {
        get { return GetFlag(BodyFlags.InitLocals); }
        set { SetFlag(BodyFlags.InitLocals, value); }
    }

    public bool IsStatic {
        get { return GetFlag(BodyFlags.IsStatic); }
        set { SetFlag(BodyFlags.IsStatic, value); }
    }

    public bool Flag8 {
        get { return GetFlag(BodyFlags.Flag8); }
        set { SetFlag(BodyFlags.Flag8, value); }
    }

    public bool Flag9 {
        get { return GetFlag(BodyFlags.Flag9); }
        set { SetFlag(BodyFlags.Flag9, value); }
    }

    public bool Flag7 {
        get { return GetFlag(BodyFlags.Flag7); }
        set { SetFlag(BodyFlags.Flag7, value); }
    }

    public Body(string name) : base(name) {
        // DynamicMethodBuilder passes this value to SetCode as the maximum evaluation stack depth.
        MaxStack = 8;
    }

    private bool GetFlag(BodyFlags flag) {
        // True only when every bit of flag is set, so a multi-bit value that is partly set reads
        // as false.
        return (Flags & flag) == flag;
    }

    private void SetFlag(BodyFlags flag, bool value) {
        if (value) {
            Flags |= flag;
            return;
        }
        Flags &= ~flag;
    }
}
