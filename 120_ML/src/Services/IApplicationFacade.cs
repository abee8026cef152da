using Autodesk.Revit.UI;
namespace ML.Services;

/// <summary>
///     Provides entry points to classes that start the plugin processing chain and initialize other services
/// </summary>
public interface IApplicationFacade
{
    /// <summary>
    ///     The entry point for all other methods
    /// </summary>
    void Start(UIControlledApplication application);

    /// <summary>
    ///     Stars functionality of elevating points by offset from isogypsum
    /// </summary>
    /// <param name="uidoc"></param>
    void SetElevations(UIDocument uidoc);

    /// <summary>
    ///     Adjusts the values of the offset elevation of the points near the isogypsum lines
    /// </summary>
    void CheckElevations(UIDocument uidoc);

    void CreateIsogypsumsCrossLine(UIApplication uiapp);

    /// <summary>
    /// Called by SetElevationCrossLineCommand, which reports success once this returns; it takes
    /// the UIApplication, not a UIDocument like SetElevations.
    /// </summary>
    void SetIsogypsumsElevationByCrossLine(UIApplication uiapp);
}
