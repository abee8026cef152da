/*
 * Writes a LandXML unsymmetric parabolic vertical curve. X and Y come from the given intersection
 * point, and the in and out lengths come from the JSON curve's x stations. Serialization works in
 * one direction only and produces the element text "X Y" with invariant culture.
 */
using System;
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS {
	using System;
	using System.Globalization;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;
	using global::Autodesk.Revit.DB;
	using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

	[Serializable]
	[XmlRoot( Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true )]
	public class UnsymParaCurve : ProfilePoint, IXmlSerializable {

		public UnsymParaCurve() { }

		public UnsymParaCurve( JSONVerticalCurve jsonVerticalCurve, global::Autodesk.Revit.DB.XYZ interPoint ) {
			this.X = interPoint.X;
			this.Y = interPoint.Y;
			// Example: start x 100, PVI x 160 and end x 240 give LengthIn 60 and LengthOut 80. Abs
			// keeps both lengths positive when the stations run backwards.
			this.LengthIn = System.Math.Abs( jsonVerticalCurve.pvi.x.Value - jsonVerticalCurve.startPoint.x.Value );
			this.LengthOut = System.Math.Abs( jsonVerticalCurve.endPoint.x.Value - jsonVerticalCurve.pvi.x.Value );
		}

		public double X { get; set; }

		public double Y { get; set; }

		[XmlAttribute( "lengthIn" )]
		public double LengthIn { get; set; }

		[XmlAttribute( "lengthOut" )]
		public double LengthOut { get; set; }

		public XmlSchema GetSchema() => null;

		

		/// <summary>
		/// Deserializing this type throws NotSupportedException.
		/// </summary>
		public void ReadXml( XmlReader reader ) => throw new NotSupportedException();

		

		/// <summary>
		/// The attributes are written by XmlAttributeWriter, and only the text is
		/// written here.
		/// </summary>
		public void WriteXml( XmlWriter writer ) {
			new XmlAttributeWriter().WriteAttributes( this, writer );
			var text = GetTextValueForXML();
			writer.WriteString( text );
		}

		/// <summary>
		/// X comes first here, while XmlPoint writes Y first.
		/// </summary>
		public string GetTextValueForXML() =>
			this.X.ToString( CultureInfo.InvariantCulture ) + " " +
			this.Y.ToString( CultureInfo.InvariantCulture );
	}
}
