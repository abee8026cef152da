/*
 * Converts coordinate text read from a civil XML export into Revit internal units and, for plan
 * points, into the chosen Revit coordinate system. Init must run first: it picks the transform for
 * the coordinate system and the length unit. The unit comes from the XML's generalunits element
 * when present and from the document's length format otherwise. Each getter splits a node's text
 * into up to three numbers, reorders the axes for plan, elevation or cross-section use, and scales
 * by the unit. Only GetPlaneCoord applies the transform.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.XmlCoordinateTransformerNS
{
    internal class XmlCoordinateTransformer : IXmlCoordinateTransformer
    {
        /// <summary>
        /// Unit and multiplier set by Init; every conversion method reads it, so calling them
        /// before Init fails.
        /// </summary>
        private ImportXmlUnit _importXmlUnit;
        /// <summary>
        /// Transform chosen by Init and applied only by GetPlaneCoord.
        /// </summary>
        private Transform _transform;
        public XmlCoordinateTransformer()
        {
            
        }

        public void Init(Document doc, CoordinateSystem coordinateSystem, string path, XYZ centerPoint = null)
        {
            // A blank path gives a null document, and the null-conditional chain below then falls
            // back to the document's units.
            var xmlDoc = GetXmlDoc(path);
            Init(doc, coordinateSystem,xmlDoc, centerPoint);
        }

        public void Init(Document doc, CoordinateSystem coordinateSystem, XmlDocument xmlDoc, XYZ centerPoint = null)
        {
            _transform = GetTransform(doc, coordinateSystem, centerPoint);
            var values = xmlDoc?.DocumentElement?.ChildNodes;
            _importXmlUnit = GetUnits(values, doc);
        }

        private Transform GetTransform(Document doc, CoordinateSystem coordinateSystem, XYZ centerPoint)
        {
            // Shared uses the project location's total transform and Inversed uses its inverse.
            // CenterToCenter translates so that centerPoint moves to the origin, so that mode
            // needs a non-null centerPoint.
            return coordinateSystem switch
            {
                CoordinateSystem.Shared => doc.ActiveProjectLocation.GetTotalTransform(),
                CoordinateSystem.ProjectInternal => Transform.Identity,
                CoordinateSystem.Inversed => doc.ActiveProjectLocation.GetTotalTransform().Inverse,
                CoordinateSystem.CenterToCenter => Transform.CreateTranslation(centerPoint.Negate()),
                _ => throw new ArgumentOutOfRangeException(nameof(coordinateSystem), coordinateSystem, null)
            };
        }

        private XmlDocument GetXmlDoc(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            return xmlDoc;
        }

        private ImportXmlUnit GetUnits(XmlNodeList nodes, Document doc)
        {
            // Units from the XML win; the document's length unit with a multiplier of 1 is the
            // fallback.
            return GetUnitsFromNode(nodes) ?? GetUnitsFromDocument(doc);
        }

        private ImportXmlUnit GetUnitsFromDocument(Document doc)
        {
            var unitType = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
            return new ImportXmlUnit(unitType, 1);
        }

        private ImportXmlUnit GetUnitsFromNode(XmlNodeList xmlNodeList)
        {
            if (xmlNodeList == null)
            {
                return null;
            }
            // The first length or elevation child that has a unit attribute, in document order,
            // decides the unit for all values; later ones are ignored.
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                if (!xmlNode.Name.Equals("generalunits"))
                {
                    continue;
                }
                foreach (XmlNode childNode in xmlNode.ChildNodes)
                {
                    if (!childNode.Name.Equals("length") && !childNode.Name.Equals("elevation"))
                    {
                        continue;
                    }
                    var text = childNode.Attributes?["unit"]?.InnerText;
                    if (text != null)
                    {
                        return ImportXmlUnit.GetImportXmlUnit(text);
                    }
                }
            }
            return null;
        }
        public XYZ GetPlaneCoord(XmlNode node)
        {
            var point = GetCoordFromNode(node);
            if (point is null)
            {
                return null;
            }
            // The first value goes to Y and the second to X; for example, "100 200 5" becomes
            // (200, 100, 5) before unit conversion and the transform.
            var converted = new XYZ(point.Y, point.X, point.Z);
            var xyz = ToInternalUnits(converted);
            return TransformCoord(xyz);
        }

        private XYZ ToInternalUnits(XYZ point)
        {
            // Each axis is converted from the import unit to internal units, and then the whole
            // vector is scaled by Multiplicator.
            return new XYZ(UnitUtils.ConvertToInternalUnits(point.X, _importXmlUnit.MainUnit),
                UnitUtils.ConvertToInternalUnits(point.Y, _importXmlUnit.MainUnit),
                UnitUtils.ConvertToInternalUnits(point.Z, _importXmlUnit.MainUnit)) * _importXmlUnit.Multiplicator;
        }

        /// <summary>
        /// Получает координаты в виде xyz
        /// </summary>
        public XYZ GetPlaneCoordFromChild(XmlNode node, string childName)
        {
            // Only direct children are searched, and the first whose name matches exactly is used;
            // no match gives null.
            var xmlNode = node.Cast<XmlNode>().FirstOrDefault(x => x.Name.Equals(childName));
            if (xmlNode == null)
            {
                return null;
            }
            return GetPlaneCoord(xmlNode);
        }

        public XYZ GetElevationCoord(XmlNode node)
        {
            var point = GetCoordFromNode(node);
            if (point is null)
            {
                return null;
            }
            // Y and Z are swapped and no transform is applied. For example, "10 3" parses to (10,
            // 3, 0) and becomes (10, 0, 3), which puts the second value on Z.
            var converted = new XYZ(point.X, point.Z, point.Y);
            return ToInternalUnits(converted);
        }

        public double ConvertValue(double value)
        {
            return UnitUtils.ConvertToInternalUnits(value, _importXmlUnit.MainUnit) * _importXmlUnit.Multiplicator;
        }

        public XYZ GetCrossSectCoord(XmlNode node)
        {
            var point = GetCoordFromNode(node);
            if (point is null)
            {
                return null;
            }
            // Units are converted first and the Y and Z axes are swapped afterwards; the plan
            // transform is not applied.
            var xYz = ToInternalUnits(point);
            return new XYZ(xYz.X, xYz.Z, xYz.Y);
        }

        public IList<int> GetPositions(XmlNode node)
        {
            var point = GetCoordFromNode(node);
            // A node that does not parse as coordinates gives no positions, so the caller skips
            // the face.
            if (point is null)
            {
                return new List<int>();
            }

            // The casts truncate toward zero.
            return new List<int> { (int)point.X, (int)point.Y, (int)point.Z };
        }

        /// <summary>
        /// Получает существующие профильные точки в Revit'ные координаты
        /// </summary>
        public IList<XYZ> GetExistedProfilePoints(XmlNode pntsNode)
        {
            // The text is trimmed and runs of whitespace are collapsed to one space so it splits into
            // alternating station and elevation tokens. An odd trailing token is dropped.
            var list = Regex.Replace(pntsNode.InnerText.Trim(), @"\s+", " ").Split(' ').ToList();
            if (list.Count % 2 != 0)
            {
                list = list.GetRange(0, list.Count - 1);
            }
            XYZ revitPoint;
            List<XYZ> existedRevitProfilePoints = [];
            for (var i = 0; i < list.Count; i += 2)
            {
                // A pair is skipped when either token fails to parse. Station goes to X and
                // elevation to Z, with Y fixed at 0.
                if (double.TryParse(list[i], NumberStyles.Any, CultureInfo.InvariantCulture, out var station) &&
                    double.TryParse(list[i + 1], NumberStyles.Any, CultureInfo.InvariantCulture, out var elevation))
                {
                    var coord1 = new XYZ(station, 0, elevation);
                    revitPoint = ToInternalUnits(coord1);
                    existedRevitProfilePoints.Add(revitPoint);
                }
            }

            // The resolved comparer returns the distinct points for the given tolerance, and that
            // list is what the caller receives.
            var uniquePoints = IoCContainer.ResolveMain<IRTreeXYZComparer>()
                .InitialiseAndDistinct(existedRevitProfilePoints, 0.0032808398950131233, false);
            return uniquePoints;
        }

        private XYZ GetCoordFromNode(XmlNode xmlNodeChildNode)
        {
            // Splitting on a single space means two adjacent spaces yield an empty token. For
            // example, "1  2" gives three tokens with an empty middle one, which fails to parse
            // and makes the result null. More than three tokens also give null.
            var list = xmlNodeChildNode.InnerText.Split(' ').ToList();

            return list.Count switch
            {
                0 => null,
                1 => GetOneCoordFromNode(list),
                2 => GetTwoCoordFromNode(list),
                3 => GetThreeCoordFromNode(list),
                _ => null
            };
        }

        private XYZ GetThreeCoordFromNode(List<string> list)
        {
            // NumberStyles.Any with the invariant culture expects a dot as the decimal separator.
            // Any token that fails to parse makes the whole point null rather than a partial one.
            if (!double.TryParse(list[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var x))
            {
                return null;
            }
            if (!double.TryParse(list[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var y))
            {
                return null;
            }
            if (!double.TryParse(list[2], NumberStyles.Any, CultureInfo.InvariantCulture, out var z))
            {
                return null;
            }
            return new XYZ(x, y, z);
        }

        /// <summary>
        /// Missing axes are filled with 0, so two values give (x, y, 0) and a single value gives
        /// (x, 0, 0).
        /// </summary>
        private XYZ GetTwoCoordFromNode(IList<string> list)
        {
            if (!double.TryParse(list[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var x))
            {
                return null;
            }
            if (!double.TryParse(list[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var y))
            {
                return null;
            }
            return new XYZ(x, y, 0);
        }

        private XYZ GetOneCoordFromNode(IList<string> list)
        {
            if (!double.TryParse(list[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var x))
            {
                return null;
            }
            return new XYZ(x, 0, 0);
        }

        private XYZ TransformCoord(XYZ point)
        {
            return _transform.OfPoint(point);
        }
    }
}
