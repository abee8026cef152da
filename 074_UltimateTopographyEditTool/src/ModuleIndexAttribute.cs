using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Applied once per module to carry an integer index.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleIndexAttribute : Attribute {
    public readonly int Index;
    public ModuleIndexAttribute(int index) {
        Index = index;
    }
}
