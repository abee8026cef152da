/// <summary>
/// Marks a module, at most once, with an integer version kept in the read-only Version field.
/// </summary>
[System.AttributeUsage(
    System.AttributeTargets.Module,
    AllowMultiple = false,
    Inherited = false)]
internal sealed class ModuleVersionAttribute : System.Attribute
{
    public readonly int Version;

    public ModuleVersionAttribute(int addInVersion)
    {
        this.Version = addInVersion;
    }
}
