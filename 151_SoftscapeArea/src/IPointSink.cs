namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Keeps the points of a sketch being picked and their preview in the document
/// (PointSequenceRecorder): the picker adds points, the point filter refreshes the rubber band.
/// </summary>
internal interface IPointSink
{
    void Initialize(UIApplication uiApp);

    void RefreshPreview(XYZ point);

    void AddPoint(XYZ point);

    void AddPoints(IList<XYZ> points);

    void Finish();

    IList<XYZ> GetPoints();
}
