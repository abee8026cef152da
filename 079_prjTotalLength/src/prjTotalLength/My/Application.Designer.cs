#pragma warning disable 1591

[global::Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "11.0.0.0")]
[global::Microsoft.VisualBasic.HideModuleNameAttribute()]
internal sealed partial class MyServices2 {

  private static readonly global::MyServices2.ContextInstance<global::Microsoft.VisualBasic.Devices.Computer> computerInstance = new global::MyServices2.ContextInstance<global::Microsoft.VisualBasic.Devices.Computer>();

  private static readonly global::MyServices2.ContextInstance<global::MyApplication> applicationInstance = new global::MyServices2.ContextInstance<global::MyApplication>();

  private static readonly global::MyServices2.ContextInstance<global::Microsoft.VisualBasic.ApplicationServices.User> userInstance = new global::MyServices2.ContextInstance<global::Microsoft.VisualBasic.ApplicationServices.User>();

  private static readonly global::MyServices2.ContextInstance<global::MyServices2.WebServicesHolder> webServicesInstance = new global::MyServices2.ContextInstance<global::MyServices2.WebServicesHolder>();

  [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Computer")]
  internal static global::Microsoft.VisualBasic.Devices.Computer Computer {
    [global::System.Diagnostics.DebuggerHidden()]
    get {
      return computerInstance.GetInstance();
    }
  }

  [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Application")]
  internal static global::MyApplication Application {
    [global::System.Diagnostics.DebuggerHidden()]
    get {
      return applicationInstance.GetInstance();
    }
  }

  [global::System.ComponentModel.Design.HelpKeywordAttribute("My.User")]
  internal static global::Microsoft.VisualBasic.ApplicationServices.User User {
    [global::System.Diagnostics.DebuggerHidden()]
    get {
      return userInstance.GetInstance();
    }
  }

  [global::System.ComponentModel.Design.HelpKeywordAttribute("My.WebServices")]
  internal static global::MyServices2.WebServicesHolder WebServices {
    [global::System.Diagnostics.DebuggerHidden()]
    get {
      return webServicesInstance.GetInstance();
    }
  }

  [global::Microsoft.VisualBasic.MyGroupCollectionAttribute("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
  [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
  internal sealed class WebServicesHolder {

    [global::System.Diagnostics.DebuggerHidden()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public WebServicesHolder() : base() {
    }

    [global::System.Diagnostics.DebuggerHidden()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public override bool Equals(object o) {
      return base.Equals(global::System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(o));
    }

    [global::System.Diagnostics.DebuggerHidden()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public override int GetHashCode() {
      return base.GetHashCode();
    }

    [global::System.Diagnostics.DebuggerHidden()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public override string ToString() {
      return base.ToString();
    }
  }

  [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
  [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
  internal sealed class ContextInstance<T> where T : new() {

    private readonly global::Microsoft.VisualBasic.MyServices.Internal.ContextValue<T> contextValue;

    [global::System.Diagnostics.DebuggerHidden()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public ContextInstance() : base() {
      this.contextValue = new global::Microsoft.VisualBasic.MyServices.Internal.ContextValue<T>();
    }

    [global::System.Diagnostics.DebuggerHidden()]
    internal T GetInstance() {
      T Value = this.contextValue.Value;
      if ((object) Value == null) {
        Value = new T();
        this.contextValue.Value = Value;
      }
      return Value;
    }
  }
}

namespace prjTotalLength {
[global::Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute()]
[global::Microsoft.VisualBasic.HideModuleNameAttribute()]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal static class SettingsAccessor {

  [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Settings")]
  internal static global::prjTotalLength.My.MySettings Settings {
    get {
      return global::prjTotalLength.My.MySettings.GetDefault();
    }
  }
}
}

namespace prjTotalLength.My {
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
  [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
  internal sealed class MySettings : global::System.Configuration.ApplicationSettingsBase {

    private static global::prjTotalLength.My.MySettings defaultInstance = ((global::prjTotalLength.My.MySettings) (global::System.Configuration.ApplicationSettingsBase.Synchronized(new global::prjTotalLength.My.MySettings())));

    public MySettings() : base() {
    }

    public static global::prjTotalLength.My.MySettings GetDefault() {
      return defaultInstance;
    }
  }
}

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "11.0.0.0")]
[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase {

  public MyApplication() {
  }
}

internal sealed partial class RegistryHelper {

  public RegistryHelper() {
  }

  public static global::Microsoft.Win32.RegistryKey OpenUserKey(string SubKey) {
    global::Microsoft.Win32.RegistryKey rkBase = global::MyServices2.Computer.Registry.CurrentUser;
    if (global::Microsoft.VisualBasic.Information.IsNothing(rkBase.OpenSubKey(SubKey, true))) {
      rkBase.CreateSubKey(SubKey);
    }
    return rkBase.OpenSubKey(SubKey, true);
  }

  public static void LoadTextBoxFromRegistry(string StringName, global::System.Windows.Forms.TextBox TB, string SubKey, string DefaultString) {
    global::Microsoft.Win32.RegistryKey rkBase = global::MyServices2.Computer.Registry.CurrentUser;
    global::Microsoft.Win32.RegistryKey rkSub = rkBase.OpenSubKey(SubKey, true);
    if (global::Microsoft.VisualBasic.Information.IsNothing(rkSub)) {
      rkBase.CreateSubKey(SubKey, global::Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
      TB.Text = DefaultString;
    } else {
      if (!global::Microsoft.VisualBasic.Information.IsNothing(global::System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(rkSub.GetValue(StringName)))) {
        TB.Text = global::Microsoft.VisualBasic.CompilerServices.Conversions.ToString(rkSub.GetValue(StringName));
      } else {
        TB.Text = DefaultString;
      }
    }
  }

  public static string ReadRegistryString(string StringName, string SubKey, string DefaultString) {
    string functionReturnValue = DefaultString;
    global::Microsoft.Win32.RegistryKey rkBase = global::MyServices2.Computer.Registry.CurrentUser;
    global::Microsoft.Win32.RegistryKey rkSub = rkBase.OpenSubKey(SubKey, true);
    if (global::Microsoft.VisualBasic.Information.IsNothing(rkSub)) {
      rkBase.CreateSubKey(SubKey);
      functionReturnValue = DefaultString;
    } else {
      if (!global::Microsoft.VisualBasic.Information.IsNothing(global::System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(rkSub.GetValue(StringName)))) {
        functionReturnValue = global::Microsoft.VisualBasic.CompilerServices.Conversions.ToString(rkSub.GetValue(StringName));
      } else {
        functionReturnValue = DefaultString;
      }
    }
    return functionReturnValue;
  }
}

namespace prjTotalLength {
  using Autodesk.Revit;
  using Autodesk.Revit.UI;
  using Autodesk.Revit.Attributes;
  using Autodesk.Revit.DB;
  using Autodesk.Revit.DB.ExtensibleStorage;
  using Microsoft.VisualBasic.CompilerServices;
  using Microsoft.Win32;
  using System;
  using System.Windows;
  using System.Diagnostics;
  using System.Collections.Generic;
  using System.Reflection;
  using System.Windows.Forms;
  using System.IO;
  using System.Linq;

  public class ClPathLength {

    public ClPathLength() : base() {
    }

    public List<Autodesk.Revit.DB.Curve> ProcessCurves(List<Autodesk.Revit.DB.Curve> lc) {
      double Ze_style_tol = 0;
      List<Autodesk.Revit.DB.Curve> filter_curves = new List<Autodesk.Revit.DB.Curve>();
      Ze_style_tol = 0;

      List<Autodesk.Revit.DB.Curve> process_curves = lc.Where((Autodesk.Revit.DB.Curve c) => {
        return IsZeroCurve(c, tol: Ze_style_tol);
      }).ToList();

      var curve_types = from x in process_curves
        group x by x.GetType();

      foreach (var curves in curve_types) {
        List<Autodesk.Revit.DB.Curve> pc = new List<Autodesk.Revit.DB.Curve>();
        foreach (Autodesk.Revit.DB.Curve curve in curves.ToList()) {
          pc.Add(curve);
        }

        List<Autodesk.Revit.DB.Curve> fc = FilterCurves(pc);
        filter_curves.AddRange(fc);
      }

      return filter_curves;
    }
    private bool IsZeroCurve(Autodesk.Revit.DB.Curve curve, double tol) {
      return Math.Abs(curve.GetEndPoint(0).Z - tol) < 0.01 && Math.Abs(curve.GetEndPoint(1).Z - tol) < 0.01;
    }

    private List<Autodesk.Revit.DB.Curve> FilterCurves(List<Autodesk.Revit.DB.Curve> curves) {
      var r_curves = new List<Autodesk.Revit.DB.Curve>();
      r_curves.AddRange(curves);

      foreach (var b in curves) {
        r_curves.Remove(b);
        List<Autodesk.Revit.DB.Curve> er = r_curves.Where((Autodesk.Revit.DB.Curve curve) => {
          return curveAinB(curve, b);
        }).ToList();

        if (er.Count == 0) {
          r_curves.Add(b);
        } else {
          List<Autodesk.Revit.DB.Curve> ee = ProcessErasedCurves(b, er);
          r_curves.AddRange(ee);
        }
      }
      return r_curves;
    }

    private bool curveAinB(Autodesk.Revit.DB.Curve a, Autodesk.Revit.DB.Curve b) {
      switch (curveSetCompare(a, b)) {
        case SetComparisonResult.Overlap:
        case SetComparisonResult.Subset:
        case SetComparisonResult.Superset:
          return true;

        case SetComparisonResult.Disjoint:
          return false;
      }
      return false;
    }

    private SetComparisonResult curveSetCompare(Autodesk.Revit.DB.Curve a, Autodesk.Revit.DB.Curve b) {
      SetComparisonResult ff;
      try {
        MethodInfo mi = typeof(Autodesk.Revit.DB.Curve).GetMethod("Intersect", new Type[] { typeof(Autodesk.Revit.DB.Curve) });
        if ((mi != null)) {
          ff = (SetComparisonResult)Conversions.ToInteger(mi.Invoke(a, new object[] { b }));
        } else {
          ff = SetComparisonResult.Disjoint;
        }
      } catch (Exception ex) {
        ProjectData.SetProjectError(ex);
        ff = SetComparisonResult.Disjoint;
        ProjectData.ClearProjectError();
      }
      return ff;
    }

    private List<XYZ> Intersect(Autodesk.Revit.DB.Curve a, Autodesk.Revit.DB.Curve b) {
      List<XYZ> ff = new List<XYZ>();
      try {
        MethodInfo mi = typeof(Autodesk.Revit.DB.Curve).GetMethod("Intersect", new Type[] { typeof(Autodesk.Revit.DB.Curve), typeof(IntersectionResultArray).MakeByRefType() });
        if ((mi != null)) {
          object[] arguments = new object[] { b, null };
          int result = Conversions.ToInteger(mi.Invoke(a, arguments));
          if ((result == (int)SetComparisonResult.Overlap)) {
            IntersectionResultArray intersectionResults = (IntersectionResultArray)arguments[1];
            if ((intersectionResults != null)) {
              foreach (int i in Enumerable.Range(0, intersectionResults.Size)) {
                ff.Add(intersectionResults[i].XYZPoint);
              }
            }
          }
        }
      } catch (Exception ex) {
        ProjectData.SetProjectError(ex);
        ProjectData.ClearProjectError();
      }
      return ff;
    }

    private List<Autodesk.Revit.DB.Curve> ProcessErasedCurves(Autodesk.Revit.DB.Curve c, List<Autodesk.Revit.DB.Curve> eads) {
      SortedSet<XYZ> pts;
      List<Autodesk.Revit.DB.Curve> r_curves = new List<Autodesk.Revit.DB.Curve>();
      pts = new SortedSet<XYZ>(new XyzComparer());

      foreach (Autodesk.Revit.DB.Curve curve in eads) {
        foreach (XYZ point in Intersect(c, curve)) {
          pts.Add(point);
        }
      }

      // 將端點添加到 SortedSet 中
      pts.Add(c.GetEndPoint(0));
      pts.Add(c.GetEndPoint(1));

      // 處理曲線並添加最終曲線到結果集合中
      List<Autodesk.Revit.DB.Curve> remaining_curves = ProcessRemainingCurve(c, pts);
      r_curves.AddRange(remaining_curves);

      return r_curves;
    }

    private List<Autodesk.Revit.DB.Curve> ProcessRemainingCurve(Autodesk.Revit.DB.Curve so, SortedSet<XYZ> pts) {
      List<Autodesk.Revit.DB.Curve> cs = new List<Autodesk.Revit.DB.Curve>();

      // 將 SortedSet 轉換為按參數排序的 List
      List<XYZ> sorted_pts = pts.OrderBy((XYZ pt) => {
        return so.Project(pt).Parameter;
      }).ToList();

      // 使用 index 來遍歷排序後的 List 中的每個相鄰點對
      foreach (int i in Enumerable.Range(0, sorted_pts.Count - 1)) {
        XYZ p1 = sorted_pts[i];
        XYZ p2 = sorted_pts[i + 1];

        if (so is Autodesk.Revit.DB.Line) {
          cs.Add(Autodesk.Revit.DB.Line.CreateBound(p1, p2));
        } else if (so is Autodesk.Revit.DB.Arc) {
          Autodesk.Revit.DB.Arc arc = (Autodesk.Revit.DB.Arc)so;
          cs.Add(Autodesk.Revit.DB.Arc.Create(p1, p2, arc.Evaluate((arc.Project(p1).Parameter + arc.Project(p2).Parameter) / 2, false)));
        }
      }

      return cs;
    }

    private sealed class XyzComparer: IComparer<XYZ> {

      public XyzComparer() {
      }

      public int Compare(XYZ a, XYZ b) {
        // 自定義排序比較方法，根據 X, Y, Z 依次進行排序
        int f;
        if (a.IsAlmostEqualTo(b, tolerance: 0.001d)) {
          f = 0;
        } else if ((a.X != b.X)) {
          f = a.X.CompareTo(b.X);
        } else if ((a.Y != b.Y)) {
          f = a.Y.CompareTo(b.Y);
        } else {
          f = a.Z.CompareTo(b.Z);
        }
        return f;
      }
    }
  }
}
namespace prjTotalLength {
  using Autodesk.Revit;
  using Autodesk.Revit.UI;
  using Autodesk.Revit.Attributes;
  using Autodesk.Revit.DB;
  using Autodesk.Revit.DB.ExtensibleStorage;
  using Microsoft.VisualBasic.CompilerServices;
  using Microsoft.Win32;
  using System;
  using System.Windows;
  using System.Diagnostics;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.IO;
  using System.Linq;

  public class CurveJoiner {

    public CurveJoiner() : base() {
    }

    public static double GetUnionLength(List<Autodesk.Revit.DB.Curve> curves, int parts = 500, double tol = 1E-05) {
      double length = 0.0;
      List<Autodesk.Revit.DB.Curve> processed = new List<Autodesk.Revit.DB.Curve>();

      foreach (Autodesk.Revit.DB.Curve curve in curves) {
        XYZ currentPoint = curve.Evaluate(0, true);

        for (int index = 1; index <= parts; index++) {
          XYZ nextPoint = curve.Evaluate(index / (double)parts, true);

          XYZ midPoint = curve.Evaluate((index - 0.5) / parts, true);
          if (!processed.Any((Autodesk.Revit.DB.Curve c) => {
            return IsPointOnCurve(c, midPoint, tol);
          })) {
            length = length + currentPoint.DistanceTo(nextPoint);
          }
          currentPoint = nextPoint;
        }
        processed.Add(curve);
      }
      return length;
    }
    private static bool IsPointOnCurve(Autodesk.Revit.DB.Curve curve, XYZ point, double tol) {
      bool f;
      try {
        // 尝试在曲线上找到最近的点
        var result = curve.Project(point);
        if ((result is null)) {
          f = false;
        } else {
          f = result.XYZPoint.DistanceTo(point) <= tol;
        }
      } catch (Exception ex) {
        ProjectData.SetProjectError(ex);
        f = false;
        ProjectData.ClearProjectError();
      }
      return f;
    }
  }
}
namespace prjTotalLength {
  using Autodesk.Revit;
  using Autodesk.Revit.UI;
  using Autodesk.Revit.Attributes;
  using Autodesk.Revit.DB;
  using Autodesk.Revit.DB.ExtensibleStorage;
  using Microsoft.Win32;
  using System;
  using System.Windows;
  using System.Diagnostics;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.IO;
  using System.Linq;

  [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
  public class clCmdPathLength: IExternalCommand {

    public clCmdPathLength() {
    }

    public Autodesk.Revit.UI.Result Execute(ExternalCommandData revit, ref string message, Autodesk.Revit.DB.ElementSet elements) {
      ArcGeometryUtils.SaveRegistryValue("prjTotalLength", "clsPathLength");

      clTotalLength m = new clTotalLength();
      m.Execute(revit, ref message, elements);

      return Autodesk.Revit.UI.Result.Succeeded;
    }
  }
}
namespace prjTotalLength {
  using Autodesk.Revit;
  using Autodesk.Revit.UI;
  using Autodesk.Revit.Attributes;
  using Autodesk.Revit.DB;
  using Autodesk.Revit.DB.ExtensibleStorage;
  using Microsoft.Win32;
  using System;
  using System.Windows;
  using System.Diagnostics;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.IO;
  using System.Linq;

  [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
  public class clCmdTotalLength: IExternalCommand {

    public clCmdTotalLength() {
    }

    public Autodesk.Revit.UI.Result Execute(ExternalCommandData revit, ref string message, Autodesk.Revit.DB.ElementSet elements) {
      ArcGeometryUtils.SaveRegistryValue("prjTotalLength", "clsPathLength");

      clTotalLength m = new clTotalLength();
      m.Execute(revit, ref message, elements);

      return Autodesk.Revit.UI.Result.Succeeded;
    }
  }
}
