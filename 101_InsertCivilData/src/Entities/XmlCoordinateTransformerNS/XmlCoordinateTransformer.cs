/*
 * Reads point data from an XML document and converts it to Revit internal units, and for plan
 * points into the chosen coordinate system. Init must run first: it fixes the transform and the
 * unit, taking the unit from a header entry in the XML or, failing that, from the document's
 * length format with a multiplier of 1. The public getters then parse space-separated coordinate
 * text and reorder the axes according to the kind of coordinate. Only GetPlaneCoord applies the
 * transform; elevation, cross-section and profile values are converted to internal units only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Common;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.IoC;
using InsertCivilData.Services.XmlDocumentProviderNS;

namespace InsertCivilData.Entities.XmlCoordinateTransformerNS
{
    internal class XmlCoordinateTransformer: IXmlCoordinateTransformer
    {
        private ImportXmlUnit _importXmlUnit;
        private Transform _transform;
        public XmlCoordinateTransformer()
        {
        }

        /// <summary>
        /// A blank path yields a null XML document, so the units fall back to those of the Revit
        /// document.
        /// </summary>
        public void Init(Document doc, CoordinateSystem coordinateSystem, string path, XYZ centerPoint = null)
        {
            var xmlDoc = GetXmlDoc(path);
            Init(doc, coordinateSystem, xmlDoc, centerPoint);
        }

        public void Init(Document doc, CoordinateSystem coordinateSystem, XmlDocument xmlDoc, XYZ centerPoint = null)
        {
            _transform = GetTransform(doc, coordinateSystem, centerPoint);

            var xmlNodeList = xmlDoc?.DocumentElement?.ChildNodes;
            _importXmlUnit = GetUnits(xmlNodeList, doc);
        }

        /// <summary>
        /// centerPoint must be supplied for CenterToCenter, where the transform moves that point to
        /// the origin.
        /// </summary>
        private Transform GetTransform(Document doc, CoordinateSystem coordinateSystem, XYZ centerPoint)
        {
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
            return GetUnitsFromNode(nodes) ?? GetUnitsFromDocument(doc);
        }

        private ImportXmlUnit GetUnitsFromDocument(Document doc)
        {
            return new ImportXmlUnit(doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId(), 1);
        }

        /// <summary>
        /// Returns the first UnitsData attribute found on a UnitsDataProperty or UnitsMetaProperty
        /// node under a top-level header node, or null so the caller uses the document units.
        /// </summary>
        private ImportXmlUnit GetUnitsFromNode(XmlNodeList xmlNodeList)
        {
            if (xmlNodeList == null)
            {
                return null;
            }
            foreach (XmlNode childNode in xmlNodeList)
            {                
                if (!childNode.Name.Equals("header"))
                {
                    continue;
                }

                foreach (XmlNode node in childNode.ChildNodes)
                {
                    if (!node.Name.Equals("UnitsDataProperty") && !node.Name.Equals("UnitsMetaProperty"))
                    {
                        continue;
                    }

                    var unitsData = node.Attributes?["UnitsData"]?.InnerText;
                    if (unitsData != null)
                    {
                        return ImportXmlUnit.GetImportXmlUnit(unitsData);
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// The first two values are swapped before conversion: text 100 200 5 gives XYZ(200, 100,
        /// 5), which is then converted to internal units and transformed.
        /// </summary>
        public XYZ GetPlaneCoord(XmlNode node)
        {
            var p = GetCoordFromNode(node);
            if (p == null)
            {
                return null;
            }
            var resultP = new XYZ(p.Y, p.X, p.Z);
            var internalCoordValue = ToInternalUnits(resultP);
            return TransformCoord(internalCoordValue);
        }

        /// <summary>
        /// Each axis is converted from the import unit and the whole point is then scaled by the
        /// unit's multiplier.
        /// </summary>
        private XYZ ToInternalUnits(XYZ point)
        {
            return new XYZ(UnitUtils.ConvertToInternalUnits(point.X, _importXmlUnit.MainUnit),
                UnitUtils.ConvertToInternalUnits(point.Y, _importXmlUnit.MainUnit),
                UnitUtils.ConvertToInternalUnits(point.Z, _importXmlUnit.MainUnit)) * _importXmlUnit.Multiplicator;
        }

        /// <summary>
        /// Only direct children are searched, and the first one whose name matches exactly is used.
        /// </summary>
        public XYZ GetPlaneCoordFromChild(XmlNode node, string childName)
        {
            var firstOrDefault = node.Cast<XmlNode>().FirstOrDefault(x => x.Name.Equals(childName));
            if (firstOrDefault == null)
            {
                return null;
            }

            return GetPlaneCoord(firstOrDefault);
        }

        public XYZ GetElevationCoord(XmlNode node)
        {
            var p = GetCoordFromNode(node);
            if (p == null)
            {
                return null;
            }

            // Y and Z are swapped and no transform is applied: text 10 3 gives XYZ(10, 0, 3)
            // before unit conversion.
            var resultP = new XYZ(p.X, p.Z, p.Y);

            return ToInternalUnits(resultP);

        }

        public double ConvertValue(double value)
        {
            return UnitUtils.ConvertToInternalUnits(value, _importXmlUnit.MainUnit) * _importXmlUnit.Multiplicator;
        }

        public XYZ GetCrossSectCoord(XmlNode node)
        {
            var p = GetCoordFromNode(node);
            if (p == null)
            {
                return null;
            }

            // Conversion comes before the swap of Y and Z, which gives the same result because
            // conversion scales every axis equally.
            var internalP = ToInternalUnits(p);
            return new XYZ(internalP.X, internalP.Z, internalP.Y);

        }

        public IList<int> GetPositions(XmlNode node)
        {
            var p = GetCoordFromNode(node);
            // A node that gives no point yields no positions, so the caller skips the face.
            if (p == null)
            {
                return new List<int>();
            }

            // Values are truncated by the int cast, and missing values come through as 0: text 3 7
            // gives 3, 7, 0.
            return new List<int>() { (int)p.X, (int)p.Y, (int)p.Z };
        }

        public IList<XYZ> GetExistedProfilePoints(XmlNode pntsNode)
        {
            // Whitespace runs are collapsed first so line breaks and double spaces do not produce
            // empty tokens; an odd trailing token is dropped, so 0 10 5 11 7 becomes the pairs (0,
            // 10) and (5, 11).
            var pntsArray = Regex.Replace(pntsNode.InnerText.Trim(), @"\s+", " ").Split(' ').ToList();
            if (pntsArray.Count % 2 != 0)
            {
                pntsArray = pntsArray.GetRange(0, pntsArray.Count - 1);
            }

            var pntsList = new List<XYZ>();
            for (var i = 0; i < pntsArray.Count; i = i + 2)
            {
                // A pair is skipped when either value fails to parse, and the pair becomes XYZ(x,
                // 0, z).
                if (double.TryParse(pntsArray[i], NumberStyles.Any, CultureInfo.InvariantCulture, out var x) &&
                    double.TryParse(pntsArray[i + 1], NumberStyles.Any, CultureInfo.InvariantCulture, out var z))
                {
                    var p = new XYZ(x, 0, z);
                    var internalP = ToInternalUnits(p);
                    pntsList.Add(internalP);
                }
            }

            // Points closer than the fixed tolerance are merged through the R-tree comparer before
            // returning.
            return IoCContainer.ResolveMain<IRTreeXYZComparer>()
                .InitialiseAndDistinct(pntsList, 0.0032808398950131233, false);
        }

        private XYZ GetCoordFromNode(XmlNode xmlNodeChildNode)
        {
            // Splits on single spaces only, so 1 followed by two spaces and 2 yields three tokens
            // whose empty middle fails to parse and gives null; more than three tokens also give
            // null.
            var coords = xmlNodeChildNode.InnerText.Split(' ').ToList();
            switch (coords.Count)
            {
                case 0:
                    return null;
                case 1:
                    return GetOneCoordFromNode(coords);
                case 2:
                    return GetTwoCoordFromNode(coords);
                case 3:
                    return GetThreeCoordFromNode(coords);
                default:
                    return null;
            }
        }

        private XYZ GetThreeCoordFromNode(List<string> list)
        {
            if (!double.TryParse(list[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var coordX))
            {
                return null;
            }

            if (!double.TryParse(list[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var coordY))
            {
                return null;
            }

            if (!double.TryParse(list[2], NumberStyles.Any, CultureInfo.InvariantCulture, out var coordZ))
            {
                return null;
            }

            return new XYZ(coordX, coordY, coordZ);
        }

        private XYZ GetTwoCoordFromNode(IList<string> list)
        {
            if (!double.TryParse(list[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var coordX))
            {
                return null;
            }

            if (!double.TryParse(list[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var coordY))
            {
                return null;
            }

            return new XYZ(coordX, coordY, 0);
        }


        private XYZ GetOneCoordFromNode(IList<string> list)
        {
            if (!double.TryParse(list[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var coordX))
            {
                return null;
            }
            return new XYZ(coordX, 0, 0);
        }

        private XYZ TransformCoord(XYZ point)
        {
            var newPoint = _transform.OfPoint(point);
            return newPoint;
        }
    }
}
