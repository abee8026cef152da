/*
 * Horizontal line written as a Line element, with start and end taken from the JSON line's Revit
 * curve. The dir and length fields carry XmlIgnore, so they are not written.
 */
using ExportLandXmlIoC.Common;
using System;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [XmlType(TypeName = "Line")]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [Serializable]
    public class LineXML : AlignmentCurveXML
	{

        [XmlIgnore]
        [XmlAttribute]
        public double dir;

        [XmlIgnore]
        [XmlAttribute]
        public double length;

        public LineXML()
        {
        }

        public LineXML(JSONLine jsonLine)
		{
			var curve = jsonLine.GetCurve();
			Start = curve.GetEndPoint(0).ToXmlPoint();
			End = curve.GetEndPoint(1).ToXmlPoint();
        }

        private double GetDirRotation(JSONLine line)
		{
			// Gives the direction's angle from the X axis in radians over the full turn. AngleTo
			// returns 0 to π, and a negative cross-product Z (clockwise side) maps the angle to 2π
			// minus it. Example: direction (0, -1) gives π/2 with Z of -1, so the result is 3π/2.
			var xyZ = ToXYZ(line.direction);
			var a = XYZ.BasisX.AngleTo(xyZ);
			int num = Math.Sign(XYZ.BasisX.CrossProduct(xyZ).Z);
			if (num == 0 || num == 1)
			{
				return a;
			}
			return 6.283185307179586 - a;
		}

		private XYZ ToXYZ(EnvJSONPoint point)
		{
			return new XYZ(point.x.Value, point.y.Value, 0.0);
		}

		private double GetLength(EnvJSONPoint pointVector)
		{
			// Planar length of the vector; for example (3, 4) gives 5.
			return Math.Sqrt(Math.Pow(pointVector.x.Value, 2.0) + Math.Pow(pointVector.y.Value, 2.0));
		}
    }
}
