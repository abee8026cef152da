using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PluginLib.Creators;
using PluginLib.Utils;

using Document = Autodesk.Revit.DB.Document;

/// <summary>
/// 全局静态成员都存放到 RevitContext静态类中
/// </summary>
internal static class RevitContext
{
    public static UIDocument ActiveUIDocument;
    public static string Label = LookupCache.hj(-1012185839);

    #region 获取revit的属性
    /// <summary>
    /// 记录程序的 version
    /// </summary>
    static string _MyRevitVersionName;

    /// <summary>
    /// 记录程序的版本名称
    /// </summary>
    /// <param name="application"></param>
    public static void CaptureVersionName(UIControlledApplication application)
    {
        _MyRevitVersionName = application.ControlledApplication.VersionName;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static Autodesk.Revit.ApplicationServices.Application _m_Application;

    /// <summary>
    /// Does nothing when no UI document has been set; otherwise the current selection is replaced
    /// by the given elements.
    /// </summary>
    public static void SelectElementIds(IEnumerable<Element> elements)
    {
        if (ActiveUIDocument is null)
            return;

        IEnumerable<ElementId> elementIds = elements.Select(e => e.Id);
        ActiveUIDocument.Selection.SetElementIds(elementIds.ToList());
    }
    public static void SelectElementIds(IEnumerable<ElementId> elementIds)
    {
        if (ActiveUIDocument is null)
            return;

        ActiveUIDocument.Selection.SetElementIds(elementIds.ToList());
    }

    /// <summary>
    /// 获取Revit的Autodesk.Revit.ApplicationServices.Application对象
    /// </summary>
    /// <returns></returns>
    public static Autodesk.Revit.ApplicationServices.Application GetApplication()
    {
        return _m_Application;
    }

    /// <summary>
    /// 设置Revit的Application对象
    /// </summary>
    /// <param name="application"></param>
    public static void SetApplication(Autodesk.Revit.ApplicationServices.Application application)
    {
        _m_Application = application;
    }

    /// <summary>
    /// 获取程序的版本名称
    /// </summary>
    public static string GetVersionName()
    {
        // The version name is taken, in order, from the value captured at startup, then the cached
        // Application, then the document's Application; once found it is kept.
        if (string.IsNullOrEmpty(_MyRevitVersionName))
            if (GetApplication() is not null)
            {
                _MyRevitVersionName = GetApplication().VersionName;
            }
            else if (GetDocument() is not null)
            {
                _MyRevitVersionName = GetDocument().Application.VersionName;
            }

        // Stays null or empty when none of the three sources is available, and GetRevitYear then
        // calls Contains on that value.
        return _MyRevitVersionName;
    }

    static int _nianFrom;
    public static int GetRevitYear()
    {
        // Zero marks the year as not yet worked out; the first call fills it from the version name
        // and later calls reuse it until SetRevitYear changes it.
        if (_nianFrom == 0)
        {
            // Each year is tested in turn from the lowest and the first match wins; a version name
            // that matches none of the tests gives 2027.
            if (GetVersionName().Contains(LookupCache.hj(-1012185817)))
                _nianFrom = 2017;
            else if (GetVersionName().Contains(LookupCache.hj(-1012185812)))
                _nianFrom = 2018;
            else if (GetVersionName().Contains(LookupCache.hj(-1012185799)))
                _nianFrom = 2019;
            else if (GetVersionName().Contains(LookupCache.hj(-1012185786)))
                _nianFrom = 2020;
            else if (GetVersionName().Contains(LookupCache.hj(-1012185773)))
                _nianFrom = 2021;
            else if (GetVersionName().Contains(LookupCache.hj(-1012185768)))
                _nianFrom = 2022;
            else if (GetVersionName().Contains(LookupCache.hj(-1012185755)))
                _nianFrom = 2023;
            else if (GetVersionName().Contains(LookupCache.hj(-1012185742)))
                _nianFrom = 2024;
            else if (GetVersionName().Contains(LookupCache.hj(-1012185729)))
                _nianFrom = 2025;
            else if (GetVersionName().Contains(LookupCache.hj(-1012185724)))
                _nianFrom = 2026;
            else
                _nianFrom = 2027;
        }

        return _nianFrom;
    }
    public static void SetRevitYear(int set)
    {
        _nianFrom = set;
    }
    #endregion

    #region 获取 Document
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static UIApplication _m_UIApplication;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static Document _m_Document;

    private static Options _m_Options;

    /// <summary>
    /// 获取Revit的UI对象
    /// </summary>
    /// <returns></returns>
    public static UIApplication GetUIApplication()
    {
        return _m_UIApplication;
    }

    /// <summary>
    /// 由于是公用的，程序启动后给_m_UIApplication赋值
    /// </summary>
    /// <param name="set"></param>
    public static void SetUIApplication(UIApplication set)
    {
        _m_UIApplication = set;
    }

    /// <summary>
    /// 快捷获取几何选项
    /// </summary>
    /// <returns></returns>
    public static Options GetOptions()
    {
        // Built once on first use and shared by every caller, so a caller that changes these
        // options changes them for all later geometry reads until SetOptions replaces them.
        if (_m_Options is null)
        {
            _m_Options = new Options()
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine,
                IncludeNonVisibleObjects = true
            };
        }

        return _m_Options;
    }

