/*
 * Declares a contract that returns an element's faces sorted into bottom, top or side groups, each
 * call taking geometry options and a transform.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeZa.GeometryTools.FaceAnalyserNS;

public interface IFaceAnalyser {

    IList<Face> GetBottomFaces(Element elem, Options options, Transform transform);

    IList<Face> GetTopFaces(Element elem, Options options, Transform transform);

    IList<Face> GetSideFaces(Element elem, Options options, Transform transform);

}
