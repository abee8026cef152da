using System;
using System.Collections.Generic;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Model
{
    /// <summary>
    /// Orders names as the user reads them: letter case aside, in the current culture.
    /// </summary>
    public class RevitNamesComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
