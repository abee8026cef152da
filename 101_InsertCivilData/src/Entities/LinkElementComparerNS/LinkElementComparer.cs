/*
 * Merges a freshly imported link element with the matching element already in the current list, so
 * existing settings are kept while file-derived data is refreshed. Get dispatches on the element's
 * runtime type. Topography and alignment elements are simply replaced by their existing match when
 * one exists. Roadways are rebuilt from the existing element, with their cross sections merged one
 * by one. The file path then comes from the incoming element, and that XML file is reloaded to
 * recompute the stations and profile choices. SetNewSta and SetNewProfiles each load the file on
 * their own.
 */
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.RoadwayStaCollectorNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Xml;

namespace InsertCivilData.Entities.LinkElementComparerNS;

internal class LinkElementComparer : ILinkElementComparer
{

	private readonly IRoadwayStaCollector _roadwayStaCollector;


	private readonly IXmlNodeValuesExtractor _xmlNodeValuesExtractor;

	public LinkElementComparer(IRoadwayStaCollector roadwayStaCollector, IXmlNodeValuesExtractor xmlNodeValuesExtractor)
	{
		_roadwayStaCollector = roadwayStaCollector;
		_xmlNodeValuesExtractor = xmlNodeValuesExtractor;
	}

	/// <summary>
	/// Returns null for any element type other than the three handled below.
	/// </summary>
	public LinkElement Get(LinkElement linkElement, IList<LinkElement> currentLinkElements)
	{
		if (linkElement is RoadwayLinkElement roadwayLinkElement)
		{
			return CompareRoadwayLinkElement(roadwayLinkElement, currentLinkElements);
		}
		if (linkElement is TopographyLinkElement topographyLinkElement)
		{
			return CompareTopographyLinkElement(topographyLinkElement, currentLinkElements);
		}
		if (linkElement is AlignmentWithProfileLinkElement alignmentWithProfileLinkElement)
		{
			return CompareAlignmentWithProfileLinkElement(alignmentWithProfileLinkElement, currentLinkElements);
		}
		return null;
	}

	private LinkElement CompareAlignmentWithProfileLinkElement(AlignmentWithProfileLinkElement alignmentWithProfileLinkElement, IList<LinkElement> currentLinkElements)
	{
		// Matches on Type alone among alignment elements; CivilElementType is not compared here.
		// Falls back to the incoming element when nothing matches.
		return currentLinkElements.OfType<AlignmentWithProfileLinkElement>().FirstOrDefault((AlignmentWithProfileLinkElement x) => x.Type.Equals(alignmentWithProfileLinkElement.Type)) ?? alignmentWithProfileLinkElement;
	}

	private LinkElement CompareRoadwayLinkElement(RoadwayLinkElement roadwayLinkElement, IList<LinkElement> currentLinkElements)
	{
		// Also returns the incoming element when the first same-type match is not a
		// RoadwayLinkElement.
		if (!(currentLinkElements.FirstOrDefault((LinkElement x) => AreSameType(roadwayLinkElement, x)) is RoadwayLinkElement roadwayLinkElement2))
		{
			return roadwayLinkElement;
		}
		List<CrossSectionElement> crossSectionElements = new List<CrossSectionElement>();
		IList<CrossSectionElement> crossSectionElements2 = roadwayLinkElement2.CrossSectionElements;
		// Keeps the incoming cross-section order and count, but substitutes any existing cross
		// section of the same type.
		foreach (CrossSectionElement crossSectionElement in roadwayLinkElement.CrossSectionElements)
		{
			CrossSectionElement item = CompareCrossSections(crossSectionElement, crossSectionElements2);
			crossSectionElements.Add(item);
		}
		RoadwayLinkElement roadwayLinkElement3 = new RoadwayLinkElement(roadwayLinkElement2, crossSectionElements);
		// FilePath must be set before SetNewSta and SetNewProfiles, because both read the XML file
		// from this path.
		roadwayLinkElement3.FilePath = roadwayLinkElement.FilePath;
		SetNewSta(roadwayLinkElement3, roadwayLinkElement2);
		SetNewProfiles(roadwayLinkElement3, roadwayLinkElement2);
		return roadwayLinkElement3;
	}

	private void SetNewProfiles(RoadwayLinkElement newRoadwayLinkElement, RoadwayLinkElement roadwayLinkElement)
	{
		string filePath = newRoadwayLinkElement.FilePath;
		XmlDocument xmlDoc = GetXmlDoc(filePath);
		if (xmlDoc == null)
		{
			return;
		}
		// The roadway node is located by the existing element's Type, compared against each
		// Roadway's name attribute.
		XmlNode roadNodeFromDocumentByType = GetRoadNodeFromDocumentByType(xmlDoc, roadwayLinkElement.Type);
		if (roadNodeFromDocumentByType == null)
		{
			return;
		}
		IList<ProfileWithType> profileTypes = _roadwayStaCollector.CollectProfileNames(roadNodeFromDocumentByType, xmlDoc);
		newRoadwayLinkElement.ProfileNames = ToListCollectionView(profileTypes);
		// The selection order is: same name as the element's current ProfileName, then the first
		// Design profile, then the first Existed profile. It is null if none of these exists. A
		// null ProfileName yields a null name that matches nothing.
		ProfileWithType profileWithType = profileTypes.FirstOrDefault((ProfileWithType x) => x.Name.Equals(newRoadwayLinkElement.ProfileName?.Name)) ?? profileTypes.FirstOrDefault((ProfileWithType x) => x.Type.Equals(ProfileType.Design)) ?? profileTypes.FirstOrDefault((ProfileWithType x) => x.Type.Equals(ProfileType.Existed));
		newRoadwayLinkElement.ProfileName = profileWithType;
		newRoadwayLinkElement.SelectedProfileName = profileWithType;
	}

