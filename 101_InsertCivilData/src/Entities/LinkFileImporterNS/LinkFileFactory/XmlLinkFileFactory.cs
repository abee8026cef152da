/*
 * Builds a LinkFile from an XML file by reading three kinds of elements under the document root.
 * Roadway nodes inside Roadways, Surface nodes inside Surfaces, and the Curve and Line nodes
 * inside each Alignment's CoordinateGeometry each become one link element. Import resolves the
 * node extractor from the IoC container before any parsing, since every gather method depends on
 * it. It returns null when the file is missing or cannot be parsed.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MessagesManagerNS.FileDoesntContainValidDataNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.IoC;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace InsertCivilData.Entities.LinkFileImporterNS.LinkFileFactory;

internal class XmlLinkFileFactory : ILinkFileFactory
{
	private IXmlNodeValuesExtractor _xmlNodeValuesExtractor;

	public LinkFile Import(Document doc, string path)
	{
		if (!File.Exists(path))
		{
			return null;
		}
		// This must run before any Gather call, because _xmlNodeValuesExtractor is only assigned
		// here.
		InitVariables();
		XmlDocument xmlDoc = GetXmlDoc(path);
		if (xmlDoc == null)
		{
			return null;
		}
		IList<LinkElement> collection = GatherRoadLinkElements(xmlDoc);
		IList<LinkElement> collection2 = GatherTopoLinkElements(xmlDoc);
		IList<LinkElement> collection3 = GatherAlignmentLinkElements(xmlDoc);
		// Union drops elements that compare equal and keeps the order of roadways, then surfaces,
		// then alignments.
		return new LinkFile(collection.Union(collection2).Union(collection3).ToList(), path);
	}

	private IList<LinkElement> GatherAlignmentLinkElements(XmlDocument xmlDocument)
	{
		return _xmlNodeValuesExtractor.GetChildNodesByName(xmlDocument.DocumentElement?.ChildNodes, "Alignments").SelectMany((XmlNode s) => _xmlNodeValuesExtractor.GetChildNodesByName(s, "Alignment"))
				.SelectMany((XmlNode s) => GetAlignmentLinkElementFromAlignment(s, xmlDocument)).ToList();
	}

	private IList<LinkElement> GetAlignmentLinkElementFromAlignment(XmlNode xmlNode, XmlDocument xmlDocument)
	{
		// Only the first CoordinateGeometry child is used. An alignment without one contributes
		// nothing.
		XmlNode xmlNode2 = _xmlNodeValuesExtractor.GetChildNodesByName(xmlNode, "CoordinateGeometry").FirstOrDefault();
		if (xmlNode2 == null)
		{
			return new List<LinkElement>();
		}
		IList<XmlNode> childNodesByName = _xmlNodeValuesExtractor.GetChildNodesByName(xmlNode2, "Line");
		// One element is created per geometry node, with curves listed before lines. Each element
		// also receives its parent Alignment node.
		return (from x in _xmlNodeValuesExtractor.GetChildNodesByName(xmlNode2, "Curve").Concat(childNodesByName)
				select new AlignmentWithProfileLinkElement(xmlNode, xmlDocument, CivilElementType.AlignmentWithProfile, x)).Cast<LinkElement>().ToList();
	}

	private void InitVariables()
	{
		_xmlNodeValuesExtractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
	}

	private XmlDocument GetXmlDoc(string path)
	{
		if (string.IsNullOrWhiteSpace(path))
		{
			return null;
		}
		XmlDocument xmlDocument = new XmlDocument();
		try
		{
			xmlDocument.Load(path);
			return xmlDocument;
		}
		catch
		{
			// A parse failure posts the invalid-data message before Import returns null.
			IoCContainer.ResolveMain<IFileDoesntContainValidData>().Post();
			return null;
		}
	}

	private IList<LinkElement> GatherRoadLinkElements(XmlDocument xmlDocument)
	{
		return (from s in _xmlNodeValuesExtractor.GetChildNodesByName(xmlDocument.DocumentElement?.ChildNodes, "Roadways").SelectMany((XmlNode s) => _xmlNodeValuesExtractor.GetChildNodesByName(s, "Roadway"))
				select new RoadwayLinkElement(s, xmlDocument, CivilElementType.Roadway)).Cast<LinkElement>().ToList();
	}

	private IList<LinkElement> GatherTopoLinkElements(XmlDocument xmlDocument)
	{
		return (from s in _xmlNodeValuesExtractor.GetChildNodesByName(xmlDocument.DocumentElement?.ChildNodes, "Surfaces").SelectMany((XmlNode s) => _xmlNodeValuesExtractor.GetChildNodesByName(s, "Surface"))
				select new TopographyLinkElement(s, xmlDocument, CivilElementType.Topography)).Cast<LinkElement>().ToList();
	}
}
