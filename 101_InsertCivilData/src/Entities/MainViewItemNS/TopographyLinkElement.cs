/*
 * A list item for a topography surface from civil XML, with no cross sections and no applicable
 * category choice. Its constructors set material and category either to defaults, to saved ids
 * with fallbacks, or by id lookup from a source item. ReLoad recreates the surface and marks the
 * item selected when any created id resolves to a valid element. Explode converts the surface
 * through the topo exploder and, when needed, the post-processor, then unloads the file or deletes
 * the surface. ReassignVisibility reacts only when the selection flips between true and false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.CivilElements.CivilTopographySurfaceNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.MessagesManagerNS.LinkFileWillBeDeletedMessageNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel.Misc;
using InsertCivilData.Entities.TopoExploderNS;
using InsertCivilData.Entities.TopoExploderPostProcessorNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.IoC;


namespace InsertCivilData.Entities.MainViewItemNS
{
    internal class TopographyLinkElement : LinkElement
    {
        /// <summary>
        /// Items built from XML start enabled and selected; the category is the one whose id equals
        /// Data.DefaultCategoryId, or null if the list lacks it.
        /// </summary>
        public TopographyLinkElement(XmlNode roadwayNode, XmlDocument xmlDocument, CivilElementType civilElementType)
            : base(roadwayNode, xmlDocument, civilElementType)
        {
            CrossSectionElements = new List<CrossSectionElement>();
            Items = CollectItems();
            IsEnabled = true;
            IsSelected = true;
            Material = GetDefaultMaterial();
            Category = CategoryList.FirstOrDefault(x => x.Id.Equals(Data.DefaultCategoryId));
            IsCategoryApplicable = false;
            IsMaterialApplicable = true;
            SetIsProfileComboboxVisible();
        }

        public TopographyLinkElement(string type, IList<ElementId> elementIds, IList<CrossSectionElement> crossSections, IDictionary<string, string> referenceToCrossSectionDictionary,
            CivilElementType civilElementType, ElementId selectedMaterialId, ElementId selectedCategoryId, bool? isSelected) : 
            base(type, elementIds, 
            crossSections, referenceToCrossSectionDictionary, civilElementType, selectedMaterialId, selectedCategoryId)
        {
            IsEnabled = true;
            // An unknown saved material falls back to the first ByCategory entry, and an unknown
            // category falls back to the first category in the list.
            Material = MaterialList.FirstOrDefault(x => x.Id.Equals(selectedMaterialId)) ?? 
                       MaterialList.FirstOrDefault(x=>x.Type.Equals(ElementWithNameAndIdType.ByCategory));
            Category = CategoryList.FirstOrDefault(x=>x.Id.Equals(selectedCategoryId)) ??
                       CategoryList.FirstOrDefault();
            
            IsSelected = GetIsSelected(isSelected);
            IsCategoryApplicable = false;
            IsMaterialApplicable = true;
            SetIsProfileComboboxVisible();
        }

        private TopographyLinkElement(TopographyLinkElement source) : base(source)
        {
            IsSelected = source.IsSelected;
            // Material and category are looked up by id in this item's own lists; the source must
            // have a material, since its Id is read without a null check, while Category may be
            // null.
            Material = MaterialList.FirstOrDefault(x=>x.Id.Equals(source.Material.Id));
            Category = CategoryList.FirstOrDefault(x=>x.Id.Equals(source.Category?.Id));
            IsCategoryApplicable = false;
            IsMaterialApplicable = true;
            SetIsProfileComboboxVisible();
        }

        /// <summary>
        /// For items that are not unloaded, selection is recomputed from whether any stored id
        /// still resolves to a valid element; unloaded items keep the saved value.
        /// </summary>
        private bool? GetIsSelected(bool? isSelected)
        {
            if (!Status.Equals(Status.UnLoaded))
            {
                return ElementIds.Any(IsValidId);
            }
            return isSelected;
         }


        public override void ReLoad(Document doc)
        {
            DeleteCurrentElements(doc);  
            InitTransformer(doc);
            var topo = new CivilTopographySurface(this);
            // Selection follows the result: if no created id resolves to a valid element, the item
            // ends up deselected.
            ElementIds = topo.Create(doc); 
            IsSelected = ElementIds.Any(IsValidId);
            IsVisibleInListBox = GetItemVisibility(this);
        }

        private bool IsValidId(ElementId id)
        {
            if (id == null)
            {
                return false;
            }
            // The element is looked up in the main document from the container, not the doc passed
            // to ReLoad or Explode; a missing element counts as invalid.
            return IoCContainer.ResolveMain<IMainRevitEntities>().Document.GetElement(id)?.IsValidObject ?? false;
        }

        public override ViewItem Copy()
        {
            return new TopographyLinkElement(this);
        }

        /// <summary>
        /// A NotSucceed result returns before the unload or delete step, even though the message
        /// has already been posted.
        /// </summary>
        public override ViewResult Explode(Document doc)
        {
            var linkAction = IoCContainer.ResolveMain<ILinkFileWillBeDeletedMessage>().CheckAndPostMessage(this);

            var result = CreateNewTopo(doc);
            if (result.Equals(ViewResult.NotSucceed))
            {
                return result;
            }

            if (linkAction.Equals(RemoveAction.Unload))
            {
                UnloadFullFile(this, doc);
            }
            else
            {
                DeleteAfterExplode(doc);
            }
            return result;
        }

        private void DeleteAfterExplode(Document doc)
        {
            DeleteCurrentElements(doc);
            // The single invalid id marks the item as having no surface, and it is deselected.
            ElementIds = new List<ElementId>(){ElementId.InvalidElementId};
            IsSelected = false;
            IsVisibleInListBox = GetItemVisibility(this);
        }

        private ViewResult CreateNewTopo(Document doc)
        {
            // Takes the first stored id whose element is a TopographySurface; ids with no element
            // resolve to null and fail the type test.
            var iniTopo = ElementIds.Select(doc.GetElement).FirstOrDefault(x => x is TopographySurface) as TopographySurface;

            if (iniTopo is null)
            {
                return ViewResult.NotSucceed;
            }
            var result = IoCContainer.ResolveMain<ITopoExploder>().Explode(iniTopo, out var outputTopo);

            // Every exploder result other than CloseAndStartTopoSplitter is reported as Succeed;
            // only that value sends the (original, output) pair to the post-processor, whose
            // result is returned.
            if (!result.Equals(ViewResult.CloseAndStartTopoSplitter))
            {
                return ViewResult.Succeed;
            }

            return IoCContainer.ResolveMain<ITopoExploderPostProcessor>().Proceed(new List<(TopographySurface, TopographySurface)>(){(iniTopo, outputTopo)});
        }

        /// <summary>
        /// Only a true-to-false flip deletes and a false-to-true flip reloads; any change to or
        /// from null does nothing.
        /// </summary>
        public override void ReassignVisibility(UIApplication uiApp, LinkElement iniLinkElement)
        {
            var iniSelected = iniLinkElement.IsSelected;
            var currentSelected = IsSelected;
            if (iniSelected.Equals(currentSelected))
            {
                return;
            }

            if (iniSelected is true && IsSelected is not null && !(bool)IsSelected)
            {
                Delete(uiApp.ActiveUIDocument.Document);
                return;
            }

            if (iniSelected is false && IsSelected is not null && (bool)IsSelected)
            {
                ReLoad(uiApp.ActiveUIDocument.Document);
            }
        }

        /// <summary>
        /// The selection before base.Unload is captured and written back after it through
        /// SetIsSelectedViaCode.
        /// </summary>
        public override void Unload(Document doc)
        {
            var isSelected = IsSelected;
            base.Unload(doc);
            SetIsSelectedViaCode(isSelected);
        }

        /// <summary>
        /// Same as the roadway version: transformer in project internal coordinates, then the box
        /// of a surface built from this item.
        /// </summary>
        public override BoundingBoxXYZ CalculateBoundingBox(Document doc)
        {
            IoCContainer.ResolveMain<IXmlCoordinateTransformer>()
                .Init(doc, CoordinateSystem.ProjectInternal, FilePath, null);
            var topo = new CivilTopographySurface(this);
            return topo.GetBoundingBox();
        }
    }
}
