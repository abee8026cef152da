/*
 * Root of the saved state tree. It holds the view model's shared view settings, a save path, a
 * scale, an active category name, and one FamilyByCategoryModelState for each category, keyed by
 * category name. The constructor builds the whole tree from a ViewCreationViewModel down to
 * symbols, and WriteState walks the same tree to restore a live view model.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.State
{
    public class ImageCreatorState : SettingsState
    {
        private string _savePath;
        /// <summary>
        /// Scale is 100 unless a caller or deserializer sets another value.
        /// </summary>
        private int _scale = 100;
        private string _activeCategory;

        public ImageCreatorState()
        {
        }

        public ImageCreatorState(ViewCreationViewModel viewCreationViewModel) : base(viewCreationViewModel)
        {
            Categories = new Dictionary<string, FamilyByCategoryModelState>();

            // Category names are keys, so if two categories share a name only the last snapshot is
            // kept.
            foreach (var category in viewCreationViewModel.FamiliesByCategories)
            {
                Categories[category.Name] = new FamilyByCategoryModelState(category);
            }
        }

        public string SavePath
        {
            get => _savePath;
            set => _savePath = value;
        }

        public int Scale
        {
            get => _scale;
            set => _scale = value;
        }

        public string ActiveCategory
        {
            get => _activeCategory;
            set => _activeCategory = value;
        }

        public Dictionary<string, FamilyByCategoryModelState> Categories { get; set; }

        /// <summary>
        /// This writes back only the view settings, the selection flag and the category children.
        /// SavePath, Scale and ActiveCategory are left to callers.
        /// </summary>
        public void WriteState(ViewCreationViewModel viewCreationViewModel)
        {
            WriteProps(viewCreationViewModel);

            if (viewCreationViewModel?.FamiliesByCategories != null)
            {
                foreach (var child in viewCreationViewModel.FamiliesByCategories)
                {
                    if (Categories.TryGetValue(child.Name, out var state))
                    {
                        state.WriteState(child);
                    }
                }
            }
        }
    }
}
