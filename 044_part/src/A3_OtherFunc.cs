using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed class SolidGroupBuilder
{
    public FamilyInstance Instance;
    public XYZ StartPoint;
    public XYZ EndPoint;
    public Line Axis;
    public Curve Boundary;
    public Edge Edge;
    public XYZ Origin;
    public List<int> ElementIds = new List<int>();

    /// <summary>
    /// 快照Solid列表
    /// </summary>
    public List<(int, List<Solid>, List<Solid>, List<CurveLoopInfo>, List<CurveLoopInfo>)> SolidGroups = new List<(int, List<Solid>, List<Solid>, List<CurveLoopInfo>, List<CurveLoopInfo>)>();

    public ElementId LevelId = ElementId.InvalidElementId;
    public double Width = 0;
    public double Height = 0;
    public LineLayouts.ProjectionMode Mode = LineLayouts.ProjectionMode.无效;
    public double Offset = 0;
    public List<(ChainSegment, List<XYZ>, List<XYZ>)> Segments = new List<(ChainSegment, List<XYZ>, List<XYZ>)>();

    public SolidGroupBuilder(List<int> ids)
    {
        ElementIds = ids;
        foreach (var id in ids)
        {
            List<Solid> solids = RevitSession.ViewEditor.bpz[id].Nodes.SelectMany((WallInfo info) => info.GetSolids()).ToList();
            SolidGroups.Add((id, solids, new List<Solid>(), new List<CurveLoopInfo>(), new List<CurveLoopInfo>()));
        }
    }

    public SolidGroupBuilder()
    {
    }
}

internal static class SyncStateTracker
{
    internal static bool IsSynchronizing;

    public static void SyncStateChanged(object sender, DocumentSynchronizingWithCentralEventArgs args)
    {
        IsSynchronizing = true;
    }

    public static void SyncStateChanged(object sender, DocumentSynchronizedWithCentralEventArgs args)
    {
        IsSynchronizing = false;
    }
}

internal static class TranslatorLoader
{
    public static MultiLan Translator;

    private static string folderName = StringDecoder.aza(117546080);
    private static string configFileName = StringDecoder.aza(117546091);

    /// <summary>
    /// 查找多语言配置文件并加载
    /// </summary>
    public static void LoadTranslator()
    {
        DirectoryInfo root = FindDirectoryUpward(StringDecoder.aza(117546056), 10);
        bool? flag = root?.Exists;
        if (flag != null && flag.GetValueOrDefault())
        {
            DirectoryInfo subDirectory = root.GetDirectories().FirstOrDefault((DirectoryInfo directory) => directory.Name.StartsWith(StringDecoder.aza(117546149)));
            flag = subDirectory?.Exists;
            bool fileExists;
            if (flag != null && flag.GetValueOrDefault())
            {
                string configPath = Path.Combine(subDirectory.FullName, configFileName);
                fileExists = File.Exists(configPath);
                if (fileExists)
                {
                    Translator = new MultiLan(configPath);
                }
            }
        }
        bool notLoaded = Translator == null;
        if (notLoaded)
        {
            string variable = Environment.GetEnvironmentVariable(StringDecoder.aza(117546426));
            bool hasVariable = !string.IsNullOrWhiteSpace(variable);
            if (hasVariable)
            {
                DirectoryInfo parent = Directory.GetParent(variable);
                flag = parent?.Exists;
                bool parentExists = flag != null && flag.GetValueOrDefault();
                if (parentExists)
                {
                    string fallbackPath = Path.Combine(parent.FullName, folderName, configFileName);
                    bool fallbackExists = File.Exists(fallbackPath);
                    if (fallbackExists)
                    {
                        Translator = new MultiLan(fallbackPath);
                    }
                }
            }
        }
    }

