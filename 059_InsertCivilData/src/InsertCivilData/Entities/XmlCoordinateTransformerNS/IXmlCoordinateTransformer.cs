/*
 * Declares conversion of XML nodes to Revit coordinates. Two Init overloads take a Document and a
 * CoordinateSystem, plus either a file path or an already loaded XmlDocument. The other members
 * return plane, elevation, or cross-section XYZ points from nodes, convert a single double, and
 * read a list of integer positions.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using System.Collections.Generic;
using System.Xml;

namespace InsertCivilData.Entities.XmlCoordinateTransformerNS
{
    internal interface IXmlCoordinateTransformer
    {
        void Init(Document doc, CoordinateSystem coordinateSystem, string path);
        void Init(Document doc, CoordinateSystem coordinateSystem, XmlDocument xmlDoc);
        XYZ GetPlaneCoord(XmlNode node);
        XYZ GetPlaneCoordFromChild(XmlNode node, string childName);

        XYZ GetElevationCoord(XmlNode node);
        double ConvertValue(double value);

        XYZ GetCrossSectCoord(XmlNode node);
        IList<int> GetPositions(XmlNode node);
    }
}
