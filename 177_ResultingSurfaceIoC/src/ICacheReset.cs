namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal interface ICacheReset
{
    /// <summary>
    /// Starts the installed tool that the registry names (RegistryToolLauncher, the container's registry app launcher).
    /// </summary>
    void LaunchInstalledTool();
}