    private static DirectoryInfo FindDirectoryUpward(string name, int maxDepth)
    {
        string location = System.Reflection.Assembly.GetExecutingAssembly()?.Location;
        bool noLocation = string.IsNullOrWhiteSpace(location);
        DirectoryInfo result;
        if (noLocation)
        {
            result = null;
        }
        else
        {
            string folder = Path.GetDirectoryName(location);
            bool noFolder = string.IsNullOrWhiteSpace(folder);
            if (noFolder)
            {
                result = null;
            }
            else
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folder);
                result = null;
                for (int i = 0; i < maxDepth; i++)
                {
                    bool reachedRoot = directoryInfo == null;
                    if (reachedRoot)
                    {
                        break;
                    }
                    string text = Path.Combine(directoryInfo.FullName, name);
                    bool exists = Directory.Exists(text);
                    if (exists)
                    {
                        result = new DirectoryInfo(text);
                        break;
                    }
                    directoryInfo = directoryInfo.Parent;
                }
            }
        }
        return result;
    }

    public static string Translate(string key)
    {
        string result;
        try
        {
            bool hasTranslator = Translator != null;
            if (hasTranslator)
            {
                result = Translator.Translate(key);
            }
            else
            {
                string text = string.Empty;
                try
                {
                    text = ResourceAccessor.GetResourceManager()?.GetString(key);
                }
                catch
                {
                }
                result = (string.IsNullOrWhiteSpace(text) ? string.Empty : text);
            }
        }
        catch
        {
            result = string.Empty;
        }
        return result;
    }
}

internal static class GeometryHelper
{
    private static int GetQuadrant(UV point, UV origin)
    {
        int quadrant = (point.U > origin.U) ? ((point.V > origin.V) ? 0 : 3) : ((point.V > origin.V) ? 1 : 2);
        return quadrant;
    }

    private static double GetCrossingU(UV start, UV end, double v)
    {
        double u = end.U - (end.V - v) * ((start.U - end.U) / (start.V - end.V));
        return u;
    }

    private static void AdjustDelta(ref int delta, UV start, UV end, UV point)
    {
        int value;
        int original;
        original = (value = delta);
        switch (value)
        {
            case 3:
                delta = -1;
                break;
            case -3:
                delta = 1;
                break;
            case -2:
            case 2:
                bool crossesRight = GeometryHelper.GetCrossingU(start, end, point.V) > point.U;
                if (crossesRight)
                {
                    delta = -delta;
                }
                break;
        }
    }

    /// <summary>
    /// 射线法 - UV平面下某点是否在平面上的某个区域内
    /// </summary>
    /// <param name="point">点</param>
    /// <param name="loop">闭合UV点组</param>
    /// <returns></returns>
    public static bool IsInsideUvLoop(UV point, List<UV> loop)
    {
        int index;
        int total;
        int previousQuadrant = GeometryHelper.GetQuadrant(loop.First(), point);
        total = 0;
        int quadrant;
        int count = loop.Count;
        index = 0;
        for (; index < count; index++)
        {
            UV current = loop[index];
            UV next = loop[(index + 1 < count) ? (index + 1) : 0];
            quadrant = GeometryHelper.GetQuadrant(next, point);
            int delta = quadrant - previousQuadrant;
            GeometryHelper.AdjustDelta(ref delta, current, next, point);
            total += delta;
            previousQuadrant = quadrant;
        }
        bool inside = total == 4 || total == -4;
        return inside;
    }

