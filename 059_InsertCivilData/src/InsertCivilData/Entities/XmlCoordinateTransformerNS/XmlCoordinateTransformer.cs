/*
 * Turns coordinate text in XML nodes, which holds one to three space-separated numbers, into Revit
 * points and lengths in internal units. Init must run before any other method. It picks a
 * transform from the chosen coordinate system and a length unit, taken from the XML's
 * coordinateSystem element or else from the document's length format. Plane coordinates have their
 * first two values swapped, are converted, and then go through the transform. Elevation and
 * cross-section coordinates have their values reordered and converted but skip the transform.
 * GetPositions only truncates the parsed values to integers.
 */
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.XmlCoordinateTransformerNS;

internal class XmlCoordinateTransformer : IXmlCoordinateTransformer
{
    /// <summary>
    /// Set by Init and read by every conversion; they stay null until Init has run.
    /// </summary>
    private ImportXmlUnit _importXmlUnit;
    private Transform _transform;

    public XmlCoordinateTransformer()
    {
    }

    public void Init(Document doc, CoordinateSystem coordinateSystem, string path)
    {
        // The path overload loads the file with XmlResolver set to null, so external resources
        // referenced by the XML are not resolved.
        XmlDocument xmlDoc = GetXmlDoc(path);
        Init(doc, coordinateSystem, xmlDoc);
    }

    public void Init(Document doc, CoordinateSystem coordinateSystem, XmlDocument xmlDoc)
    {
        _transform = GetTransform(doc, coordinateSystem);
        // Only the top-level children of the root element are passed on to the unit search.
        XmlNodeList nodes = xmlDoc.DocumentElement?.ChildNodes;
        _importXmlUnit = GetUnits(nodes, doc);
    }

    private Transform GetTransform(Document doc, CoordinateSystem coordinateSystem)
    {
        // Internal project coordinates need no change, so they use the identity; every other
        // choice maps points through the active project location's total transform.
        return coordinateSystem.Equals(CoordinateSystem.ProjectInternal)
            ? Transform.Identity
            : doc.ActiveProjectLocation.GetTotalTransform();
    }

    private XmlDocument GetXmlDoc(string path)
    {
        return string.IsNullOrWhiteSpace(path)
            ? null
            : new XmlDocument
            {
                XmlResolver = null
            }.Let(it => it.Load(path));
    }

    private ImportXmlUnit GetUnits(XmlNodeList nodes, Document doc)
    {
        // A unit declared in the XML wins; the document's length unit is the fallback.
        ImportXmlUnit units = GetUnitsFromNode(nodes);
        if (units == null) units = GetUnitsFromDocument(doc);
        return units;
    }

    private ImportXmlUnit GetUnitsFromDocument(Document doc)
    {
        ForgeTypeId unit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
        // The fallback multiplier of 1 means values are only converted from the document's length
        // unit, with no extra scaling.
        return new ImportXmlUnit(unit, 1d);
    }

    private ImportXmlUnit GetUnitsFromNode(XmlNodeList xmlNodeList)
    {
        // The first planCoordinates or unit child of a coordinateSystem element that carries a
        // unit attribute decides the unit; children without that attribute are skipped.
        foreach (XmlNode node in xmlNodeList)
        {
            var nodeName = node.Name;
            if (!nodeName.Equals("coordinateSystem")) continue;

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (!childNode.Name.Equals("planCoordinates") && !childNode.Name.Equals("unit")) continue;

                var unit = childNode.Attributes?["unit"]?.InnerText;
                if (unit == null) continue;

                return ImportXmlUnit.GetImportXmlUnit(unit);
            }
        }