    public static void SetOptions(Options set)
    {
        _m_Options = set;
    }

    public static Document GetDocument()
    {
        return _m_Document;
    }

    private static void SetDocument(Document set)
    {
        _m_Document = set;
    }

    public static void Initialize(Document doc, UIApplication uiApplication)
    {
        SetDocument(doc);
        SetUIApplication(uiApplication);
        // The Application is read from the document just set, so doc must not be null here.
        SetApplication(GetDocument().Application);
        Log.ElementToStringConvector = ElementToString;
    }

    public static void InitializeFromUIApplication(UIApplication uiApplication)
    {
        SetUIApplication(uiApplication);
        // A null UIApplication passes a null UIDocument on, which InitializeFromUIDocument
        // stores before returning early without a document.
        InitializeFromUIDocument(uiApplication?.ActiveUIDocument);
    }

    public static void InitializeFromUIDocument(UIDocument uiDocument)
    {
        // Order matters: the document must be set before Application, language and the line and
        // annotation creators read it.
        ActiveUIDocument = uiDocument;
        SetDocument(ActiveUIDocument?.Document);
        if (GetDocument() is null)
            return;
        SetApplication(GetDocument().Application);
        SetLanguageType(GetDocument().Application.Language);
        CurveCreator.ConfigureLineCreator(GetDocument(), null);
        AnnotationCreator.ConfigureAnnoCreator(GetDocument(), null);
        Log.ElementToStringConvector = ElementToString;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static LanguageType _m_Language;

    /// <summary>
    /// 获取当前Revit的使用语言
    /// </summary>
    /// <returns></returns>
    public static LanguageType GetLanguageType()
    {
        return _m_Language;
    }

    /// <summary>
    ///  由于是公用的，程序启动后给_m_Language赋值
    /// </summary>
    /// <param name="set"></param>
    public static void SetLanguageType(LanguageType set)
    {
        _m_Language = set;
    }

    /// <summary>
    /// 快速查看
    /// </summary>
    static string ElementToString(object element)
    {
        // Formats an element for the log; a null input and a non-Element object each get their own
        // text instead of the element details.
        string rt;

        if (element is null)
        {
            rt = LookupCache.hj(-1012185711);
            return rt;
        }

        var e = element as Element;
        if (e is null)
            rt = element.ToString();
        else
        {
            rt = string.Format(LookupCache.hj(-1012185698), e, e.Name, e.Category?.Name, e.Category?.Id?.IntegerValue, e.Id);
        }

        return rt;
    }
    #endregion

    #region 获取　3D 视图
    private static View3D _m_View3D;

    /// <summary>
    /// 用于判断缓存是否可用
    /// </summary>
    /// <param name="view3D"></param>
    /// <returns></returns>
    static bool Is3dviewUseful(View3D view3D)
    {
        if (view3D is null)
            return false;

        // A cached view may belong to a document that has been closed or replaced; any failure
        // while looking it up counts as unusable so a fresh view is fetched.
        try
        {
            var e = GetDocument().GetElement(view3D.Id);
            if (e is not null && view3D.Document.Equals(GetDocument()))
            {
                return true;
            }
        }
        catch (Exception)
        {
        }

        return false;
    }

    public static View3D GetView3D()
    {
        if (!Is3dviewUseful(_m_View3D))
        {
            // Looked up again only when the cached view is null or no longer found in the current
            // document.
            _m_View3D = RevitElementCreator.GetView3D(GetDocument(), string.Empty, false);
        }

        return _m_View3D;
    }
    #endregion
}

#if FAMILYTHUMBNAIL_OWN_DIRECTSHAPEFACTORY // built as 055's global DirectShapeFactory (the same CreateFrom... overloads): this copy stays out of the build
internal static class DirectShapeFactory
{
    /// <summary>
    /// Every factory method here follows one pattern: if the document is already in a transaction
    /// the shape is made directly, otherwise in a transaction of its own that is committed even
    /// when creation failed. Any failure is swallowed, so the result is null or an element whose
    /// shape or name may not have been set.
    /// </summary>
    public static DirectShape CreateFromCurves(Autodesk.Revit.DB.Document doc, IList<GeometryObject> shape, string name, BuiltInCategory category)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)//在事物内等
        {
            try
            {
                // The category id decides which category the shape element gets.
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(shape);
                ds.Name = name;
            }
            catch
            {
            }
        }
        else//不在事物内
        {
            using (Transaction te = new Transaction(doc))
            {
                te.Start(LookupCache.hj(-1012184459));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(shape);
                    ds.Name = name;
                }
                catch
                {
                }
                // Commit runs even after a swallowed exception, so a partly built element can
                // remain in the document.
                te.Commit();
            }
        }

        return ds;
    }
    public static DirectShape CreateFromPoint(Autodesk.Revit.DB.Document doc, XYZ xyz, string name, BuiltInCategory category)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)//在事物内等
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(new List<GeometryObject>() { Autodesk.Revit.DB.Point.Create(xyz) });
                ds.Name = name;
            }
            catch
            {
            }
        }
        else//不在事物内
        {
            using (Transaction te = new Transaction(doc))
            {
                te.Start(LookupCache.hj(-1012184459));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(new List<GeometryObject>() { Autodesk.Revit.DB.Point.Create(xyz) });
                    ds.Name = name;
                }
                catch
                {
                }
                te.Commit();
            }
        }

        return ds;
    }
    /// <summary>
    /// Each point becomes its own Point geometry object in one shape element.
    /// </summary>
    public static DirectShape CreateFromCurves(Autodesk.Revit.DB.Document doc, IList<XYZ> shape, string name, BuiltInCategory category)
    {
        DirectShape ds = null;
        if (doc.IsModifiable)//在事物内等
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(shape.Select(e => (GeometryObject)Autodesk.Revit.DB.Point.Create(e)).ToList());
                ds.Name = name;
            }
            catch
            {
            }
        }
        else//不在事物内
        {
            using (Transaction te = new Transaction(doc))
            {
                te.Start(LookupCache.hj(-1012184459));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(shape.Select(e => (GeometryObject)Autodesk.Revit.DB.Point.Create(e)).ToList());
                    ds.Name = name;
                }
                catch
                {
                }
                te.Commit();
            }
        }

        return ds;
    }

    public static DirectShape CreateFromCurve(Autodesk.Revit.DB.Document doc, Curve shape, string name, BuiltInCategory category)
    {
        DirectShape ds = null;
        if (doc.IsModifiable)//在事物内等
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(new List<GeometryObject>() { shape });
                ds.Name = name;
            }
            catch
            {
            }
        }
        else//不在事物内
        {
            using (Transaction te = new Transaction(doc))
            {
                te.Start(LookupCache.hj(-1012184459));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(new List<GeometryObject>() { shape });
                    ds.Name = name;
                }
                catch
                {
                }
                te.Commit();
            }
        }

        return ds;
    }
    public static DirectShape CreateFromCurves(Autodesk.Revit.DB.Document doc, IList<Curve> shape, string name, BuiltInCategory category)
    {
        DirectShape ds = null;
        if (doc.IsModifiable)//在事物内等
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(shape.Select(e => e as GeometryObject).ToList());
                ds.Name = name;
            }
            catch
            {
            }
        }
        else//不在事物内
        {
            using (Transaction te = new Transaction(doc))
            {
                te.Start(LookupCache.hj(-1012184459));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(shape.Select(e => e as GeometryObject).ToList());
                    ds.Name = name;
                }
                catch
                {
                }
                te.Commit();
            }
        }

        return ds;
    }

    public static DirectShape CreateFromCurveLoop(Autodesk.Revit.DB.Document doc, CurveLoop shape, string name, BuiltInCategory category)
    {
        DirectShape ds = null;
        if (doc.IsModifiable)//在事物内等
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                // The loop's curves are handed over as separate geometry objects in loop order.
                ds.SetShape(shape.ToList().Select(e => e as GeometryObject).ToList());
                ds.Name = name;
            }
            catch
            {
            }
        }
        else//不在事物内
        {
            using (Transaction te = new Transaction(doc))
            {
                te.Start(LookupCache.hj(-1012184459));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(shape.ToList().Select(e => e as GeometryObject).ToList());
                    ds.Name = name;
                }
                catch
                {
                }
                te.Commit();
            }
        }

        return ds;
    }
    public static DirectShape CreateFromSolid(Autodesk.Revit.DB.Document doc, Solid shape, string name, BuiltInCategory category)
    {
        DirectShape ds = null;
        if (doc.IsModifiable)//在事物内等
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(new List<GeometryObject>() { shape });
                ds.Name = name;
            }
            catch
            {
            }
        }
        else//不在事物内
        {
            using (Transaction te = new Transaction(doc))
            {
                te.Start(LookupCache.hj(-1012184459));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(new List<GeometryObject>() { shape });
                    ds.Name = name;
                }
                catch
                {
                }
                te.Commit();
            }
        }

        return ds;
    }
    public static DirectShape CreateFromCurves(Autodesk.Revit.DB.Document doc, IList<Solid> shape, string name, BuiltInCategory category)
    {
        DirectShape ds = null;
        if (doc.IsModifiable)//在事物内等
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(shape.Select(e => e as GeometryObject).ToList());
                ds.Name = name;
            }
            catch
            {
            }
        }
        else//不在事物内
        {
            using (Transaction te = new Transaction(doc))
            {
                te.Start(LookupCache.hj(-1012184459));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(shape.Select(e => e as GeometryObject).ToList());
                    ds.Name = name;
                }
                catch
                {
                }
                te.Commit();
            }
        }

        return ds;
    }
    public static DirectShape CreateFromCurves(Autodesk.Revit.DB.Document doc, IList<PolyLine> shape, string name, BuiltInCategory category)
    {
        DirectShape ds = null;
        if (doc.IsModifiable)//在事物内等
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(shape.Select(e => e as GeometryObject).ToList());
                ds.Name = name;
            }
            catch
            {
            }
        }
        else//不在事物内
        {
            using (Transaction te = new Transaction(doc))
            {
                te.Start(LookupCache.hj(-1012184459));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(shape.Select(e => e as GeometryObject).ToList());
                    ds.Name = name;
                }
                catch
                {
                }
                te.Commit();
            }
        }

        return ds;
    }
}
#endif