    /// <summary>
    /// 射线法 - 基于投影下的3d点是否在平面内
    /// </summary>
    /// <param name="point">点</param>
    /// <param name="face">平面</param>
    /// <param name="loop">边界</param>
    /// <returns></returns>
    public static bool IsPointOnFace(XYZ point, Face face, CurveLoop loop)
    {
        IntersectionResult projection = face.Project(point);
        bool result;
        bool projected = projection != null;
        if (projected)
        {
            bool hasUv = projection.UVPoint != null;
            if (hasUv)
            {
                UV pointUv = face.Project(point).UVPoint;
                List<XYZ> loopPoints = RevitExtensions.DistinctRoundedEnumerable(loop.Select((Curve curve) => curve.Evaluate(0.0, true)), 9);
                IEnumerable<UV> loopUvs = from loopPoint in loopPoints
                                          select face.Project(loopPoint).UVPoint;
                bool inside = GeometryHelper.IsInsideUvLoop(pointUv, loopUvs.ToList<UV>());
                result = inside;
            }
            else
            {
                result = false;
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    public static bool IsPointInLoop(XYZ point, CurveLoop loop)
    {
        UV pointUv = new UV(point.X, point.Y);
        List<XYZ> points = (from curve in loop
                            select curve.Evaluate(0.0, true)).ToList<XYZ>();
        List<UV> uvs = (from p in points
                        select new UV(p.X, p.Y)).ToList<UV>();
        bool inside = GeometryHelper.IsInsideUvLoop(pointUv, uvs);
        bool result = inside;
        return result;
    }

    public static bool IsPointInCurves(XYZ point, List<Curve> curves)
    {
        UV pointUv = new UV(point.X, point.Y);
        List<XYZ> points = RevitExtensions.DistinctRoundedList((from curve in curves
                                                                select curve.Evaluate(0.0, true)).ToList<XYZ>(), 9);
        List<UV> uvs = (from p in points
                        select new UV(p.X, p.Y)).ToList<UV>();
        bool inside = GeometryHelper.IsInsideUvLoop(pointUv, uvs);
        bool result = inside;
        return result;
    }

    public static XYZ ProjectOntoPlane(XYZ point, XYZ direction, Plane plane)
    {
        XYZ origin = plane.Origin;
        XYZ normal = plane.Normal;
        double distance = (origin - point).DotProduct(normal) / direction.DotProduct(normal);
        XYZ projected = distance * direction + point;
        XYZ result = projected;
        return result;
    }

    public static bool IsBetween(double value, double min, double max)
    {
        int digits = 9;
        value = Math.Round(value, digits);
        min = Math.Round(min, digits);
        max = Math.Round(max, digits);
        bool between = (min <= value) && (value <= max);
        return between;
    }

    public static bool IsInsideBox(XYZ point, BoundingBoxXYZ box)
    {
        XYZ min = box.Min;
        XYZ max = box.Max;
        bool inside = min.X <= point.X && point.X <= max.X && min.Y <= point.Y && point.Y <= max.Y && min.Z < point.Z && point.Z < max.Z;
        bool result;
        if (inside)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public static int CountInRange(List<XYZ> points, double min, double max)
    {
        int count = 0;
        int index = 0;
        while (index < points.Count)
        {
            bool between = GeometryHelper.IsBetween(points[index].Z, min, max);
            bool matches = between;
            if (matches)
            {
                count++;
            }
            index++;
        }
        int result = count;
        return result;
    }
}

internal sealed class ExternalEventHandler2 : IExternalEventHandler
{
    public static ExternalEvent ExternalEventRequest;

    public string GetName()
    {
        return StringDecoder.aza(117545674);
    }

    public void Execute(UIApplication uiapp)
    {
        bool flag = DocumentValidator.IsActiveDocumentValid(uiapp);
        bool flag2 = !flag;
        if (flag2)
        {
            return;
        }
        try
        {
            SolidGroupBuilder snapshot = RevitSession.PendingEdits[RevitSession.SelectedIndex];
            RibbonTabWatcher.Detach();
            ViewElementHelper.ShowElementInView(snapshot);
            RibbonTabWatcher.Attach();
        }
        catch
        {
        }
    }
}

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceAccessor
{
    private static System.Resources.ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal ResourceAccessor()
    {
    }

    internal static System.Resources.ResourceManager GetResourceManager()
    {
        bool notCreated = ResourceAccessor.resourceManager == null;
        if (notCreated)
        {
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(StringDecoder.aza(117544832), typeof(ResourceAccessor).Assembly);
            resourceManager = manager;
        }
        System.Resources.ResourceManager result = resourceManager;
        return result;
    }

    internal static CultureInfo GetResourceCulture()
    {
        CultureInfo culture = resourceCulture;
        return culture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static string ResourceString01()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544843), resourceCulture);
        return text;
    }

    internal static string ResourceString02()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544658), resourceCulture);
        return text;
    }

    internal static string ResourceString03()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117546231), resourceCulture);
        return text;
    }

    internal static string ResourceString04()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117546016), resourceCulture);
        return text;
    }

    internal static string ResourceString05()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544483), resourceCulture);
        return text;
    }

    internal static string ResourceString06()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544917), resourceCulture);
        return text;
    }

    internal static string ResourceString07()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544722), resourceCulture);
        return text;
    }

    internal static string ResourceString08()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544473), resourceCulture);
        return text;
    }

    internal static string ResourceString09()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544718), resourceCulture);
        return text;
    }

    internal static string ResourceString10()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544587), resourceCulture);
        return text;
    }

    internal static string ResourceString11()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117546331), resourceCulture);
        return text;
    }

    internal static string ResourceString12()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544771), resourceCulture);
        return text;
    }

    internal static string ResourceString13()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544426), resourceCulture);
        return text;
    }

    internal static string ResourceString14()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117544546), resourceCulture);
        return text;
    }

    internal static string ResourceString15()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117543097), resourceCulture);
        return text;
    }

    internal static string ResourceString16()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117543083), resourceCulture);
        return text;
    }

    internal static string ResourceString17()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117543051), resourceCulture);
        return text;
    }

    internal static string ResourceString18()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117546383), resourceCulture);
        return text;
    }

    internal static string ResourceString19()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117546413), resourceCulture);
        return text;
    }

    internal static string ResourceString20()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117546478), resourceCulture);
        return text;
    }

    internal static string ResourceString21()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117546289), resourceCulture);
        return text;
    }

    internal static string ResourceString22()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117546355), resourceCulture);
        return text;
    }

    internal static string ResourceString23()
    {
        string text = GetResourceManager().GetString(StringDecoder.aza(117546259), resourceCulture);
        return text;
    }
}

