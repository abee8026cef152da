/*
 * Declares the internal contracts the tool's parts are written against: tool state, highlighting,
 * curve matching and ordering, point resolution and picking, panel and dialog hosting, property
 * binding, mode switching and navigation. Only member signatures appear here, so behaviour comes
 * from the implementing classes. Most members take Revit's UIApplication, Document, View or XYZ
 * types directly. ToolStep, aliased above, is the step value shared by IEditorContext.MainMode,
 * IPropertyBinder.Bind and IModeSwitcher.SwitchMode.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IToolState
{
    bool IsActive();
    object GetState();
    void Reset();
}

internal interface IRefreshable
{
    void Refresh();
}

/// <summary>
/// Two overloads share a name: one takes curve elements and curves and returns a pair of an element
/// id list and a curve list, the other takes two curve lists and returns only a bool.
/// </summary>
internal interface ICurveMatcher
{
    (IList<ElementId>, IList<Curve>) MatchCurveElements(IList<CurveElement> curveElements, IList<Curve> curves);
    bool MatchCurveElements(IList<Curve> first, IList<Curve> second);
}

internal interface IHighlighter
{
    void Highlight(IList<Reference> references, HighlightMode mode);
    void HighlightReference(UIDocument uiDocument, Reference reference);
    bool IsHighlighted(Reference reference);
    void ClearHighlights();
    void Commit();
}

/// <summary>
/// Groups setters for the editor's current settings; Document and MainMode are the only properties,
/// both readable and writable, and IsEnabled is the only method that returns a value.
/// </summary>
internal interface IEditorContext
{
    ToolStep MainMode { get; set; }
    void SetDisplaySettings(CommandId commandId);
    void SetSelectionSource(CacheStore source);
    void SetHighlightMode(HighlightMode mode);
    void SetFlag(bool value);
    void SetElevationMode(ElevationMode mode);
    void SetDirection(Direction direction);
    void SetSurfaceType(BridgeService surfaceType);
    void SetExtremum(Extremum extremum);
    void SetPoint(System.Drawing.Point point);
    void SetEnabledFlag(bool value);
    bool IsEnabled();
    void SetEnabled(bool value);
    Document Document { get; set; }
    void SetViews(IList<View> views);
    void SetIndex(int index);
    void SetCount(int count);
}

internal interface IPointResolver
{
    ITopoPoint ResolvePoint(XYZ point);
    void SetDocument(Document document);
    void Complete();
}

// IElementCollector4: the tool's IElementCollector here, named apart, for 145 holds another IElementCollector (other members) in the same global namespace
internal interface IElementCollector4
{
    IList<CurveChain> CollectElements(Element element);
}

internal interface IPointPicker
{
    void Pick(UIApplication uiApplication);
    void Pick(XYZ point);
    void Update(XYZ point);
}

internal interface ICurveOrderer
{
    IList<List<Curve>> OrderCurves(IList<Curve> curves, ChainMode mode);
}

internal interface IDocumentValidator
{
    void Execute(UIApplication uiApplication);
    bool Validate(Document document);
}

internal interface IThinRestorable
{
    void SetThin();
    void Restore();
}

internal interface IAppInitializer
{
    void Initialize(UIApplication uiApplication);
}

internal interface IStartupHandler
{
    void OnStartup(UIApplication uiApplication);
}

internal interface IPanelHost
{
    void SetContext(PanelContext context);
    void SetContent(System.Windows.Controls.UserControl content);
    void ShowContent(System.Windows.Controls.UserControl content);
    void SetContentVisible(bool visible);
    void ResetContent();
}

/// <summary>
/// Bind is overloaded by parameter type, so the argument's static type picks the member, and only
/// the ToolStep overload returns a value, a pair of objects. A bare null matches both the double?
/// and string overloads, so it needs a cast.
/// </summary>
internal interface IPropertyBinder
{
    (object, object) Bind(ToolStep step);
    void Bind(UIApplication uiApplication);
    void Bind(double? value);
    void Bind(string value);
    void Bind(bool value);
    void Bind(IList<XYZ> points);
    void SetSetting(double value);
    void SetLimit(double value);
    void Bind(int value);
    void SetSettingIndex(int index);
    void SetScale(double scale);
    void SetLimitIndex(int index);
    void SetSettingFlag(bool value);
    void SetLimitFlag(bool value);
    void Bind(SelectionSource source);
    void SetSettingText(string text);
}

internal interface IModeSwitcher
{
    void SwitchMode(ToolStep step);
    void ResetMode();
}

internal interface IDataLoader
{
    void Load();
}

internal interface IRunnable
{
    void Run(UIApplication uiApplication);
    void RunDefault();
}
// ISelectionFilter2: built once, from 119's ISelectionFilter2.cs (the same interface; its one member, AllowReference, is this copy's AllowSelection)

internal interface IDialogHost
{
    void Cancel();
    void Show(UIApplication uiApplication);
    void ShowModal(bool modal);
}

internal interface IDirectionProjector
{
    XYZ GetDirectionPoint(Direction direction, View view);
}

/// <summary>
/// Returns two flags as an unnamed tuple, so callers read them by position.
/// </summary>
internal interface IFlagProvider
{
    (bool, bool) GetFlags(UIApplication uiApplication);
}

internal interface IPointProjector
{
    XYZ ProjectPoint(XYZ point, View view);
}

internal interface IActionApplier
{
    void Apply(UIApplication uiApplication);
}

internal interface IViewOpener
{
    void Open();
    void Close();
    void Open(string title);
}

internal interface IElementListManager
{
    void AddElements(UIApplication uiApplication, IList<ITopoPoint> points);
    void RemoveElements(UIApplication uiApplication, IList<ITopoPoint> points);
}

internal interface INavigator
{
    void Navigate(UIApplication uiApplication, CacheStore cache);
    void NavigateDefault();
}