        return null;
    }

    public XYZ GetPlaneCoord(XmlNode node)
    {
        // Example: the text "100 200 5" becomes (200, 100, 5) and is then converted and
        // transformed.
        XYZ firstCoord = GetCoordFromNode(node);
        if (firstCoord is null) return null;
        //swap X and Y
        var point = new XYZ(firstCoord.Y, firstCoord.X, firstCoord.Z);
        // Conversion comes before the transform because Revit transforms work in internal units.
        XYZ canonical = ToInternalUnits(point);
        XYZ point2 = TransformCoord(canonical);
        return point2;
    }

    private XYZ ToInternalUnits(XYZ point)
    {
        // Each component is converted from MainUnit and the whole point is then scaled by
        // Multiplicator; with metres and a multiplier of 1, a value of 1 becomes about 3.28084
        // feet.
        return new XYZ(
                UnitUtils.ConvertToInternalUnits(point.X, _importXmlUnit.MainUnit),
                UnitUtils.ConvertToInternalUnits(point.Y, _importXmlUnit.MainUnit),
                UnitUtils.ConvertToInternalUnits(point.Z, _importXmlUnit.MainUnit)
            )
            * _importXmlUnit.Multiplicator;
    }

    public XYZ GetPlaneCoordFromChild(XmlNode node, string childName)
    {
        // Only direct children with an exactly equal name are searched, and the first match is
        // used; with no match the result is null.
        var childNode = node.Cast<XmlNode>().FirstOrDefault(x => x.Name.Equals(childName));
        if (childNode is null) return null;
        return GetPlaneCoord(childNode);
    }

    public XYZ GetElevationCoord(XmlNode node)
    {
        // No project transform is applied here; for example, "10 20 3" becomes (10, 3, 20) before
        // conversion.
        XYZ firstCoord = GetCoordFromNode(node);
        if (firstCoord is null) return null;
        //swap Z and Y
        var point = new XYZ(firstCoord.X, firstCoord.Z, firstCoord.Y);
        XYZ canonical = ToInternalUnits(point);
        return canonical;
    }

    public double ConvertValue(double value)
    {
        // This is the scalar form of the point conversion, for single lengths read from the XML.
        var converted = UnitUtils.ConvertToInternalUnits(value, _importXmlUnit.MainUnit);
        var multiplied = converted * _importXmlUnit.Multiplicator;
        return multiplied;
    }

    public XYZ GetCrossSectCoord(XmlNode node)
    {
        XYZ firstCoord = GetCoordFromNode(node);
        if (firstCoord is null) return null;
        // The swap happens after conversion, but each component is scaled the same way, so the
        // order does not change the result.
        XYZ canonical = ToInternalUnits(firstCoord);
        var point = new XYZ(canonical.X, canonical.Z, canonical.Y);
        return point;
    }

    public IList<int> GetPositions(XmlNode node)
    {
        XYZ firstCoord = GetCoordFromNode(node);
        // A node that gives no point gives no positions.
        if (firstCoord is null) return [];
        // The casts truncate toward zero and nothing is converted to internal units; "1.9 2 -3.7"
        // gives [1, 2, -3].
        IList<int> positions = [(int)firstCoord.X, (int)firstCoord.Y, (int)firstCoord.Z];

        return positions;
    }

    private XYZ GetCoordFromNode(XmlNode xmlNodeChildNode)
    {
        var innerText = xmlNodeChildNode.InnerText;
        // The text is split on single spaces only, so leading, trailing or doubled spaces create
        // empty pieces that fail to parse, and the node then yields null.
        List<string> list = innerText.Split(' ').ToList();
        switch (list.Count)
        {
            case 0:
                return null;
            case 1:
                return GetOneCoordFromNode(list);
            case 2:
                return GetTwoCoordFromNode(list);
            case 3:
                // Components that are missing become 0 in the one- and two-value parsers; more
                // than three pieces yield null.
                return GetThreeCoordFromNode(list);
            default:
                return null;
        }
    }

    private XYZ GetThreeCoordFromNode(List<string> list)
    {
        // NumberStyles.Any with the invariant culture accepts a dot as the decimal separator and
        // treats a comma as a thousands separator; any component that fails to parse makes the
        // whole point null.
        bool doubleX = double.TryParse(
            list[0],
            NumberStyles.Any,
            CultureInfo.InvariantCulture,
            out double x
        );
        if (!doubleX)
            return null;
        bool doubleY = double.TryParse(
            list[1],
            NumberStyles.Any,
            CultureInfo.InvariantCulture,
            out double y
        );
        if (!doubleY)
            return null;
        bool doubleZ = double.TryParse(
            list[2],
            NumberStyles.Any,
            CultureInfo.InvariantCulture,
            out double z
        );
        if (!doubleZ)
            return null;

        return new XYZ(x, y, z);
    }

    private XYZ GetTwoCoordFromNode(IList<string> list)
    {
        bool doubleX = double.TryParse(
            list[0],
            NumberStyles.Any,
            CultureInfo.InvariantCulture,
            out double x
        );
        if (!doubleX)
            return null;
        bool doubleY = double.TryParse(
            list[1],
            NumberStyles.Any,
            CultureInfo.InvariantCulture,
            out double y
        );
        if (!doubleY)
            return null;

        return new XYZ(x, y, 0);
    }

    private XYZ GetOneCoordFromNode(IList<string> list)
    {
        bool doubleX = double.TryParse(
            list[0],
            NumberStyles.Any,
            CultureInfo.InvariantCulture,
            out double x
        );

        return doubleX == true ? new XYZ(x, 0, 0) : null;
    }

    private XYZ TransformCoord(XYZ point)
    {
        // This uses the transform chosen by the last Init call.
        XYZ transformed = _transform.OfPoint(point);
        return transformed;
    }
}
