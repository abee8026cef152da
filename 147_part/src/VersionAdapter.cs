/*
 * Chooses a dialog host implementation by Revit version at start-up and forwards every call to it.
 * Until OnStartup has run, every forwarded call does nothing.
 */
using Autodesk.Revit.UI;
using System.Globalization;


internal sealed class VersionAdapter : IOptionsDialogHost
{
    private IOptionsDialogHost _impl;

    public VersionAdapter()
    {
    }

    public void OnStartup(UIControlledApplication uiControlledApplication)
    {
        var version = GetVersion(uiControlledApplication);

        _impl = GetFacade(version);
    }

    private IOptionsDialogHost GetFacade(int version)
    {
        // Versions below 2027 use DialogBarRowResolver, and so does an unparseable version, which
        // maps to 0; later versions use DefaultDialogHost.
        if (version < 2027)
        {
            return new DialogBarRowResolver();
        }

        return new DefaultDialogHost();
    }

    private int GetVersion(UIControlledApplication uiControlledApplication)
    {
        var applicationVersion = uiControlledApplication.ControlledApplication.VersionNumber;

        // The version is parsed with the invariant culture, so the result does not depend on the
        // user's locale.
        if (!int.TryParse(applicationVersion, NumberStyles.Any, CultureInfo.InvariantCulture,
                out var versionInt))
        {
            return 0;
        }

        return versionInt;
    }


    public void OnUpdate(UIApplication uiApplication, double dValue)
    {
        _impl?.OnUpdate(uiApplication, dValue);
    }

    public void Activate()
    {
        _impl?.Activate();
    }

    public void Deactivate()
    {
        _impl?.Deactivate();
    }

    public void AdditionalFinish()
    {
        _impl?.AdditionalFinish();
    }
}