internal static class DocumentValidator
{
    public static bool IsActiveDocumentValid(UIApplication uiapp) //重载
    {
        bool valid = uiapp.ActiveUIDocument?.Document?.IsValidObject ?? false;
        bool result;
        if (!valid)
        {
            result = false;
        }
        else
        {
            valid = RevitSession.ActiveDocument?.IsValidObject ?? false;
            bool sessionInvalid = !valid;
            if (sessionInvalid)
            {
                result = false;
            }
            else
            {
                bool same = DocumentValidator.IsSameDocument(RevitSession.ActiveDocument, uiapp.ActiveUIDocument.Document);
                bool different = !same;
                if (different)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
        }
        return result;
    }

    public static bool IsDocumentValid(Document document)
    {
        bool valid = document?.IsValidObject ?? false;
        bool result;
        if (!valid)
        {
            result = false;
        }
        else
        {
            valid = RevitSession.ActiveDocument?.IsValidObject ?? false;
            bool sessionInvalid = !valid;
            if (sessionInvalid)
            {
                result = false;
            }
            else
            {
                bool same = DocumentValidator.IsSameDocument(RevitSession.ActiveDocument, document);
                bool different = !same;
                if (different)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 判断两个文档是否相同
    /// </summary>
    /// <returns></returns>
    public static bool IsSameDocument(Document first, Document second)
    {
        bool result;
        //以下者一优先
        if (!string.IsNullOrWhiteSpace(first.PathName) && !string.IsNullOrWhiteSpace(second.PathName))
        {
            result = first.PathName.ToLower().Equals(second.PathName.ToLower());
        }
        else if (!string.IsNullOrWhiteSpace(first.Title) && !string.IsNullOrWhiteSpace(second.Title))
        {
            result = first.Title.ToLower().Equals(second.Title.ToLower());
        }
        else
        {
            string firstGuid = ExporterIFCUtils.CreateProjectLevelGUID(first, IFCProjectLevelGUIDType.Building).ToLower();
            string secondGuid = ExporterIFCUtils.CreateProjectLevelGUID(second, IFCProjectLevelGUIDType.Building).ToLower();
            bool equal = firstGuid.Equals(secondGuid);
            result = equal;
        }
        return result;
    }
}

internal sealed class SelectionFilters2
{
    /// <summary>
    /// 自定义墙拾取墙体
    /// </summary>
    public sealed class WallSelectionFilter : ISelectionFilter
    {
        private WallHighlightCommand command;

        public WallSelectionFilter(WallHighlightCommand owner)
        {
            command = owner;
        }

        public bool AllowElement(Element element)
        {
            bool result;
            bool isWall = element is Wall;
            if (isWall)
            {
                Wall wall = (Wall)element;
                bool accepted = WallGeometryHelpers.WallGeometryQueries.FaceLoopQueries.rk(wall);
                if (accepted)
                {
                    bool hasTarget = command.TargetWall != null;
                    if (hasTarget)
                    {
                        bool targetValid = command.TargetWall.IsValidObject;
                        if (targetValid)
                        {
                            bool sameWall = command.TargetWall.Id.Equals(element.Id);
                            if (sameWall)
                            {
                                result = true;
                                return result;
                            }
                        }
                    }
                    command.currentIndex = 0U;
                    command.TargetWall = wall;
                    command.ApplyHighlight();
                    result = true;
                    return result;
                }
            }
            result = false;
            return result;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
