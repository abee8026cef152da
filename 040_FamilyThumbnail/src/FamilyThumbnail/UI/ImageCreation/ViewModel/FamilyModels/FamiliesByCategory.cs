/*
 * Groups family tree items under one category heading, makes itself their parent and forwards its
 * own setting changes to the supplied callback. The constructor then looks at the first child
 * only: if it is a FamilyModel and its family fails the system-family check, the Section
 * projection is stripped from this node and from every descendant. Children must be assigned
 * before that check, because the removal walks Children.
 */
using Autodesk.Revit.DB;
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using PluginLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;


namespace FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels
{
    public class FamiliesByCategory : AbstractTreeItem
    {
        /// <summary>
        /// Category ids that let a system family keep the Section projection; only membership is
        /// tested, so their order does not matter.
        /// </summary>
        private List<ElementId> _sectionCategoryIds = new List<ElementId>
    { new ElementId(-2000011),
    new ElementId(-2003500),
    new ElementId(-2000032),
    new ElementId(-2000038),
    new ElementId(-2000035),
    new ElementId(-2001079) };

        public FamiliesByCategory(IEnumerable<AbstractTreeItem> families, string category, Action<AbstractTreeItem> settingsChanged)
        {
            families.ForEach(SetParent);
            Name = category;
            Children = families.ToObservCollection();
            _settingsChanged = settingsChanged;
            _isSelected = false;
            // An empty group, or one whose first child is not a FamilyModel, keeps Section;
            // otherwise the whole group follows the first child's family.
            var m = Children.FirstOrDefault() as FamilyModel;
            if (m == null)
                return;


            // With && binding tighter than ||, Section is removed for any non-system family, and
            // for a system family whose category is known but not listed; a system family with a
            // null category keeps it.
            if (!m.Family.IsSystemFamily || m.Family.FamilyCategory != null && !_sectionCategoryIds.Contains(m.Family.FamilyCategory.Id))
            {
                DisableViewProjections(this);
            }
        }

        protected override void ChangeSettings()
        {
            _settingsChanged?.Invoke(this);
        }

        /// <summary>
        /// Replaces the item's ViewProjections with a new collection without Section, then recurses
        /// through DisableChildViewProjections, so the whole subtree loses Section; a node with
        /// null or empty Children ends the recursion.
        /// </summary>
        public void DisableViewProjections(AbstractTreeItem abstractTreeItem)
        {
            // Except is a set operation, so it also collapses any duplicate projection entries.
            abstractTreeItem.ViewProjections = abstractTreeItem.ViewProjections
                .Except(new List<ViewProjection> { ViewProjection.Section })
                .ToObservCollection();

            if (abstractTreeItem.Children?.Any() == true)
            {
                abstractTreeItem.Children.ForEach(DisableChildViewProjections);
            }
        }

        private void SetParent(AbstractTreeItem item)
        {
            item.Parent = this;
        }

        private void DisableChildViewProjections(AbstractTreeItem item)
        {
            DisableViewProjections(item);
        }
    }
}
