/*
 * Common base of all state snapshots. When built from a tree item it copies the item's display
 * style, detail level, view projection and selection flag, and WriteProps pushes them back,
 * calling the item's WriteState once for each value.
 */
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.State
{
    public abstract class SettingsState
    {
        protected SettingsState()
        {
        }

        /// <summary>
        /// GetProps runs in the base constructor, before the derived constructor fills its child
        /// dictionaries.
        /// </summary>
        protected SettingsState(AbstractTreeItem model)
        {
            GetProps(model);
        }

        public DisplayStyleX SelectedDisplayStyle { get; set; }

        public ViewDetailLevelX SelectedDetailLevel { get; set; }

        public ViewProjection SelectedViewProjection { get; set; }

        public bool? IsSelected { get; set; }

        public virtual void GetProps(AbstractTreeItem o)
        {
            SelectedDisplayStyle = o.SelectedDisplayStyle;
            SelectedDetailLevel = o.SelectedDetailLevel;
            SelectedViewProjection = o.SelectedViewProjection;
            IsSelected = o.IsSelected;
        }

        public virtual void WriteProps(AbstractTreeItem o)
        {
            o.WriteState(SelectedDisplayStyle);
            o.WriteState(SelectedDetailLevel);
            o.WriteState(SelectedViewProjection);
            WriteIsSelected(o);
        }

        /// <summary>
        /// The saved flag is assigned directly, so a saved null replaces the item's current
        /// selection.
        /// </summary>
        private void WriteIsSelected(AbstractTreeItem? o)
        {
            o.IsSelected = IsSelected;
        }
    }
}
