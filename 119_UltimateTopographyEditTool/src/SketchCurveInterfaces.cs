using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Entities.DataCopierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names


internal interface ISurfaceComparer
{
    void CompareSurfaces(TopographySurface sourceTopography, TopographySurface newTopoSourceTopo);
}

internal interface ISketchAttacher
{
    void Attach(ITopographyElement modifableWorkingTopographyNode, TopographyBuilder clickedPointElevationCommand);
}

// ICurveFetcher2: the tool's ICurveFetcher here, named apart, for 145 holds another ICurveFetcher (other members) in the same global namespace
internal interface ICurveFetcher2
{
    /// <summary>
    /// The bool flag is passed through to the implementation as it stands.
    /// </summary>
    IList<Curve> GetCurves(Element element, IList<Curve> curveLoops, bool v);
}

/// <summary>
/// Stores curve-bearing elements and reads their curves back from a document.
/// </summary>
internal interface ICurveCollector
{
    void StoreEntities(IList<Element> elements);
    IList<Curve> LoadCurves(Document doc);
}

internal interface IViewDataProvider
{
    ReferenceExportContext GetViewData(View view);
}

internal interface IPointsOfSketch
{
    IList<XYZ> GetPointsOf(TopographyBuilder builder);
}

internal interface ISketchConverter
{
    IList<Boundary> ConvertSketchCurves(Document doc, IList<SketchCurve> selectedCurveList);
}

internal interface IPointCollectionWriter
{
    void AddPoints(IList<Boundary> boundaries);
}

/// <summary>
/// Writes points or lines out to a text file at the given path.
/// </summary>
internal interface IFileWriter
{
    void WriteLines(string path, IList<XYZ> points);
    void WriteLines(string path, IList<Line> lines);
}
