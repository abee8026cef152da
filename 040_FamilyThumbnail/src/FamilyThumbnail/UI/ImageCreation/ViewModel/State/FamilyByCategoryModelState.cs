/*
 * Snapshot of one category node for persistence. It copies the node's view settings through
 * SettingsState and keeps a FamilyModelState for each child family, keyed by family Id. WriteState
 * pushes the saved values back onto a live node, matching children by that key.
 */
using System.Collections.Generic;
using System.Linq;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.State
{
    public class FamilyByCategoryModelState : SettingsState
    {
        public FamilyByCategoryModelState(FamiliesByCategory fam) : base(fam)
        {
            FamilyDataData = new Dictionary<string, FamilyModelState>();

            foreach (var fm in fam.Children.OfType<FamilyModel>())
            {
                FamilyDataData[fm.Family.Id] = new FamilyModelState(fm);
            }
        }

        /// <summary>
        /// Leaves FamilyDataData null and IsSelected false until a caller or deserializer sets
        /// them.
        /// </summary>
        public FamilyByCategoryModelState()
        {
            IsSelected = false;
        }

        public Dictionary<string, FamilyModelState> FamilyDataData { get; set; }

        public void WriteState(FamiliesByCategory fam)
        {
            WriteProps(fam);

            if (fam?.Children != null)
            {
                foreach (var child in fam.Children.OfType<FamilyModel>())
                {
                    // Live families without a saved entry keep their current settings, and saved
                    // entries with no matching family are ignored.
                    if (FamilyDataData.TryGetValue(child.Family.Id, out var state))
                    {
                        state.WriteState(child);
                    }
                }
            }
        }
    }
}
