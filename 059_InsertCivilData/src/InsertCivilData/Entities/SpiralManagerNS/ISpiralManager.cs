/*
 * Declares reading one Revit Curve from a single XML node.
 */
using Autodesk.Revit.DB;
using System.Xml;

namespace InsertCivilData.Entities.SpiralManagerNS
{
    internal interface ISpiralManager
    {
        Curve GetCurve(XmlNode xmlNode);
    }
}