	private ListCollectionView ToListCollectionView(IList<ProfileWithType> types)
	{
		ListCollectionView listCollectionView = new ListCollectionView(types.ToList());
		// Groups the entries by their Type property, so bound lists show profiles grouped by
		// profile type.
		listCollectionView.GroupDescriptions?.Add(new PropertyGroupDescription("Type"));
		return listCollectionView;
	}

	private void SetNewSta(RoadwayLinkElement newRoadwayLinkElement, RoadwayLinkElement roadwayLinkElement)
	{
		string filePath = newRoadwayLinkElement.FilePath;
		XmlDocument xmlDoc = GetXmlDoc(filePath);
		if (xmlDoc == null)
		{
			return;
		}
		XmlNode roadNodeFromDocumentByType = GetRoadNodeFromDocumentByType(xmlDoc, roadwayLinkElement.Type);
		if (roadNodeFromDocumentByType == null)
		{
			return;
		}
		IList<double> list = _roadwayStaCollector.CollectSta(roadNodeFromDocumentByType, xmlDoc);
		// The stored start and end stations are snapped onto the station list from the file. The
		// start snaps down and the end snaps up.
		double startSta = GetStartSta(roadwayLinkElement.StartStationSta, list);
		double endSta = GetEndSta(roadwayLinkElement.EndStationSta, list);
		newRoadwayLinkElement.SetStartSta(startSta);
		newRoadwayLinkElement.SetEndSta(endSta);
		// On an empty station list these all become 0.
		newRoadwayLinkElement.SetAbsoluteStartSta(list.FirstOrDefault());
		newRoadwayLinkElement.SetAbsoluteEndSta(list.LastOrDefault());
		newRoadwayLinkElement.SetAllStas(list);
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
			// Any load or parse failure is swallowed, and callers just skip the update.
			return null;
		}
	}

	private CrossSectionElement CompareCrossSections(CrossSectionElement crossSectionElement, IList<CrossSectionElement> currentCrossSectionElements)
	{
		// Returns the first existing cross section with equal CivilElementType and Type, else the
		// incoming one.
		return currentCrossSectionElements.FirstOrDefault((CrossSectionElement x) => AreSameType(x, crossSectionElement)) ?? crossSectionElement;
	}

	private LinkElement CompareTopographyLinkElement(TopographyLinkElement topographyLinkElement, IList<LinkElement> currentLinkElements)
	{
		return currentLinkElements.FirstOrDefault((LinkElement x) => AreSameType(topographyLinkElement, x)) ?? topographyLinkElement;
	}

	private bool AreSameType(ViewItem linkElement1, ViewItem linkElement2)
	{
		// Both CivilElementType and Type must be equal for two items to count as the same.
		if (linkElement1.CivilElementType.Equals(linkElement2.CivilElementType))
		{
			return linkElement1.Type.Equals(linkElement2.Type);
		}
		return false;
	}

	private double GetEndSta(double endStationSta, IList<double> allStas)
	{
		// The 1E-10 tolerance treats near-equal doubles as equal. With stations [0, 20, 40], an
		// end of 40 or more gives 40.
		if (endStationSta > allStas.LastOrDefault() - 1E-10)
		{
			return allStas.LastOrDefault();
		}
		if (endStationSta < allStas.FirstOrDefault())
		{
			// An end below the first station gives the second station. With [0, 20, 40], an end of
			// -5 gives 20, so it does not coincide with a start snapped to 0.
			if (allStas.Count <= 1)
			{
				return allStas.FirstOrDefault();
			}
			return allStas[1];
		}
		// This returns the smallest station at or above the end. With [0, 20, 40], 25 gives 40 and
		// 20 gives 20.
		return allStas.FirstOrDefault((double x) => x > endStationSta - 1E-10);
	}

	private double GetStartSta(double startStationSta, IList<double> allStas)
	{
		// With [0, 20, 40], any start below 1E-10 gives 0.
		if (startStationSta < allStas.FirstOrDefault() + 1E-10)
		{
			return allStas.FirstOrDefault();
		}
		if (startStationSta > allStas.LastOrDefault())
		{
			if (allStas.Count <= 1)
			{
				return allStas.LastOrDefault();
			}
			// A start past the last station gives the second-to-last one. With [0, 20, 40], 50
			// gives 20.
			return allStas[allStas.Count - 2];
		}
		// This returns the largest station at or below the start. With [0, 20, 40], 25 gives 20.
		return allStas.Where((double x) => x < startStationSta + 1E-10).Reverse().FirstOrDefault();
	}

	private XmlNode GetRoadNodeFromDocumentByType(XmlDocument xmlDocument, string type)
	{
		return (from x in _xmlNodeValuesExtractor.GetChildNodesByName(xmlDocument.DocumentElement?.ChildNodes, "Roadways").SelectMany((XmlNode s) => _xmlNodeValuesExtractor.GetChildNodesByName(s, "Roadway"))
				where _xmlNodeValuesExtractor.GetStringAttributeByName(x, "name").Equals(type)
				select x).FirstOrDefault();
	}
}
