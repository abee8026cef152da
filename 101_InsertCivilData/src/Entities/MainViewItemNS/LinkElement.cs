/*
 * Represents one linked civil element in the list view. It holds the Revit element ids it created,
 * its cross-section child items, and a map from stable geometry reference strings to cross-section
 * names. Three constructors cover the cases: one builds an empty entry from an XML node, one
 * rebuilds an entry from stored data and derives which cross sections are selected, and one copies
 * another entry. Selection is derived from the document's current elements. Delete and Unload both
 * remove those elements but leave the id list in different states.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Common;
using InsertCivilData.Entities.ComboBoxItemsCollectorNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.IoC;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DWG = Autodesk.Revit.DB.Architecture.TopographySurface;
using A = f.S.A;

namespace InsertCivilData.Entities.MainViewItemNS;

internal class LinkElement : ViewItem
{
  public LinkElement()
  {
  }

  public LinkElement(XmlNode roadwayNode, XmlDocument xmlDocument, CivilElementType civilElementType)
  {
    CivilElementType = civilElementType;
    Type = GetNameFromNode(roadwayNode);
    MaterialList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetMaterialsList();
    CategoryList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetCategoriesList();
    SolidToCrossSectionNameDict = new Dictionary<string, string>();
    // A single InvalidElementId acts as a placeholder for "nothing created yet". IsValid returns
    // false for it, and DeleteCurrentElements skips it.
    ElementIds = new List<ElementId> { ElementId.InvalidElementId };
  }

  public LinkElement(string type, IList<ElementId> elementIds, IList<CrossSectionElement> crossSections,
    IDictionary<string, string> referenceToCrossSectionDictionary, CivilElementType civilElementType,
    ElementId selectedMaterialId, ElementId selectedCategoryId)
  {
    SolidToCrossSectionNameDict = referenceToCrossSectionDictionary;
    CivilElementType = civilElementType;
    Type = type;
    CrossSectionElements = crossSections;
    // Must follow the CrossSectionElements assignment, because CollectItems casts that list and
    // would fail on null.
    Items = CollectItems();
    ElementIds = elementIds;
    // Runs after ElementIds is set, because both checks resolve these ids in the current document.
    if (Status != Status.UnLoaded) CheckCrossSectionsIsSelected();
    MaterialList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetMaterialsList();
    CategoryList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetCategoriesList();
  }

  protected LinkElement(LinkElement source)
  {
    CivilElementType = source.CivilElementType;
    Type = source.Type;
    Name = source.Name;
    MaterialList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetMaterialsList();
    CategoryList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetCategoriesList();
    // Cross sections are copied item by item, so selection changes on the copy do not touch the
    // source. ElementIds and the dictionary, by contrast, are the same instances as the source's.
    CrossSectionElements = source.CrossSectionElements
      .Select(s => s.Copy()).ToList();
    Items = CollectItems();
    ElementIds = source.ElementIds;
    IsEnabled = source.IsEnabled;
    SolidToCrossSectionNameDict = source.SolidToCrossSectionNameDict;
    CommentStatus = source.CommentStatus;
    IsVisibleInListBox = source.IsVisibleInListBox;
    CoordinateSystem = source.CoordinateSystem;
    LinkFileBoundingBoxCenter = source.LinkFileBoundingBoxCenter;
  }

  public CoordinateSystem CoordinateSystem { get; private set; }
  public IList<CrossSectionElement> CrossSectionElements { get; protected set; }
  public IDictionary<string, string> SolidToCrossSectionNameDict { get; protected set; }
  public XYZ LinkFileBoundingBoxCenter { get; set; }

  protected string GetNameFromNode(XmlNode node)
  {
    return node == null ? null : IoCContainer.ResolveMain<IXmlNodeValuesExtractor>().GetStringAttributeByName(node, A.ie(1106704360));
  }

  public override ViewItem Copy()
  {
    return new LinkElement(this);
  }

  public string GetDescription()
  {
    return CivilElementType.GetString() + A.ie(1106705438) + Type;
  }

  public virtual void ReLoad(Document doc)
  {
  }

  public void SetCoordinateSystem(CoordinateSystem coordinateSystem)
  {
    CoordinateSystem = coordinateSystem;
  }

  /// <summary>
  /// CoordinateSystem and LinkFileBoundingBoxCenter should be set before this call, since their
  /// current values are passed to the transformer.
  /// </summary>
  protected void InitTransformer(Document document)
  {
    IoCContainer.ResolveMain<IXmlCoordinateTransformer>()
      .Init(document, CoordinateSystem, FilePath, LinkFileBoundingBoxCenter);
  }

  protected void DeleteCurrentElements(Document doc)
  {
    // Keeps only ids whose element still resolves and is valid. For example, from [Invalid, an id
    // whose element is gone, a live id], only the live id is deleted.
    var ids = ElementIds.Where(x => !x.Equals(ElementId.InvalidElementId))
      .Select(doc.GetElement).Where(x => x?.IsValidObject ?? false).Select(s => s.Id)
      .ToList();
    // Avoids calling doc.Delete with an empty collection.
    if (!ids.Any()) return;
    doc.Delete(ids);
  }

  protected IList<ViewItem> CollectItems()
  {
    return CrossSectionElements.Cast<ViewItem>().ToList();
  }

  public bool IsValid()
  {
    return ElementIds.Any(x => !x.Equals(ElementId.InvalidElementId));
  }

  /// <summary>
  /// Resets to the single-invalid-id placeholder and hides the item. Unload instead leaves an empty
  /// list, but IsValid is false after either one.
  /// </summary>
  public override void Delete(Document doc)
  {
    DeleteCurrentElements(doc);
    ElementIds = new List<ElementId> { ElementId.InvalidElementId };
    IsSelected = false;
    IsVisibleInListBox = false;
  }

  public virtual void ReassignVisibility(UIApplication uiApp, LinkElement iniLinkElement)
  {
  }

  public override void Unload(Document doc)
  {
    DeleteCurrentElements(doc);
    ElementIds = new List<ElementId>();
  }

  protected void CheckCrossSectionsIsSelected()
  {
    CheckSolidCrossSections();
    CheckTopoCrossSections();
  }

  private void CheckTopoCrossSections()
  {
    var item = CrossSectionElements.FirstOrDefault(x => x.CivilElementType.Equals(CivilElementType.TopographyInRoadway));
    if (item == null) return;
    item.IsSelected = IsAnyElementIsTopo();
  }

  /// <summary>
  /// Returns null when ElementIds is null; otherwise true if any valid id resolves to a
  /// TopographySurface.
  /// </summary>
  private bool? IsAnyElementIsTopo()
  {
    return ElementIds?.Where(IsValidId).Select(IoCContainer.ResolveMain<IMainRevitEntities>().Document.GetElement).Any(x => x is DWG);
  }

  private void CheckSolidCrossSections()
  {
    var element = GetSolidDirectShape();
    var crossSectionElements = CrossSectionElements
      .Where(x => x.CivilElementType.Equals(CivilElementType.CrossSection)).ToList();
    // With no DirectShape present, every solid cross section is cleared, whatever the dictionary
    // holds.
    if (element == null)
    {
      foreach (var crossSectionElement in crossSectionElements)
        crossSectionElement.IsSelected = false;
      return;
    }

    foreach (var crossSection in crossSectionElements)
      crossSection.IsSelected = IsAnyValidSolidRelevantToCrossection(crossSection, element);
  }

  private Element GetSolidDirectShape()
  {
    // Only the first valid DirectShape is returned; any later ones are not checked against cross
    // sections.
    return ElementIds?.Where(IsValidId).Select(IoCContainer.ResolveMain<IMainRevitEntities>().Document.GetElement)
      .FirstOrDefault(x => x is DirectShape);
  }

  protected bool IsValidId(ElementId id)
  {
    if (id is null) return false;
    return IoCContainer.ResolveMain<IMainRevitEntities>().Document.GetElement(id)?.IsValidObject ?? false;
  }

  /// <summary>
  /// Keys are stable reference strings and values are cross-section names. For example, with {"r1":
  /// "Lane"}, the "Lane" item is selected only if the solid still yields geometry for r1.
  /// </summary>
  private bool? IsAnyValidSolidRelevantToCrossection(CrossSectionElement crossSectionElement, Element solidPart)
  {
    var name = crossSectionElement.Name;
    return SolidToCrossSectionNameDict.Any(x => IsValidSolidWIthName(x, name, solidPart));
  }

  private bool IsValidSolidWIthName(KeyValuePair<string, string> keyValuePair, string name, Element solidPart)
  {
    // Comparing names first means reference parsing only happens for entries belonging to this
    // cross section.
    if (!keyValuePair.Value.Equals(name)) return false;
    return solidPart.GetGeometryObjectFromReference(Reference.ParseFromStableRepresentation(
      IoCContainer.ResolveMain<IMainRevitEntities>().Document, keyValuePair.Key)) != null;
  }

  public void SetSolidToCrossSectionNameDict(Dictionary<string, string> dict)
  {
    SolidToCrossSectionNameDict = dict;
  }

  /// <summary>
  /// Finds the LinkFile in the list view whose LinkElements contains the given item and unloads
  /// that whole file. If no file owns it, nothing happens.
  /// </summary>
  protected void UnloadFullFile(ViewItem listBoxItem, Document doc)
  {
    var linkFile = ViewModelManager.GetListBoxItems().Where(x => x is LinkFile).Cast<LinkFile>().FirstOrDefault(x =>
      x.LinkElements.Contains(listBoxItem));
    if (linkFile is null)
      return;
    linkFile.Unload(doc);
  }

  /// <summary>
  /// Returns null here; the virtual slot lets derived types supply real bounds.
  /// </summary>
  public virtual BoundingBoxXYZ CalculateBoundingBox(Document doc)
  {
    return null;
  }
}
