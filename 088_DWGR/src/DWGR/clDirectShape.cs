/*
 * Builds colored marker solids from bounding boxes and reads the marker color from a per-user
 * settings file. CreateSolidFromBB makes a box-shaped solid from a BoundingBoxXYZ, and
 * CreateDirectShape turns it into a Generic Model DirectShape. SetDSParameters then overrides the
 * shape's graphics in the active view using the static ShapeColor, which callers must set first.
 * GetHiliteColor parses the settings file into an integer color, and GetNeededBytes splits that
 * integer into red, green and blue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace DWGR
{
    public class clDirectShape
{
    /// <summary>
    /// Read by SetDSParameters for both fill and line color; it is shared by every call, so it must
    /// be assigned before shapes are created.
    /// </summary>
    public static Color ShapeColor;
    public static Element CreateSolidFromBB(Document doc, BoundingBoxXYZ bbox, string RevitVersion)
    {
        List<Curve> curves = new List<Curve>();
        // The bottom rectangle lies on the box's Min.Z plane in the box's own coordinates;
        // bbox.Transform later places the solid in the model.
        var p0 = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
        var p1 = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
        var p2 = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
        var p3 = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);
        var line1 = Line.CreateBound(p0, p1); var line2 = Line.CreateBound(p1, p2); var line3 = Line.CreateBound(p2, p3); var line4 = Line.CreateBound(p3, p0);
        curves = new List<Curve>() { line1, line2, line3, line4 };
        var curveLoop = CurveLoop.Create(curves);
        var curveLoopList = new List<CurveLoop>() { curveLoop };
        // The height is a fixed 5 feet (Revit internal units) regardless of the box's Max.Z, so
        // tall and flat boxes both become solids 5 feet high.
        var solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, XYZ.BasisZ, 5d);
        var Solid2 = SolidUtils.CreateTransformed(solid, bbox.Transform);
        var geometryObjectList = new List<GeometryObject>() { Solid2 };
        DirectShape DsResult0;
        DsResult0 = CreateDirectShape(doc, geometryObjectList);
        SetDSParameters(DsResult0, doc.ActiveView, RevitVersion);
        var functionReturnValue = DsResult0;
        return functionReturnValue;
    }

    /// <summary>
    /// Returns null when the helper reports the list as null or empty. Otherwise the element is
    /// created in the document, which needs an open transaction.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, List<GeometryObject> geometryObjectList)
    {
        DirectShape DirectShapeRet;
        if (CollectionHelper.IsNotNullOrEmptyList(geometryObjectList) == false)
        {
            DirectShapeRet = null;
        }
        else
        {
            var categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
            var directShape = DirectShape.CreateElement(doc, categoryId);
            directShape.SetShape(geometryObjectList);
            // Each new shape is lifted 0.1 feet along Z.
            ElementTransformUtils.MoveElement(doc, directShape.Id, XYZ.BasisZ * 0.1d);
            DirectShapeRet = directShape;
        }

        return DirectShapeRet;
    }

    private static void SetDSParameters(DirectShape ds, Autodesk.Revit.DB.View activeView, string RevitVersion)
    {
        Autodesk.Revit.DB.OverrideGraphicSettings ogs = default;

        double dblLineWeight;
        var neededColor = ShapeColor;

        ogs = activeView.GetElementOverrides(ds.Id);
        var pats = new FilteredElementCollector(activeView.Document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>();
        // First throws if the document has no solid fill pattern.
        var fpSolid = pats.First(ns => { var nt = ns.GetFillPattern().IsSolidFill; return nt; });

        // Line weight drops as the view scale grows: up to 1:500 it is 8, above 500 up to 1000 it
        // is 4, and beyond that it is 1. For example, a 1:750 view gets 4.
        dblLineWeight = 8d;
        if (activeView.Scale > 500 & activeView.Scale <= 1000)
        {
            dblLineWeight = 4d;
        }
        else if (activeView.Scale > 1000)
        {
            dblLineWeight = 1d;
        }
        ogs.SetSurfaceForegroundPatternId(fpSolid.Id);
        ogs.SetSurfaceForegroundPatternColor(neededColor);
        // The fill is drawn at 70 percent transparency so the imported geometry under the shape
        // stays visible.
        ogs.SetSurfaceTransparency(70);
        ogs.SetProjectionLineColor(neededColor);
        ogs.SetProjectionLineWeight((int)Math.Round(dblLineWeight));

        activeView.SetElementOverrides(ds.Id, ogs);
    }

    public static Autodesk.Revit.DB.Color GetHiliteColor(string RevitVersion, ref bool isSemiTransparent)
    {
        string nextSettingString;
        // The path is built from the current Windows user name and the Revit version.
        var fileName = string.Format(StringDecoder.ce(-177202073), System.Environment.UserName, RevitVersion);
        // Used as the color when the file or a color line is missing.
        var Color = 0xFF6B2D;
        if (File.Exists(fileName))
        {
            var reader = AppServices.Computer.FileSystem.OpenTextFileReader(fileName);
            do
            {
                nextSettingString = reader.ReadLine();
                if (!Information.IsNothing(nextSettingString))
                {
                    // A color line contains the first marker but not the excluded one. Both
                    // markers are stripped, and the rest must parse as an integer or
                    // Convert.ToInt32 throws.
                    if (nextSettingString.Contains(StringDecoder.ce(-177202122)) & !nextSettingString.Contains(StringDecoder.ce(-177202172)))
                    {
                        Color = Convert.ToInt32(nextSettingString.Replace(StringDecoder.ce(-177202122), string.Empty).Replace(StringDecoder.ce(-177202150), string.Empty));
                    }

                    if (nextSettingString.Contains(StringDecoder.ce(-177202158)))
                    {
                        // The transparency flag becomes true only for the value 1, and reading
                        // stops here, so any color line after it is not read.
                        isSemiTransparent = Conversions.ToBoolean(Interaction.IIf(Convert.ToInt32(nextSettingString.Replace(StringDecoder.ce(-177202158), string.Empty).Replace(StringDecoder.ce(-177202150), string.Empty)) == 1, true, false));
                        break;
                    }
                }
            }
            while (nextSettingString != null);
            reader.Close();
        }

        var functionReturnValue = GetNeededBytes(Color);
        return functionReturnValue;
    }


    /// <summary>
    /// On little-endian machines byte 0 is the lowest byte. For the default 0xFF6B2D the bytes are
    /// 2D, 6B, FF, giving red 0x2D, green 0x6B and blue 0xFF, so the integer's low byte becomes
    /// red.
    /// </summary>
    private static Autodesk.Revit.DB.Color GetNeededBytes(int Color)
    {
        byte[] tmp = BitConverter.GetBytes(Color);
        Autodesk.Revit.DB.Color ColorRet;
        if (BitConverter.IsLittleEndian)
        {
            ColorRet = new Autodesk.Revit.DB.Color(tmp[0], tmp[1], tmp[2]);
        }
        else
        {
            ColorRet = new Autodesk.Revit.DB.Color(tmp[1], tmp[2], tmp[3]);
        }

        return ColorRet;
    }
}
}
