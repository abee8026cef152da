/*
 * Caches the preview items of one geometry, keyed by family name, view type, family type name and
 * detail level. GetOrCreatePreviewItem hands back an existing item or adds a new one.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System.Collections.Generic;
using System.Linq;


namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    public class EnvCachedPreviewCollection
    {
        public EnvCachedPreviewCollection()
        {
            _previewList = new List<EnvCachedPreviewItem>();
        }

        private List<EnvCachedPreviewItem> _previewList;

        public List<EnvCachedPreviewItem> PreviewList
        {
            get { return _previewList; }
        }

        /// <summary>
        /// 创建或获取已有预览项
        /// </summary>
        public EnvCachedPreviewItem GetOrCreatePreviewItem(string familyName, ViewType viewType, string familyTypeName, ViewDetailLevel viewDetailLevel, out bool isCreated)
        {
            EnvCachedPreviewItem previewItem = null;
            isCreated = false;
            // A match needs all four keys equal, and the string keys compare ordinally. For
            // example, a second call with the same family, FloorPlan, type and Coarse returns the
            // first item with isCreated false. Changing only the detail level to Fine adds a
            // second item.
            var itemList = _previewList.Where(p => p.FamilyName == familyName && p.ViewType == viewType && p.FamilyTypeName == familyTypeName && p.ViewDetailLevel == viewDetailLevel);
            var exists = itemList.Any();
            if (exists)
            {
                previewItem = itemList.First();
            }
            else
            {
                isCreated = true;
                // The new item carries only its keys; FilePathInTemp and PreviewImage stay null
                // for the caller to fill.
                previewItem = new EnvCachedPreviewItem()
                {
                    FamilyName = familyName,
                    ViewType = viewType,
                    FamilyTypeName = familyTypeName,
                    ViewDetailLevel = viewDetailLevel,
                };
                _previewList.Add(previewItem);
            }

            return previewItem;
        }

    }
}
