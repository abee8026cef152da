using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Entities
{
    /// <summary>
    /// Family names and existing 2D symbol names; every field starts as null and stays null until
    /// it is set.
    /// </summary>
    public class EnvAddedGraphics
    {
        private string _familyName2D = null;
        private string _familyName3D = null;
        private string _familyNameFilledRegion = null;
        private List<string> _existing2DSymbols = null;

        public EnvAddedGraphics() { }

        public string FamilyName2D { get => _familyName2D; set => _familyName2D = value; }
        public string FamilyName3D { get => _familyName3D; set => _familyName3D = value; }
        public string FamilyNameFilledRegion { get => _familyNameFilledRegion; set => _familyNameFilledRegion = value; }
        public List<string> Existing2DSymbols { get => _existing2DSymbols; set => _existing2DSymbols = value; }

        /// <summary>The family this entry was added for: the first name set of 2D, 3D, filled region.</summary>
        public string Name => !string.IsNullOrEmpty(FamilyName2D) ? FamilyName2D : !string.IsNullOrEmpty(FamilyName3D) ? FamilyName3D : FamilyNameFilledRegion;

        /// <summary>The families this entry added into the plan family: its 2D, 3D and filled-region families and the existing symbols' families.</summary>
        public IEnumerable<string> NestedFamilyNames => new[] { FamilyName2D, FamilyName3D, FamilyNameFilledRegion }
            .Concat(Existing2DSymbols ?? new List<string>()).Where(n => !string.IsNullOrEmpty(n));
    }
}
