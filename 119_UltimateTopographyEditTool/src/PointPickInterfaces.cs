/*
 * Declares internal contracts for interactive point picking and on-screen feedback. They cover
 * starting and updating a point selector, feeding in model and screen points, hooking window and
 * key input, serving DirectContext3D graphics, and holding options for point graphic controls.
 * Screen positions use System.Drawing.Point, while model positions use Revit XYZ.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IPointSelector
{
    /// <summary>
    /// Start needs the UIApplication and a first point, while Update then takes only later points.
    /// </summary>
    void Start(UIApplication uiapp, XYZ point);
    void Update(XYZ point);
}

internal interface IPointInput
{
    void SetDocument(UIDocument uidoc);
    void SetPoint(XYZ point);
    void SetScreenPoint(System.Drawing.Point point);
}

internal interface IPickHandler
{
    void Subscribe(IntPtr windowHandle);
    void Subscribe();
    void Unsubscribe();
    void Hook();
    /// <summary>
    /// Handlers receive nullable System.Drawing.Point values, so a callback can be given no point;
    /// each delegate-taking Subscribe has an Unsubscribe with the same delegate type.
    /// </summary>
    void Subscribe(Action<System.Drawing.Point?> handler);
    void Unsubscribe(Action<System.Drawing.Point?> handler);
    void Subscribe(Action<System.Drawing.Point?, System.Drawing.Point?> handler);
    void Unsubscribe(Action<System.Drawing.Point?, System.Drawing.Point?> handler);
    void Subscribe(Action handler);
    void Unsubscribe(Action handler);
    void Hook(Action<System.Drawing.Point?> handler);
    void SetKeyHandler(Action<System.Drawing.Point?> handler);
    void Hook(Action<System.Drawing.Point?, System.Drawing.Point?> handler);
    void SetKeyHandler(Action<System.Drawing.Point?, System.Drawing.Point?> handler);
}

internal interface ISettingsProvider
{
    HighlightMode GetSettings();
}

/// <summary>
/// Inherits Revit's IDirectContext3DServer and IExternalServer, so an implementation must also
/// carry the members of those interfaces besides the Attach and Detach overloads here.
/// </summary>
internal interface IDirectContextServer : Autodesk.Revit.DB.DirectContext3D.IDirectContext3DServer, Autodesk.Revit.DB.ExternalService.IExternalServer
{
    void Attach();
    void Attach(Document doc);
    void Detach();
    void Attach(UIView view);
    /// <summary>
    /// Attach and Detach with an Action&lt;UIView, Transform&gt; form a pair that takes the same
    /// delegate type.
    /// </summary>
    void Attach(Action<UIView, Transform> handler);
    void Detach(Action<UIView, Transform> handler);
}

internal interface IInitializer2
{
    void Initialize(UIControlledApplication application);
    void StartTracking(UIApplication uiapp);
    void Shutdown();
    void Stop();
    /// <summary>
    /// Takes a screen point, not a model XYZ.
    /// </summary>
    void HighlightAtPoint(System.Drawing.Point point);
    void Restart();
}

internal interface IOptionsHolder
{
    /// <summary>
    /// Add2 and Remove take a single PointGraphicControl, while ClearAll, SetHiddenForAll and
    /// SaveOptions act without naming one.
    /// </summary>
    void Add2(PointGraphicControl control);
    void Remove(PointGraphicControl control);
    void ClearAll();
    void ResetOptions();
    void SetHidden(bool isHidden);
    void SaveOptions();
    void SetHiddenForAll(bool isHidden);
}

internal interface IImageTypeProvider
{
    void Initialize();
    string GetImagePath(UltimateTopographyEditTool.Common.EnumsNS.TemporaryGraphicImageType imageType);
}
