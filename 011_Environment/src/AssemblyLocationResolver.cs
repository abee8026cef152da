using System.Reflection;

internal sealed class AssemblyLocationResolver : PathResolverBase
{
    public AssemblyLocationResolver()
    {
    }

    public string ResolvePath(RibbonButtonBase button, string version = "", string assemblyName = "Environment.dll")
    {
        // Swaps the assembly file name in this assembly's own location for the button title, so
        // the command file must sit beside this assembly. If the name does not occur in the
        // location, the path is returned unchanged.
        return Assembly.GetExecutingAssembly().Location.Replace(assemblyName, button.AssemblyName);
    }
}
