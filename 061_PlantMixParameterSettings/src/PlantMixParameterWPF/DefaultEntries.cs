using System.Collections.Generic;
using PlantMixParameterSettings.Common;

namespace PlantMixParameterSettings.PlantMixParameterWPF
{
    /// <summary>
    /// The separators the window offers; the custom entry comes last, as the window expects.
    /// </summary>
    public static class DefaultEntries
    {
        public static List<ColumnEntry> GetDefaultEntries()
        {
            return new List<ColumnEntry>
            {
                new ColumnEntry { Name = UnitSeparators.Coma },
                new ColumnEntry { Name = UnitSeparators.Line },
                new ColumnEntry { Name = UnitSeparators.Enter },
                new ColumnEntry { Name = Localizer.GetLocalizedText("Custom"), IsCustom = true }
            };
        }
    }
}
