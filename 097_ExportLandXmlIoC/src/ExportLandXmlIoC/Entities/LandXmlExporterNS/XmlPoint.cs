/*
 * A 2D point for LandXML output, written as element text with Y before X in invariant culture. It
 * can be written but not read back. The ToXmlPoint extension builds one from a Revit XYZ, and
 * DistanceTo gives the plane distance between two points.
 */
using System;
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS {
	using System;
	using System.Globalization;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;
	using global::Autodesk.Revit.DB;

	public class XmlPoint : IXmlSerializable {
		private double x;
		private double y;

		public XmlPoint() { }

		public XmlPoint( double x, double y ) {
			this.X = x;
			this.Y = y;
		}

		public double X {
			get => this.x;
			set => this.x = value;
		}

		public double Y {
			get => this.y;
			set => this.y = value;
		}

		public XmlSchema GetSchema() => null;

		

		public void ReadXml( XmlReader reader ) => throw new NotSupportedException();

		

		public void WriteXml( XmlWriter writer ) {
			var text = this.GetTextValueForXML();
			writer.WriteString( text );
		}

		/// <summary>
		/// Example: X 10.5 and Y 3 are written as "3 10.5".
		/// </summary>
		public string GetTextValueForXML() =>
			this.Y.ToString( CultureInfo.InvariantCulture ) + " " +
			this.X.ToString( CultureInfo.InvariantCulture );

		public double DistanceTo( XmlPoint anotherPoint ) {
			return Math.Sqrt( Math.Pow( this.X - anotherPoint.X, 2 ) + Math.Pow( this.Y - anotherPoint.Y, 2 ) );
		}
	}

	public static class XmlPointExtensions {
		/// <summary>
		/// Z is dropped, so points that differ only in elevation give equal coordinates.
		/// </summary>
		public static XmlPoint ToXmlPoint( this XYZ point ) {
			return new XmlPoint( point.X, point.Y );
		}
	}
}
