/*
 * Snapshot of one family node: its view settings plus one FamilySymbolModelState for each child
 * symbol, keyed by the integer value of the symbol's element id. WriteState restores these onto a
 * live family node by the same key.
 */
using System.Collections.Generic;
using System.Linq;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.State
{
    public class FamilyModelState : SettingsState
    {
        public FamilyModelState()
        {
        }

        public FamilyModelState(FamilyModel fam) : base(fam)
        {
            SymbolsData = new Dictionary<long, FamilySymbolModelState>();

            foreach (var child in fam.Children.OfType<FamilySymbolModel>())
            {
                // Symbols whose Revit element is null or no longer valid are skipped, since their
                // Id is needed as the key.
                if (child.FamilySymbol?.IsValidObject ?? false)
                {
                    SymbolsData[child.FamilySymbol.Id.IntegerValue] = new FamilySymbolModelState(child);
                }
            }
        }

        public Dictionary<long, FamilySymbolModelState> SymbolsData { get; set; }

        public void WriteState(FamilyModel fam)
        {
            WriteProps(fam);

            if (fam?.Children != null)
            {
                foreach (var child in fam.Children.OfType<FamilySymbolModel>())
                {
                    // Symbols added after saving have no entry and keep their current values.
                    if (SymbolsData.TryGetValue(child.FamilySymbol.Id.IntegerValue, out var state))
                    {
                        state.WriteState(child);
                    }
                }
            }
        }
    }
}
