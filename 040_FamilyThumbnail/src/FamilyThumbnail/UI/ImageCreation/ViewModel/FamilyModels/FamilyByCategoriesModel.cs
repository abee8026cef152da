/*
 * Serves as the root of the family tree handed to the tree grid: it adopts the category nodes as
 * children, becomes their parent, and sits under the ViewCreationViewModel. GetChildren and
 * HasChildren answer the grid for any node, so an AbstractTreeItem answers with its own Children,
 * while any other object, including null, is treated as a request for the root level.
 */
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using PluginLib.Utils;
using System.Collections;
using System.Collections.Generic;




namespace FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels
{
    public class FamilyByCategoriesModel : AbstractTreeItem, TreeGridView.Tree.ITreeModel
    {
        public FamilyByCategoriesModel(System.Collections.ObjectModel.ObservableCollection<AbstractTreeItem> caTmap, ViewCreationViewModel viewCreationViewModel)
        {
            Children = caTmap;
            Children.ForEach(SetParent);
            Parent = viewCreationViewModel;
        }


        protected override void ChangeSettings()
        {
        }

        public IEnumerable GetChildren(object parent)
        {
            // A null or non-tree parent falls back to this model's Children, which is how the grid
            // obtains the top level.
            var items = parent is AbstractTreeItem abstractTreeItem ? abstractTreeItem.Children : Children;
            // A node whose Children is null yields an empty sequence instead of throwing.
            if (items == null)
                yield break;
            foreach (var item in items)
                yield return item;
        }

        public bool HasChildren(object parent)
        {

            if (parent is AbstractTreeItem abstractTreeItem)
            {
                // If Children is null the lifted comparison null > 0 is false, so such a node
                // reports no children.
                return abstractTreeItem?.Children?.Count > 0;
            }
            else
            {
                // Non-tree parents are answered for the root level.
                return Children.Count > 0;
            }
        }

        public void Selected()
        {
        }

        private void SetParent(AbstractTreeItem item)
        {
            item.Parent = this;
        }
    }
}
