/*
 * Declares checks of points or curves against a list of faces, plus elevation computation. The
 * interface extends IDisposable, so a caller that obtains an implementation is expected to call
 * Dispose when finished with it.
 */
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IFaceCalculator : System.IDisposable
{
    bool CheckFaces(System.Collections.Generic.IList<IProfilePoint> points, System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces);
    /// <summary>
    /// Returns nullable doubles, so an entry in the result can be null rather than a number.
    /// </summary>
    System.Collections.Generic.IList<System.Nullable<double>> CheckFaces(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points, System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces);
    System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> CheckFaces(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves, System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces);
    /// <summary>
    /// This overload returns nothing, so any effect of computing elevations from faces stays inside
    /// the implementation.
    /// </summary>
    void ComputeElevations(System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces);
    System.Collections.Generic.IList<System.Nullable<double>> ComputeElevations(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
}
