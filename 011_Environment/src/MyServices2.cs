using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;

/// <summary>
/// The loader's "My" services: the application (its version) and the computer it runs on, whose
/// registry the settings live in.
/// Other parts hold their own MyServices2; a part that is built with this one marks its copy
/// partial.
/// </summary>
internal sealed partial class MyServices2
{
    private static readonly ApplicationBase currentApplication = new ApplicationBase();

    private static readonly Computer currentComputer = new Computer();

    internal static ApplicationBase CurrentApplication => currentApplication;

    internal static Computer CurrentComputer => currentComputer;
}
