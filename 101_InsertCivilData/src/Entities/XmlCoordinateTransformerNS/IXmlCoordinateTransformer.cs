/*
 * Contract set up with a Document, a CoordinateSystem and either a file path or a loaded
 * XmlDocument. It reads Revit XYZ points, integer positions and profile point lists from XML
 * nodes, and converts single double values.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using System.Collections.Generic;
using System.Xml;

namespace InsertCivilData.Entities.XmlCoordinateTransformerNS
{
    internal interface IXmlCoordinateTransformer
    {
        /// <summary>
        /// centerPoint defaults to null, so callers may leave it out of either overload.
        /// </summary>
        void Init(Document doc, CoordinateSystem coordinateSystem, string path, XYZ centerPoint = null);
        void Init(Document doc, CoordinateSystem coordinateSystem, XmlDocument xmlDoc, XYZ centerPoint = null);
        XYZ GetPlaneCoord(XmlNode node);
        XYZ GetPlaneCoordFromChild(XmlNode node, string childName);
        XYZ GetElevationCoord(XmlNode node);
        double ConvertValue(double value);
        XYZ GetCrossSectCoord(XmlNode node);
        IList<int> GetPositions(XmlNode node);
        IList<XYZ> GetExistedProfilePoints(XmlNode pntsNode);
    }
}
