/*
 * Declares creation, lookup and merging of Toposolids by an editor that is set up from a
 * UIApplication through Initialize.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal interface IToposolidEditor
{
    void Initialize(Autodesk.Revit.UI.UIApplication uiApplication);
    Autodesk.Revit.DB.Toposolid GetToposolid(Autodesk.Revit.DB.Toposolid toposolid);
    Autodesk.Revit.DB.Toposolid CreateToposolid(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop> loops);
    Autodesk.Revit.DB.Toposolid CreateToposolidFromPoints(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop> loops, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
    /// <summary>
    /// Returns nothing. The parameter names mark the first argument as the target and the second as
    /// the source.
    /// </summary>
    void MergeToposolids(Autodesk.Revit.DB.Toposolid target, Autodesk.Revit.DB.Toposolid source);
    /// <summary>
    /// Takes an ElementId and no Document, so the implementation, not the caller, supplies the
    /// document that is searched.
    /// </summary>
    Autodesk.Revit.DB.Toposolid FindToposolid(Autodesk.Revit.DB.ElementId id);
    /// <summary>
    /// The two CreateToposolidFromPoints overloads take the same point and loop lists in swapped
    /// order. The argument order therefore selects the overload.
    /// </summary>
    Autodesk.Revit.DB.Toposolid CreateToposolidFromPoints(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points, System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop> loops);
    /// <summary>
    /// Takes only points, with no document or loops, unlike the other creation methods.
    /// </summary>
    Autodesk.Revit.DB.Toposolid BuildToposolid(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
}
